/*
 * Tracks and scores small theater objectives tied to role choice and actor mediation. The abstract
 * base keeps a counter toward a goal and a state that starts Pending, becomes Done once Achieved
 * has run timesGoal times, or becomes Lost through Lost; resetObjective returns both to the start.
 * Subclasses override CheckRoleObjective to count progress from the live role containers, and
 * EvaluateRoleSolution to score a list of candidate actor-to-role assignments as a fraction of
 * that list. The base Check and Evaluate methods do nothing or return 0, so each subclass reacts
 * only to the calls it overrides.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
/**
 * Objectives que "colam" com a escolha de papel e mediação dos atores
 * A classe MicroObjective é genérica, mas não declarei isso explicitamente pra evitar complicações
 * 
 */

public abstract class MicroObjective
{
    public string objectiveName { get; private set; }

    public MICROOBJECTIVETYPE objectiveType { get; private set; }

    public int timesAchieved { get; private set; } = 0;
    public int timesGoal { get; private set; }

    /// <summary>
    /// Starts empty; each personality-based subclass adds one personality in its constructor, while
    /// RoleObj_NoFigurantTwice adds none.
    /// </summary>
    public List<NPCPERSONALITYTHEATRE> objectiveCondition;

    //Estado da missão
    public MICROOBJECTIVESTATE objectiveAchieved { get; private set; }

    /// <summary>
    /// Sets the same starting point that resetObjective later restores: zero progress and the
    /// Pending state.
    /// </summary>
    public MicroObjective(string Name, MICROOBJECTIVETYPE Type, int TimesGoal)
    {
        this.objectiveName = Name;
        this.objectiveType = Type;
        this.timesGoal = TimesGoal;
        this.timesAchieved = 0;
        this.objectiveCondition = new List<NPCPERSONALITYTHEATRE>();
        this.objectiveAchieved = MICROOBJECTIVESTATE.Pending;
    }

    /// <summary>
    /// Clears progress and state only; objectiveCondition is left as it is, so the conditions
    /// survive a reset.
    /// </summary>
    public virtual void resetObjective()
    {
        this.timesAchieved = 0;
        this.objectiveAchieved = MICROOBJECTIVESTATE.Pending;
    }

    /// <summary>
    /// The counter is raised without looking at the current state, so calls after Done keep
    /// counting, and a Lost objective turns Done if the count reaches the goal. With timesGoal 3,
    /// the third call sets Done; with a goal of 0 or less, the first call does.
    /// </summary>
    protected void Achieved()
    {
        this.timesAchieved++;
        if (this.timesAchieved >= this.timesGoal)
        {
            this.objectiveAchieved = MICROOBJECTIVESTATE.Done;
        }
    }

    /// <summary>
    /// Changes only the state; timesAchieved keeps its value, so a later Achieved call can still
    /// move the state to Done.
    /// </summary>
    protected void Lost()
    {
        this.objectiveAchieved = MICROOBJECTIVESTATE.Lost;
    }
    /// <summary>
    /// The Check hooks are empty by default, so progress changes only in subclasses that override
    /// the matching overload.
    /// </summary>
    public virtual void CheckRoleObjective(RoleContainer[] roleContainers)
    { }

    public virtual void CheckMediationObjective(PlayerAction action, Actor[] affectedActors)
    { }

    public virtual void CheckMediationObjective(Dictionary<Actor, int> affectedActors)
    { }

    public virtual void CheckMediationObjective(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    { }

    public virtual void CheckFinalObjective(Dictionary<Actor, int> shieldsAssigned)
    { }

    public virtual void CheckFinalObjective(Actor actor)
    { }

    public virtual void CheckFinalObjective(int finalScore)
    { }


    // ESTE MÉTODO DEVE SER CHAMADO NA SELEÇÃO DE PAPEIS
    public virtual decimal EvaluateRoleSolution(List<Dictionary<AdaptationActor,ROLETYPETHEATRE>> solutionList)
    {
        // The Evaluate hooks return 0 by default, so an objective that does not override one
        // scores 0 for that phase.
        return 0;
    }

    public virtual decimal EvaluateMediationSolution(List<Tuple<ACTIONTYPEENUM,List<AdaptationActor>>> solutionList)
    {
        return 0;
    }

    public virtual decimal EvaluateFinalSolution(List<AdaptationActor> actorList, List<int> ActingSkillGain, List<int> ResolutionSkillGain)
    {
        return 0;
    }
}

public class RoleObj_AccommodationUndesired : MicroObjective
{
    /** Escolher papeis para qualquer ator acomodador que não tenha aceitado o papel recebido */
    public static string NAME = "RoleObj_AccommodationUndesired";
    public RoleObj_AccommodationUndesired() : base(NAME, MICROOBJECTIVETYPE.Role, 3)
    {
        objectiveCondition.Add(NPCPERSONALITYTHEATRE.Acommodation);
    }

    /// <summary>
    /// Returns the fraction of candidate solutions in which at least one accommodation actor gets a
    /// role they do not like. The break stops at the first such actor, so each solution counts at
    /// most once. With 4 solutions and 1 bad one, the result is 1/4 = 0.25. An empty list divides
    /// by zero and throws DivideByZeroException.
    /// </summary>
    public override decimal EvaluateRoleSolution(List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> solutionList)
    {
        decimal solutionScore = solutionList.Count;
        decimal countAccommodatorBadSolution = 0;

        foreach (Dictionary<AdaptationActor, ROLETYPETHEATRE> solution in solutionList)
        {
            foreach (KeyValuePair<AdaptationActor, ROLETYPETHEATRE> actorRolePair in solution)
            {
                if (actorRolePair.Key.personality == NPCPERSONALITYTHEATRE.Acommodation && !actorRolePair.Key.LikesRole(actorRolePair.Value))
                {
                    countAccommodatorBadSolution += 1;
                    break;
                }
            }

        }
        return countAccommodatorBadSolution / solutionScore;
    }

    /// <summary>
    /// Achieved runs once for each matching container, so a single call can add several steps. Two
    /// accommodation actors in unwanted roles add 2 toward the goal of 3.
    /// </summary>
    public override void CheckRoleObjective(RoleContainer[] roleContainers)
    {
        foreach (RoleContainer containerUI in roleContainers)
        {
            if (containerUI.selectedActor != null && containerUI.selectedActor._actorPersonality == NPCPERSONALITYTHEATRE.Acommodation)
            {
                if(!containerUI.selectedActor.CheckActorDesireRole(containerUI))
                    Achieved();
            }
        }
    }
}


public class RoleObj_AvoidingUndesired : MicroObjective
{
    /** Escolher papeis para qualquer ator evitador que não tenha aceitado o papel */
    public static string NAME = "RoleObj_AvoidingUndesired";
    public RoleObj_AvoidingUndesired() : base(NAME, MICROOBJECTIVETYPE.Role, 3)
    {
        objectiveCondition.Add(NPCPERSONALITYTHEATRE.Avoiding);
    }

    /// <summary>
    /// Uses the same scoring as the accommodation objective, but for avoiding actors: the fraction
    /// of solutions that contain at least one avoiding actor in a disliked role.
    /// </summary>
    public override decimal EvaluateRoleSolution(List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> solutionList)
    {
        decimal solutionScore = solutionList.Count;
        decimal countAvoidingBadSolution = 0;

        foreach (Dictionary<AdaptationActor, ROLETYPETHEATRE> solution in solutionList)
        {
            foreach (KeyValuePair<AdaptationActor, ROLETYPETHEATRE> actorRolePair in solution)
            {
                if (actorRolePair.Key.personality == NPCPERSONALITYTHEATRE.Avoiding && !actorRolePair.Key.LikesRole(actorRolePair.Value))
                {
                    countAvoidingBadSolution += 1;
                    break;
                }
            }
        }
        return countAvoidingBadSolution / solutionScore;
    }

    /// <summary>
    /// Each container that holds an avoiding actor who does not desire its role adds one step
    /// toward the goal of 3.
    /// </summary>
    public override void CheckRoleObjective(RoleContainer[] roleContainers)
    {
        foreach (RoleContainer containerUI in roleContainers)
        {
            if (containerUI.selectedActor != null && containerUI.selectedActor._actorPersonality == NPCPERSONALITYTHEATRE.Avoiding)
            {
                if (!containerUI.selectedActor.CheckActorDesireRole(containerUI))
                    Achieved();
            }
        }
    }
}

public class RoleObj_CollaborativeUndesired : MicroObjective
{
    /** Escolher papeis para qualquer ator colaborativo que não tenha aceitado o papel recebido */
    public static string NAME = "RoleObj_CollaborativeUndesired";
    public RoleObj_CollaborativeUndesired() : base(NAME, MICROOBJECTIVETYPE.Role, 3)
    {
        objectiveCondition.Add(NPCPERSONALITYTHEATRE.Collaborative);
    }

    /// <summary>
    /// Uses the same fraction as the other personality objectives, here counting solutions where a
    /// collaborative actor is given a role they do not like.
    /// </summary>
    public override decimal EvaluateRoleSolution(List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> solutionList)
    {
        decimal solutionScore = solutionList.Count;
        decimal countCollaborativeBadSolution = 0;

        foreach (Dictionary<AdaptationActor, ROLETYPETHEATRE> solution in solutionList)
        {
            foreach (KeyValuePair<AdaptationActor, ROLETYPETHEATRE> actorRolePair in solution)
            {
                if (actorRolePair.Key.personality == NPCPERSONALITYTHEATRE.Collaborative && !actorRolePair.Key.LikesRole(actorRolePair.Value))
                {
                    countCollaborativeBadSolution += 1;
                    break;
                }
            }
        }
        return countCollaborativeBadSolution / solutionScore;
    }

    /// <summary>
    /// Each container that holds a collaborative actor in an undesired role counts separately, so
    /// one check can finish the objective.
    /// </summary>
    public override void CheckRoleObjective(RoleContainer[] roleContainers)
    {
        foreach (RoleContainer containerUI in roleContainers)
        {
            if (containerUI.selectedActor != null && containerUI.selectedActor._actorPersonality == NPCPERSONALITYTHEATRE.Collaborative)
            {
                if (!containerUI.selectedActor.CheckActorDesireRole(containerUI))
                    Achieved();
            }
        }
    }
}

public class RoleObj_CompetitiveUndesired : MicroObjective
{
    /** Escolher papeis para qualquer ator competitivo que não tenha aceitado o papel recebido */
    public static string NAME = "RoleObj_CompetitiveUndesired";
    public RoleObj_CompetitiveUndesired() : base(NAME, MICROOBJECTIVETYPE.Role, 3)
    {
        objectiveCondition.Add(NPCPERSONALITYTHEATRE.Competitive);
    }

    /// <summary>
    /// Gives the fraction of solutions in which some competitive actor gets a role they do not
    /// like.
    /// </summary>
    public override decimal EvaluateRoleSolution(List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> solutionList)
    {
        decimal solutionScore = solutionList.Count;
        decimal countCompetitiveBadSolution = 0;

        foreach (Dictionary<AdaptationActor, ROLETYPETHEATRE> solution in solutionList)
        {
            foreach (KeyValuePair<AdaptationActor, ROLETYPETHEATRE> actorRolePair in solution)
            {
                if (actorRolePair.Key.personality == NPCPERSONALITYTHEATRE.Competitive && !actorRolePair.Key.LikesRole(actorRolePair.Value))
                {
                    countCompetitiveBadSolution += 1;
                    break;
                }
            }
        }
        return countCompetitiveBadSolution / solutionScore;
    }

    /// <summary>
    /// Each unwilling competitive actor in a container adds one step toward the goal of 3.
    /// </summary>
    public override void CheckRoleObjective(RoleContainer[] roleContainers)
    {
        foreach (RoleContainer containerUI in roleContainers)
        {
            if (containerUI.selectedActor != null && containerUI.selectedActor._actorPersonality == NPCPERSONALITYTHEATRE.Competitive)
            {
                if (!containerUI.selectedActor.CheckActorDesireRole(containerUI))
                    Achieved();
            }
        }
    }
}

public class RoleObj_NoFigurantTwice : MicroObjective
{
    /** Escolher soluções em que ninguém conte como Figurante duas vezes em um round */
    public static string NAME = "RoleObj_NoFigurantTwice";
    public RoleObj_NoFigurantTwice() : base(NAME, MICROOBJECTIVETYPE.Role, 6)
    {
    }

    /// <summary>
    /// Unlike the personality objectives, this counts good solutions. Each solution adds 1, minus 1
    /// if any actor with mood false is given a disliked role. With 5 solutions and 2 of them
    /// containing such an actor, the result is 3/5 = 0.6, so a higher score is better here.
    /// </summary>
    public override decimal EvaluateRoleSolution(List<Dictionary<AdaptationActor, ROLETYPETHEATRE>> solutionList)
    {
        decimal solutionScore = solutionList.Count;
        decimal countNoFigurantTwiceBadSolution = 0;
        foreach (Dictionary<AdaptationActor, ROLETYPETHEATRE> solution in solutionList)
        {
            foreach (KeyValuePair<AdaptationActor, ROLETYPETHEATRE> actorRolePair in solution)
            {
               if (!actorRolePair.Key.mood && !actorRolePair.Key.LikesRole(actorRolePair.Value))
                {
                    countNoFigurantTwiceBadSolution -= 1;
                    break;
                }
            }
            // Sits outside the inner loop, so it runs after the break too. A bad solution nets 0
            // and a good one nets 1.
            countNoFigurantTwiceBadSolution += 1;
        }

        return countNoFigurantTwiceBadSolution / solutionScore;
    }

    /// <summary>
    /// Achieved runs at most once per call, and only when no selected actor is both unhappy with
    /// the role and not desiring it. An empty array, or containers with no selected actor, also
    /// counts as a success toward the goal of 6.
    /// </summary>
    public override void CheckRoleObjective(RoleContainer[] roleContainers)
    {
        bool noone = true;

        foreach (RoleContainer containerUI in roleContainers)
        {
            if (containerUI.selectedActor != null && !containerUI.selectedActor.HappyWithRole)
            {
                if(!containerUI.selectedActor.CheckActorDesireRole(containerUI))
                {
                    noone = false;
                    break;
                }
            }
        }

        if (noone)
            Achieved();
    }
}
