/*
 * Mediation objective met by talking to a group that contains at least two Collaborative or
 * Acommodation actors; the constructor also stores a randomly chosen pair of personalities as the
 * objective condition.
 */
using System.Collections.Generic;
using UnityEngine;

public class MediationObj_TalkGroupCooperative : MicroObjective
{
    public static string NAME = "MediationObj_TalkGroupCooperative";

    public MediationObj_TalkGroupCooperative() : base(NAME, MICROOBJECTIVETYPE.Mediation, 2)
    {
        // Random.Range with int bounds excludes the maximum, so pick is 0, 1 or 2 and every branch
        // adds exactly two conditions.
        int pick = Random.Range(0, 3);

        if (pick == 0)
        {
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Collaborative);
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Collaborative);
        }
        else if (pick == 1)
        {
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Collaborative);
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Acommodation);
        }
        else if (pick == 2)
        {
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Acommodation);
            this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Acommodation);
        }
    }

    public override decimal EvaluateMediationSolution(List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> solutionList)
    {
        decimal max = solutionList.Count;
        decimal eval = 0;

        foreach (Tuple<ACTIONTYPEENUM, List<AdaptationActor>> tuple in solutionList)
        {
            if (tuple.First == ACTIONTYPEENUM.TalkGroup)
            {
                // Each TalkGroup entry with two or more actors passing IsCooperative counts once;
                // the score is that count over all entries, e.g. 2 of 5 gives 0.4.
                List<AdaptationActor> cooperativeActors = tuple.Second.FindAll(delegate(AdaptationActor x) { return x.IsCooperative(); });
                if (cooperativeActors.Count >= 2)
                {
                    eval++;
                }
            }
        }

        eval = eval / max;

        return eval;
    }

    public override void CheckMediationObjective(PlayerAction action, Actor[] affectedActors)
    {
        // The handler forwards here only with a non-null action while the objective is Pending;
        // the stored condition pair is not read, and any two Collaborative or Acommodation actors
        // suffice.
        if (action.actionTypeEnum == ACTIONTYPEENUM.TalkGroup)
        {
            int collaborativeActors = 0;
            foreach (Actor actor in affectedActors)
            {
                if (actor._actorPersonality == NPCPERSONALITYTHEATRE.Collaborative || actor._actorPersonality == NPCPERSONALITYTHEATRE.Acommodation)
                {
                    collaborativeActors++;
                }
            }

            if (collaborativeActors >= 2)
            {
                Achieved();
            }
        }
    }
}
