/*
 * Mediation objective achieved once a single resolution report has a positive value for three or
 * more actors.
 */
using System.Collections.Generic;
using UnityEngine;

public class MediationObj_Help3Actors : MicroObjective
{
    public static string NAME = "MediationObj_Help3Actors";

	public MediationObj_Help3Actors() : base(NAME, MICROOBJECTIVETYPE.Mediation, 1)
	{

	}

    public override decimal EvaluateMediationSolution(List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> solutionList)
    {
        // Every candidate scores 0, so while this is pending the handler's mediation min and max
        // stay equal and getBestSolution leaves mediation out of the average.
        return 0;
    }

    public override void CheckMediationObjective(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        int actorsResolved = 0;

        foreach (KeyValuePair<Actor, int> actor in conflictResolved)
        {
            if (actor.Value > 0)
            {
                actorsResolved++;
            }
        }

        if (actorsResolved >= 3)
        {
            Achieved();
        }
    }
}
