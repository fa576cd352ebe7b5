/*
 * Abstract ScriptableObject contract for event evaluators. For a player id, each subclass decides
 * whether its event is met or already done. It offers a MicroObjective suggestion with a weight,
 * and reports its type, skill, achievement, progression flag and badge-progression weight.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SugestionSystemEventEvaluator : ScriptableObject {

    public abstract bool Check(List<string> microObjectivesCompleted, SuggestionSystemPlayerModel playerModel, string playerId);

    public abstract bool AlreadyCompleted(string playerId);

    public abstract MicroObjective GetSuggestion(SuggestionSystemPlayerModel playerModel, string playerId);

    public abstract int WeightOfSuggestion(SuggestionSystemPlayerManager playerManager, string playerId);

    public abstract string TypeOfSuggestion();

    public abstract bool CountsForProgression();

    public abstract playerAchivement GetPlayerAchievement();

    public abstract string AssociatedSkill();

    public abstract int GetBadgeProgressionWeight();

}
