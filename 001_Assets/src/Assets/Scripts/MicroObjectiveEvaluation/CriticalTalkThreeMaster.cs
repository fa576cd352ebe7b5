/*
 * Awards CriticalThinkingThree when a single recorded talk-to-three-actors mediation involved at
 * least two actors whose resolution style is collaborate or appease. Check scans the player
 * model's mediation actions and writes the badge value to PlayerPrefs. AlreadyCompleted and
 * WeightOfSuggestion read that value back to drop the evaluator from ranking, and GetSuggestion
 * offers the group cooperative mediation objective.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CriticalTalkThreeMaster : SugestionSystemEventEvaluator
{
    /// <summary>
    /// The badge counts as held only when the stored value equals exactly this number.
    /// </summary>
    private int _targetValue = 1;

    private string _microObjectiveIdentifier = "MediationObj_TalkGroupCooperative";

    private playerAchivement _playerAchievement = playerAchivement.CriticalThinkingThree;

    public override playerAchivement GetPlayerAchievement()
    {
        return _playerAchievement;
    }

    public override bool Check(List<string> microObjectivesCompleted, SuggestionSystemPlayerModel playerModel, string playerId)
    {
        int targetValue = _targetValue;
        // A missing key reads as 0, meaning the badge has not been earned.
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, 0);

        // if the badge was already earned, return true straight away
        if (cachedValue == targetValue)
        {
            return true;
        }

        int cooperatingCount = 0;

        // get the mediation action score from existing actors
        foreach (MediationActionOnActors mediationAction in playerModel.mediationActionActors)
        {
            if (mediationAction.mediationAction == E_MEDIATION_ACTIONS.TALK_TO_THREE_ACTORS)
            {
                foreach (ActorFromMyModel actor in mediationAction.actors)
                {
                    if (actor.conflictResolutionStyle == E_CONFLICT_RESOLUTION_STYLE.COLLABORATE || actor.conflictResolutionStyle == E_CONFLICT_RESOLUTION_STYLE.APPEASE)
                    {
                        cooperatingCount++;
                    }
                }
            }
            // This is tested after every action, including non-matching ones whose count stays 0.
            // For example, one action with collaborate, appease and a third style gives 2 and
            // stores the badge.
            if (cooperatingCount >= 2)
            {
                // Stores the previous value plus one. Starting from the usual 0, this writes 1 and
                // returns true.
                PlayerPrefs.SetInt(playerId + _playerAchievement, cachedValue += 1);
                return cachedValue == targetValue;
            }
            // The reset keeps actors from two separate actions from adding together.
            cooperatingCount = 0;
        }

        // Returns false when no single action reached two cooperating actors, including when the
        // list is empty.
        return false;
    }

    public override bool AlreadyCompleted(string playerId)
    {
        int targetValue = _targetValue;
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, 0);

        return cachedValue == targetValue;
    }

    public override MicroObjective GetSuggestion(SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // Linear scan for the key. Returns null if the id is absent from MediationObjectives.
        foreach (string key in MicroObjectiveHandler.instance.MediationObjectives.Keys)
        {
            if (key.Equals(_microObjectiveIdentifier))
            {
                return MicroObjectiveHandler.instance.MediationObjectives[key];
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
        return "Critical";
    }

    public override string TypeOfSuggestion()
    {
        return "MediationObj";
    }

    public override bool CountsForProgression()
    {
        return true;
    }
}
