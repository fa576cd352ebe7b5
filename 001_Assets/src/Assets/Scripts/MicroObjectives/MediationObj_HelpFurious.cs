/*
 * A mediation micro-objective that scores every proposed solution as zero and marks itself
 * achieved when a resolved conflict brings an actor to its maximum level.
 */
using System.Collections.Generic;
using UnityEngine;

public class MediationObj_HelpFurious : MicroObjective
{
    public static string NAME = "MediationObj_HelpFurious";

	public MediationObj_HelpFurious() : base(NAME, MICROOBJECTIVETYPE.Mediation, 1)
	{

	}

    public override decimal EvaluateMediationSolution(List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> solutionList)
    {
        return 0;
    }

    public override void CheckMediationObjective(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        foreach (KeyValuePair<Actor, int> actor in conflictResolved)
        {
            // The resolved amount must land exactly on the maximum, e.g. level 3 plus 2 with max 5
            // and 4 skill points qualifies.
            if (actor.Key.ConflictLevel + actor.Value == actor.Key.MaxConflictLevel && actor.Key.ConflictLevel <= actor.Key.ConflictResSkillPoints)
            {
                Achieved();
                // Stopping here calls Achieved at most once per check.
                break;
            }
        }
    }
}
