/*
 * Awards PerceptualTwo once the competitive-undesired role objective has been completed a target
 * number of times, counted across calls. The count lives in PlayerPrefs under the player id joined
 * with the objective id, and the badge under the player id joined with the enum name. Check raises
 * the count and sets the badge. AlreadyCompleted accepts either key as proof, and
 * WeightOfSuggestion uses it to return -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PerceptualSpreadConflict : SugestionSystemEventEvaluator
{
    /// <summary>
    /// Number of completions needed. At 1, the first completion earns the badge.
    /// </summary>
    private int _targetValue = 1;

    private string _microObjectiveIdentifier = "RoleObj_CompetitiveUndesired";

    private playerAchivement _playerAchievement = playerAchivement.PerceptualTwo;

    public override playerAchivement GetPlayerAchievement()
    {
        return _playerAchievement;
    }

    public override bool Check(List<string> microObjectivesCompleted, SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // badge checks
        int targetValue = 0;
        // The local 0 serves as both the missing-key default and the not-earned value, separate
        // from the field _targetValue.
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue);

        // if the badge was already earned, return true straight away
        if (cachedValue != targetValue)
        {
            return true;
        }

        // look into microobjectives list
        int count = PlayerPrefs.GetInt(playerId + _microObjectiveIdentifier, targetValue);
        Debug.Log("Count for " + _microObjectiveIdentifier + " is " + count);
        // The break limits the count to rising by at most one per call, even if the id appears
        // several times in the list.
        foreach (string microObjective in microObjectivesCompleted)
        {
            if (microObjective.Equals(_microObjectiveIdentifier))
            {
                count++;
                break;
            }
        }
        PlayerPrefs.SetInt(playerId + _microObjectiveIdentifier, count);
        Debug.Log("Count for " + _microObjectiveIdentifier + " was updated to " + count);

        // For example, a stored 0 plus one match gives 1, which meets _targetValue 1, so the badge
        // is written.
        if (count >= _targetValue)
        {
            PlayerPrefs.SetInt(playerId + _playerAchievement, 1);
        }
        
        // The result is true exactly when the badge is now stored.
        if (PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue) == targetValue)
        {
            return false;
        }

        return true;
    }

    public override bool AlreadyCompleted(string playerId)
    {
        // The default of _targetValue - 1 keeps a missing count one short of the target.
        int count = PlayerPrefs.GetInt(playerId + _microObjectiveIdentifier, _targetValue - 1);

        return PlayerPrefs.GetInt(playerId + _playerAchievement, 0) != 0 || count >= _targetValue;
    }

    public override MicroObjective GetSuggestion(SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // Returns null if RoleObjectives lacks the id.
        foreach (string key in MicroObjectiveHandler.instance.RoleObjectives.Keys)
        {
            if (key.Equals(_microObjectiveIdentifier))
            {
                return MicroObjectiveHandler.instance.RoleObjectives[key];
            }
        }

        return null;
    }

    public override int WeightOfSuggestion(SuggestionSystemPlayerManager playerManager, string playerId)
    {
        // Returns -1 once held, otherwise 50 plus both manager weights plus 10.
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
        return 10;
    }

    public override string AssociatedSkill()
    {
        return "Perceptual";
    }

    public override string TypeOfSuggestion()
    {
        return "RoleObj";
    }

    public override bool CountsForProgression()
    {
        return true;
    }
}
