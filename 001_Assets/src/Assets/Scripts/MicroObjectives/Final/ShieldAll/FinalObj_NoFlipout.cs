using System.Collections.Generic;
using UnityEngine;

public class FinalObj_NoFlipout : MicroObjective
{
    public static string NAME = "FinalObj_NoFlipout";

    private int performanceNumber;

    public FinalObj_NoFlipout() : base(NAME, MICROOBJECTIVETYPE.Final, 1)
    {
        
    }

    public override decimal EvaluateFinalSolution(List<AdaptationActor> actorList, List<int> ActingSkillGain, List<int> ResolutionSkillGain)
    {
        decimal eval = 0;

        if (actorList.Count == 4)
        {
            eval = 1;
        }
        else
        {
            eval = 0;
        }

        return eval;
    }

    public override void CheckFinalObjective(Actor actor)
    {
        Lost();
    }

    public override void CheckFinalObjective(int finalScore)
    {
        this.performanceNumber++;

        if (this.performanceNumber == 3 && this.objectiveAchieved == MICROOBJECTIVESTATE.Pending)
        {
            Achieved();
        }
    }
}
