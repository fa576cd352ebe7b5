/*
 * Mediation objective met by talking one-to-one with a Collaborative or Competitive actor whose
 * conflict level is at least 3; the constructor records one of those two personalities at random
 * as the condition.
 */
using System.Collections.Generic;
using UnityEngine;

public class MediationObj_TalkOneAssertive : MicroObjective
{
    public static string NAME = "MediationObj_TalkOneAssertive";

    public MediationObj_TalkOneAssertive() : base(NAME, MICROOBJECTIVETYPE.Mediation, 2)
    {
        int pick = Random.Range(0, 2);

        if (pick == 0)
        {
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Collaborative);
        }
        else if (pick == 1)
        {
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Competitive);
        }
    }

    public override decimal EvaluateMediationSolution(List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> solutionList)
    {
        decimal max = solutionList.Count;
        decimal eval = 0;

        foreach (Tuple<ACTIONTYPEENUM, List<AdaptationActor>> tuple in solutionList)
        {
            if (tuple.First == ACTIONTYPEENUM.TalkOne)
            {
                // Both tests must hold for every actor in the entry; TrueForAll returns true on an
                // empty list, so a TalkOne entry with no actors also counts.
                if (tuple.Second.TrueForAll(delegate(AdaptationActor x) { return x.IsAssertive(); }))
                {
                    if (tuple.Second.TrueForAll(delegate(AdaptationActor obj) { return obj.conflictLevel >= 3; }))
                    {
                        eval++;
                    }
                }
            }
        }

        // For example, 1 qualifying TalkOne entry out of 4 gives 0.25; solutionList must not be
        // empty, since decimal division by zero throws.
        eval = eval / max;

        return eval;
    }

    public override void CheckMediationObjective(PlayerAction action, Actor[] affectedActors)
    {
        if (action.actionTypeEnum == ACTIONTYPEENUM.TalkOne)
        {
            foreach (Actor actor in affectedActors)
            {
                if (actor._actorPersonality == NPCPERSONALITYTHEATRE.Collaborative || actor._actorPersonality == NPCPERSONALITYTHEATRE.Competitive)
                {
                    if (actor.ConflictLevel >= 3)
                    {
                        Achieved();
                        // One matching actor is enough, so the loop stops after the first Achieved
                        // call.
                        break;
                    }
                }
            }
        }
    }
}
