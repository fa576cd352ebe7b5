/*
 * Tracks four role objectives (collaborative, competitive, accommodation and avoiding undesired)
 * and awards the PerceptualOne badge once each has been completed at least _targetValue (10)
 * times. Each objective has its own running counter in PlayerPrefs under the player id joined to
 * its id string, and the badge flag sits under the player id plus the enum name. Check raises the
 * counters from the list of completed micro-objectives and sets the flag when all four reach 10.
 * GetSuggestion reads the same counters to offer the first objective still short, and
 * WeightOfSuggestion drops to -1 once the flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PerceptualAllUndesired : SugestionSystemEventEvaluator
{
    /// <summary>
    /// This is the number of completions needed per objective. It is distinct from the local
    /// targetValue of 0 in the methods, which is only the default for missing keys and the unearned
    /// flag value.
    /// </summary>
    private int _targetValue = 10;

    private string _collabUndesiredId = "RoleObj_CollaborativeUndesired";
    private string _compUndesiredId = "RoleObj_CompetitiveUndesired";
    private string _accomUndesiredId = "RoleObj_AccommodationUndesired";
    private string _avoidUndesiredId = "RoleObj_AvoidingUndesired";

    private playerAchivement _playerAchievement = playerAchivement.PerceptualOne;

    public override playerAchivement GetPlayerAchievement()
    {
        return _playerAchievement;
    }

    public override bool Check(List<string> microObjectivesCompleted, SuggestionSystemPlayerModel playerModel, string playerId)
    {
        // badge checks
        int targetValue = 0;
        // Zero is both the default for a missing key and the unearned state, so any stored nonzero
        // value means the badge was earned.
        int cachedValue = PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue);

        // if the badge was already earned, return true straight away
        if (cachedValue != targetValue)
        {
            return true;
        }

        // look into microobjectives list
        foreach (string microObjective in microObjectivesCompleted)
        {
            // Each matching entry adds 1 to its counter, so a duplicate id in the list counts
            // twice, and ids matching none of the four are ignored. Counters persist across calls,
            // so progress builds over several checks.
            if (microObjective.Equals(_collabUndesiredId))
            {
                int count = PlayerPrefs.GetInt(playerId + _collabUndesiredId, targetValue);
                // Pre-increment stores the new count. Example: a stored 9 becomes 10, and the log
                // line reports true.
                PlayerPrefs.SetInt(playerId + _collabUndesiredId, ++count);
                Debug.Log(_collabUndesiredId + " completed? " + (count >= _targetValue));
            }
            else if (microObjective.Equals(_compUndesiredId))
            {
                int count = PlayerPrefs.GetInt(playerId + _compUndesiredId, targetValue);
                PlayerPrefs.SetInt(playerId + _compUndesiredId, ++count);
                Debug.Log(_compUndesiredId + " completed? " + (count >= _targetValue));
            }
            else if (microObjective.Equals(_accomUndesiredId))
            {
                int count = PlayerPrefs.GetInt(playerId + _accomUndesiredId, targetValue);
                PlayerPrefs.SetInt(playerId + _accomUndesiredId, ++count);
                Debug.Log(_accomUndesiredId + " completed? " + (count >= _targetValue));
            }
            else if (microObjective.Equals(_avoidUndesiredId))
            {
                int count = PlayerPrefs.GetInt(playerId + _avoidUndesiredId, targetValue);
                PlayerPrefs.SetInt(playerId + _avoidUndesiredId, ++count);
                Debug.Log(_avoidUndesiredId + " completed? " + (count >= _targetValue));
            }
        }

        // if everything is completed, set badge acquisition in player preferences
        if (PlayerPrefs.GetInt(playerId + _collabUndesiredId, targetValue) >= _targetValue &&
           PlayerPrefs.GetInt(playerId + _compUndesiredId, targetValue) >= _targetValue &&
           PlayerPrefs.GetInt(playerId + _accomUndesiredId, targetValue) >= _targetValue &&
           PlayerPrefs.GetInt(playerId + _avoidUndesiredId, targetValue) >= _targetValue)
        {
            // Reached only when all four counters, including progress saved by earlier calls, are
            // at least 10.
            PlayerPrefs.SetInt(playerId + _playerAchievement, 1);
        }

        // Returns false while the flag is still 0, and true once the block above has stored 1.
        if (PlayerPrefs.GetInt(playerId + _playerAchievement, targetValue) == targetValue)
        {
            return false;
        }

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
        int targetValue = 0;
        // Objectives are checked in a fixed order: collaborative, competitive, accommodation, then
        // avoiding. The first one below 10 that is also a key in RoleObjectives is returned.
        if (PlayerPrefs.GetInt(playerId + _collabUndesiredId, targetValue) < _targetValue)
        {
            // If the id is not a RoleObjectives key, the loop ends without returning and the next
            // objective is tried.
            foreach (string key in MicroObjectiveHandler.instance.RoleObjectives.Keys)
            {
                if (key.Equals(_collabUndesiredId))
                {
                    return MicroObjectiveHandler.instance.RoleObjectives[key];
                }
            }
        }
        if (PlayerPrefs.GetInt(playerId + _compUndesiredId, targetValue) < _targetValue)
        {
            foreach (string key in MicroObjectiveHandler.instance.RoleObjectives.Keys)
            {
                if (key.Equals(_compUndesiredId))
                {
                    return MicroObjectiveHandler.instance.RoleObjectives[key];
                }
            }
        }
        if (PlayerPrefs.GetInt(playerId + _accomUndesiredId, targetValue) < _targetValue)
        {
            foreach (string key in MicroObjectiveHandler.instance.RoleObjectives.Keys)
            {
                if (key.Equals(_accomUndesiredId))
                {
                    return MicroObjectiveHandler.instance.RoleObjectives[key];
                }
            }
        }
        if (PlayerPrefs.GetInt(playerId + _avoidUndesiredId, targetValue) < _targetValue)
        {
            foreach (string key in MicroObjectiveHandler.instance.RoleObjectives.Keys)
            {
                if (key.Equals(_avoidUndesiredId))
                {
                    return MicroObjectiveHandler.instance.RoleObjectives[key];
                }
            }
        }

        // Reached when all four counters are at 10 or more, or when none of the objectives still
        // short exist in RoleObjectives.
        return null;
    }

    public override int WeightOfSuggestion(SuggestionSystemPlayerManager playerManager, string playerId)
    {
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
