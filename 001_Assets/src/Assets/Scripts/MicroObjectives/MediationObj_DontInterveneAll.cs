/*
 * Mediation objective achieved when a single no-intervention report names two or more actors;
 * candidates score the share of their actions that would do so.
 */
using System.Collections.Generic;
using UnityEngine;

public class MediationObj_DontInterveneAll : MicroObjective
{
    public static string NAME = "MediationObj_DontInterveneAll";

	public MediationObj_DontInterveneAll() : base(NAME, MICROOBJECTIVETYPE.Mediation, 1)
	{

	}

    public override decimal EvaluateMediationSolution(List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> solutionList)
    {
        decimal max = solutionList.Count;
        decimal eval = 0;

        foreach (Tuple<ACTIONTYPEENUM, List<AdaptationActor>> tuple in solutionList)
        {
            if (tuple.First == ACTIONTYPEENUM.DontIntervene && tuple.Second.Count >= 2)
            {
                eval++;
            }
        }

        // For example, 1 qualifying entry out of 3 gives 0.333…, which the handler rounds to 0.333
        // when averaging in SaveSolution.
        eval = eval / max;

        return eval;
    }

    public override void CheckMediationObjective(Dictionary<Actor, int> affectedActors)
    {
        // Only the number of entries counts, not their values.
        if (affectedActors.Count >= 2)
        {
            Achieved();
        }
    }
}
