/*
 * Final objective that needs four tracked actors to each receive at least totalResolution shields;
 * evaluation estimates this from resolution skill, while checking counts shields in the parallel
 * actors and shields lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalObj_ShieldAll : MicroObjective
{
    public static string NAME = "FinalObj_ShieldAll";

    private int totalResolution = 1;
    private List<Actor> actors = new List<Actor>();
    private List<int> shields = new List<int>();

    public FinalObj_ShieldAll() : base(NAME, MICROOBJECTIVETYPE.Final, 1)
    {
        
    }

    public override void resetObjective()
    {
        base.resetObjective();
        this.actors.Clear();
        this.shields.Clear();
    }

    public override decimal EvaluateFinalSolution(List<AdaptationActor> actorList, List<int> ActingSkillGain, List<int> ResolutionSkillGain)
    {
        decimal max = 4*this.totalResolution;
        decimal eval = 0;

        for (int i = 0; i < actorList.Count; i++)
        {
            int current = 0;
            // Each actor adds its resolution plus gain, capped at totalResolution, over a maximum
            // fixed for four actors; resolutions 0, 2, 1, 0 with totalResolution 1 give
            // (0+1+1+0)/4 = 0.5, and ResolutionSkillGain is read at the same index as actorList.
            int resolution = actorList[i].resolutionSkill + ResolutionSkillGain[i];

            if (resolution >= this.totalResolution)
            {
                current = this.totalResolution;
            }
            else
            {
                current = resolution;
            }

            eval += current;
        }

        eval = eval/max;

        return eval;
    }

    public override void CheckFinalObjective(Dictionary<Actor, int> shieldsAssigned)
    {
        foreach(KeyValuePair<Actor, int> actor in shieldsAssigned)
        {
            if (!this.actors.Contains(actor.Key))
            {
                this.actors.Add(actor.Key);
                this.shields.Add(0);
            }

            // A positive value adds one shield whatever its size; a new actor is appended to both
            // lists with 0 first, so FindIndex gives the matching position in shields.
            if (actor.Value > 0)
            {
                int index = this.actors.FindIndex(delegate(Actor obj)
                {
                    return obj == actor.Key;
                });

                this.shields[index] += 1;
            }
        }

        if (shields.Count == 4 && shields.TrueForAll(delegate(int obj) { return obj >= this.totalResolution; }))
        {
            Achieved();
        }
    }
}
