/*
 * Mediation objective met by talking with two Collaborative actors at conflict level 2 or more;
 * unlike the other talk objectives its condition is fixed as two Collaborative entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class MediationObj_TalkTwoCollaborative : MicroObjective
{
    public static string NAME = "MediationObj_TalkTwoCollaborative";

    public MediationObj_TalkTwoCollaborative() : base(NAME, MICROOBJECTIVETYPE.Mediation, 1)
    {
        this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Collaborative);
        this.objectiveCondition.Add(NPCPERSONALITYTHEATRE.Collaborative);
    }

    public override decimal EvaluateMediationSolution(List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> solutionList)
    {
        decimal max = solutionList.Count;
        decimal eval = 0;

        foreach (Tuple<ACTIONTYPEENUM, List<AdaptationActor>> tuple in solutionList)
        {
            if (tuple.First == ACTIONTYPEENUM.TalkTwo)
            {
                // An entry counts only if it is TalkTwo and every actor in it is Collaborative
                // with conflictLevel at least 2; the score is counted entries over all entries.
                if (tuple.Second.TrueForAll(delegate(AdaptationActor x) { return x.personality == NPCPERSONALITYTHEATRE.Collaborative; }))
                {
                    if (tuple.Second.TrueForAll(delegate(AdaptationActor obj) { return obj.conflictLevel >= 2; }))
                    {
                        eval++;
                    }
                }
            }
        }

        eval = eval / max;

        return eval;
    }

    public override void CheckMediationObjective(PlayerAction action, Actor[] affectedActors)
    {
        if (action.actionTypeEnum == ACTIONTYPEENUM.TalkTwo)
        {
            int collaborativeActorsSolved = 0;
            foreach (Actor actor in affectedActors)
            {
                if (actor._actorPersonality == NPCPERSONALITYTHEATRE.Collaborative && actor._conflictLevel >= 2)
                {
                    collaborativeActorsSolved++;
                }
            }
            // Needs exactly two such actors: if three qualifying actors are affected by one
            // action, the count is 3 and nothing is achieved.
            if (collaborativeActorsSolved == 2)
            {
                Achieved();
            }
        }
    }
}
