/*
 * Awards EmotionalTwo as soon as the player model lists any actor that flipped out because of an
 * external event, storing it in PlayerPrefs under the player id joined with the enum name. Once it
 * is stored, Check and AlreadyCompleted report it as held and WeightOfSuggestion returns -1. Until
 * then, the evaluator suggests the avoiding-undesired role objective.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmotionalFlipoutFromEvent : SugestionSystemEventEvaluator
{
    private string _microObjectiveIdentifier = "RoleObj_AvoidingUndesired";

    private playerAchivement _playerAchievement = playerAchivement.EmotionalTwo;

    public override playerAchivement GetPlayerAchievement()
    {
        return _playerAchievement;
    }

    public override bool Check(List<string> microObjectivesCompleted, SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // badge checks
        int targetValue = 0;
        // A missing key reads as 0, and any other value means the badge was earned earlier.
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue);

        // if the badge was already earned, return true straight away
        if (cachedValue != targetValue)
        {
            return true;
        }

        // Only the count is read, so one such actor is enough. The micro-objective list is not
        // consulted here.
        if (playerModel.actorsThatFlippedOutFromExternalEvent.Count > 0)
        {
            PlayerPrefs.SetInt(playerId + _playerAchievement, 1);
            return true;
        }

        return false;
    }

    public override bool AlreadyCompleted(string playerId)
    {
        int targetValue = 0;
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue);

        return cachedValue != targetValue;
    }

    public override MicroObjective GetSuggestion(SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // Looks the id up in RoleObjectives and returns null if it is absent.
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
        return "Emotional";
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
