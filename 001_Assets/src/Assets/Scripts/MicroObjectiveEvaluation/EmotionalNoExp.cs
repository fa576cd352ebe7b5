/*
 * Awards EmotionalThree when no actor in the player model has gained any acting value, storing the
 * badge in PlayerPrefs under the player id joined with the enum name. Check, AlreadyCompleted and
 * WeightOfSuggestion all share that key. The suggestion offered is the no-flipout final objective.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmotionalNoExp : SugestionSystemEventEvaluator
{
    private string _microObjectiveIdentifier = "FinalObj_NoFlipout";

    private playerAchivement _playerAchievement = playerAchivement.EmotionalThree;

    public override playerAchivement GetPlayerAchievement()
    {
        return _playerAchievement;
    }

    public override bool Check(List<string> microObjectivesCompleted, SuggestionSystemPlayerModel playerModel, string playerId)
    {
        int targetValue = 0;
        // A missing key reads as 0, which means the badge has not been earned.
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue);

        // if the badge was already earned, return true straight away
        if (cachedValue != targetValue)
        {
            return true;
        }

        foreach (ActorFromMyModel actor in playerModel.allActors)
        {
            // Any actor with a nonzero actingGained, positive or negative, ends the check without
            // storing anything, so a later call can still succeed.
            if (actor.actingGained != 0)
            {
                return false;
            }
        }

        // Reached when every actor has actingGained 0, including when allActors is empty, which
        // also earns the badge.
        PlayerPrefs.SetInt(playerId + _playerAchievement, 1);

        return true;
    }

    public override bool AlreadyCompleted(string playerId)
    {
        int targetValue = 0;
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue);

        return cachedValue != targetValue;
    }

    public override MicroObjective GetSuggestion(SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // Searches FinalObjectives for this id and returns null if it is absent.
        foreach (string key in MicroObjectiveHandler.instance.FinalObjectives.Keys)
        {
            if (key.Equals(_microObjectiveIdentifier))
            {
                return MicroObjectiveHandler.instance.FinalObjectives[key];
            }
        }

        return null;
    }

    public override int WeightOfSuggestion(SuggestionSystemPlayerManager playerManager, string playerId)
    {
        // Returns -1 once held, otherwise 50 plus skill weight, objective weight and 10.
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
        return "FinalObj";
    }

    public override bool CountsForProgression()
    {
        return true;
    }
}
