/*
 * Awards the CreativeThinkingOne badge once a player has finished four mediation micro-objectives,
 * which may arrive over separate calls. Each completion is stored in PlayerPrefs under the player
 * id joined with the objective id, and the badge under the player id joined with the enum name, so
 * progress carries over between calls and sessions. Check records completions and sets the badge.
 * AlreadyCompleted and WeightOfSuggestion read the same keys to drop the evaluator from ranking,
 * and GetSuggestion hands back the first outstanding objective in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreativeAllMediation : SugestionSystemEventEvaluator
{
    /// <summary>
    /// These four ids serve both as PlayerPrefs key suffixes and as keys into
    /// MicroObjectiveHandler.instance.MediationObjectives, so each must match in both places.
    /// </summary>
    private string _talkOneAssertId = "MediationObj_TalkOneAssertive";
    private string _talkTwoCollabId = "MediationObj_TalkTwoCollaborative";
    private string _talkGroupCoopId = "MediationObj_TalkGroupCooperative";
    private string _dontInterveneId = "MediationObj_DontInterveneAll";

    /// <summary>
    /// When joined to a player id with +, the enum contributes its name, giving keys such as the
    /// player id followed by "CreativeThinkingOne".
    /// </summary>
    private playerAchivement _playerAchievement = playerAchivement.CreativeThinkingOne;

    public override bool Check(List<string> microObjectivesCompleted, SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // badge checks
        int targetValue = 0;
        // A missing key reads as 0, so any nonzero stored value means the badge was earned
        // earlier.
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue);

        // if the badge was already earned, return true straight away
        if (cachedValue != targetValue)
        {
            return true;
        }

        // look into microobjectives list
        foreach (string microObjective in microObjectivesCompleted)
        {
            if (microObjective.Equals(_talkOneAssertId))
            {
                PlayerPrefs.SetInt(playerId + _talkOneAssertId, 1);
                Debug.Log(_talkOneAssertId + " completed!");
            }
            else if (microObjective.Equals(_talkTwoCollabId))
            {
                PlayerPrefs.SetInt(playerId + _talkTwoCollabId, 1);
                Debug.Log(_talkTwoCollabId + " completed!");
                
            }
            else if (microObjective.Equals(_talkGroupCoopId))
            {
                PlayerPrefs.SetInt(playerId + _talkGroupCoopId, 1);
                Debug.Log(_talkGroupCoopId + " completed!");
            }
            else if (microObjective.Equals(_dontInterveneId))
            {
                PlayerPrefs.SetInt(playerId + _dontInterveneId, 1);
                Debug.Log(_dontInterveneId + " completed!");
            }
        }

        // if everything is completed, set badge acquisition in player preferences
        if (PlayerPrefs.GetInt(playerId + _talkOneAssertId, targetValue) != targetValue &&
           PlayerPrefs.GetInt(playerId + _talkTwoCollabId, targetValue) != targetValue &&
           PlayerPrefs.GetInt(playerId + _talkGroupCoopId, targetValue) != targetValue &&
           PlayerPrefs.GetInt(playerId + _dontInterveneId, targetValue) != targetValue)
        {
            PlayerPrefs.SetInt(playerId + _playerAchievement, 1);
        }

        // Re-reads the badge key, so the result is true exactly when all four flags are now set,
        // e.g. three stored earlier plus the fourth in this list.
        if (PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue) == targetValue)
        {
            return false;
        }

        return true;
    }

    public override bool AlreadyCompleted(string playerId)
    {
        int targetValue = 0;

        // Because && binds tighter than ||, this is true if the badge is stored or if all four
        // flags are set, even before Check has written the badge.
        return PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue) != targetValue ||
           PlayerPrefs.GetInt(playerId + _talkOneAssertId, targetValue) != targetValue &&
           PlayerPrefs.GetInt(playerId + _talkTwoCollabId, targetValue) != targetValue &&
           PlayerPrefs.GetInt(playerId + _talkGroupCoopId, targetValue) != targetValue &&
           PlayerPrefs.GetInt(playerId + _dontInterveneId, targetValue) != targetValue;
    }

    public override MicroObjective GetSuggestion(SuggestionSystemPlayerModel playerModel, string playerId)
    {
        int targetValue = 0;
        // Objectives are offered in a fixed order: assertive, collaborative, group cooperative,
        // then don't intervene. An id missing from the dictionary falls through to the next check.
        bool talkOneAssertCompleted = PlayerPrefs.GetInt(playerId + _talkOneAssertId, targetValue) != targetValue;
        if (!talkOneAssertCompleted)
        {
            foreach (string key in MicroObjectiveHandler.instance.MediationObjectives.Keys)
            {
                if (key.Equals(_talkOneAssertId))
                {
                    return MicroObjectiveHandler.instance.MediationObjectives[key];
                }
            }
        }
        if (PlayerPrefs.GetInt(playerId + _talkTwoCollabId, targetValue) == targetValue)
        {
            foreach (string key in MicroObjectiveHandler.instance.MediationObjectives.Keys)
            {
                if (key.Equals(_talkTwoCollabId))
                {
                    return MicroObjectiveHandler.instance.MediationObjectives[key];
                }
            }
        }
        if (PlayerPrefs.GetInt(playerId + _talkGroupCoopId, targetValue) == targetValue)
        {
            foreach (string key in MicroObjectiveHandler.instance.MediationObjectives.Keys)
            {
                if (key.Equals(_talkGroupCoopId))
                {
                    return MicroObjectiveHandler.instance.MediationObjectives[key];
                }
            }
        }
        if (PlayerPrefs.GetInt(playerId + _dontInterveneId, targetValue) == targetValue)
        {
            foreach (string key in MicroObjectiveHandler.instance.MediationObjectives.Keys)
            {
                if (key.Equals(_dontInterveneId))
                {
                    return MicroObjectiveHandler.instance.MediationObjectives[key];
                }
            }
        }

        // Reached when every flag is set or when no outstanding id is found in the dictionary.
        return null;
    }

    public override int WeightOfSuggestion(SuggestionSystemPlayerManager playerManager, string playerId)
    {
        // Returns -1 once done. Otherwise the result is the base 50 plus the manager's skill and
        // objective weights plus 10, e.g. 60 when both manager weights are 0.
        if (AlreadyCompleted(playerId))
        {
            return -1;
        }

        int weight = 50;

        weight += playerManager.GetSkillWeight(this);

        weight += playerManager.GetAssociatedObjectiveWeight(this);

        weight += GetBadgeProgressionWeight();

        return weight;
    }

    public override int GetBadgeProgressionWeight()
    {
        // This constant is added into every weight this evaluator reports.
        return 10;
    }

    public override string AssociatedSkill()
    {
        return "Creative";
    }

    public override string TypeOfSuggestion()
    {
        return "MediationObj";
    }

    public override bool CountsForProgression()
    {
        return true;
    }

    public override playerAchivement GetPlayerAchievement()
    {
        return _playerAchievement;
    }
}
