using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The adaptation of a play to its micro objectives: made with the play's objectives, which become the chosen objectives
/// of the MicroObjectiveHandler (new and pending). It casts actors whose personalities the objectives ask for, and each
/// round it plays ahead, on models of the actors, every role set and every external event the round could have, with
/// the role assignments and the mediations the player model would choose; the MicroObjectiveHandler weighs them against
/// the objectives and picks the best. What was weighed is written to the adaptation's trace file.
/// </summary>
public class AdaptationHandler
{
    public static string traceFolder = "./MyDreamTheatre-Logs/Adaptation-Logs/";

    // The roles dealt beside the figurant, as the random generator deals them
    private static ROLETYPETHEATRE[] rolesToDeal = { ROLETYPETHEATRE.Hero, ROLETYPETHEATRE.Victim, ROLETYPETHEATRE.Villain };

    private int numberOfActors;
    private List<AdaptationActor> actors = new List<AdaptationActor>();
    private PlayerModelHandler playerModel = new PlayerModelHandler();
    private string tracePath;

    public AdaptationHandler(int numberOfActors, string roleObjective, string mediationObjective, string finalObjective)
    {
        this.numberOfActors = numberOfActors;
        MicroObjectiveHandler.instance.SetRoleObjective(roleObjective);
        MicroObjectiveHandler.instance.SetMediationObjective(mediationObjective);
        MicroObjectiveHandler.instance.SetFinalObjective(finalObjective);
        MicroObjectiveHandler.instance.resetAdaptationObjectives();
        tracePath = traceFolder + string.Format("Adaptation_{0:yyyyMMdd-HHmmss}.txt", DateTime.Now);
    }

    /// <summary>
    /// Actors of the pool with the personalities the objectives' conditions name, as many of each personality as the
    /// objective that asks most for it (the rest of the cast is the caller's to pick).
    /// </summary>
    public List<ActorSetup> GenerateActors(List<ActorSetup> actorPool, MicroObjective roleObjective, MicroObjective mediationObjective, MicroObjective finalObjective)
    {
        Dictionary<NPCPERSONALITYTHEATRE, int> needed = new Dictionary<NPCPERSONALITYTHEATRE, int>();
        foreach (MicroObjective objective in new MicroObjective[] { roleObjective, mediationObjective, finalObjective })
        {
            if (objective == null)
            {
                continue;
            }
            foreach (NPCPERSONALITYTHEATRE personality in objective.objectiveCondition)
            {
                int count = objective.objectiveCondition.FindAll(p => p == personality).Count;
                if (!needed.ContainsKey(personality) || needed[personality] < count)
                {
                    needed[personality] = count;
                }
            }
        }

        List<ActorSetup> chosen = new List<ActorSetup>();
        foreach (KeyValuePair<NPCPERSONALITYTHEATRE, int> need in needed)
        {
            List<ActorSetup> candidates = actorPool.FindAll(a => a.personality == need.Key);
            for (int i = 0; i < need.Value && candidates.Count > 0 && chosen.Count < numberOfActors; i++)
            {
                int picked = UnityEngine.Random.Range(0, candidates.Count);
                chosen.Add(candidates[picked]);
                candidates.RemoveAt(picked);
            }
        }
        return chosen;
    }

    public void InitializeActors(ActorSetup[] actors)
    {
        this.actors = new List<ActorSetup>(actors).ConvertAll(setup => new AdaptationActor(setup));
    }

    public void SetActorInitialState(List<Actor> actors)
    {
        foreach (Actor actor in actors)
        {
            AdaptationActor model = this.actors.Find(a => a.name == actor.ActorName);
            if (model != null)
            {
                model.SetState(actor);
            }
        }
    }

    /// <summary>The roles of the round: the figurant and a role to deal for each other actor.</summary>
    public List<ROLETYPETHEATRE> GetRoles()
    {
        List<List<AdaptationActor>> noEvent = new List<List<AdaptationActor>>() { new List<AdaptationActor>() };
        return BestSolution("Roles", noEvent).First;
    }

    /// <summary>The actors on stage an external event of the round hits.</summary>
    public List<AdaptationActor> GetEvent(int minAffectedActors, int maxAffectedActors)
    {
        List<AdaptationActor> candidates = actors.FindAll(a => !a.flippedOut);
        if (candidates.Count < minAffectedActors)
        {
            candidates = actors;
        }
        List<List<AdaptationActor>> events = new List<List<AdaptationActor>>();
        for (int n = minAffectedActors; n <= Math.Min(maxAffectedActors, candidates.Count); n++)
        {
            AddGroups(candidates, n, 0, new List<AdaptationActor>(), events);
        }
        return BestSolution("Event", events).Second;
    }

    private Tuple<List<ROLETYPETHEATRE>, List<AdaptationActor>> BestSolution(string what, List<List<AdaptationActor>> events)
    {
        MicroObjectiveHandler objectives = MicroObjectiveHandler.instance;
        List<AdaptationActor> onStage = actors.FindAll(a => !a.flippedOut);
        List<List<ROLETYPETHEATRE>> roleSets = new List<List<ROLETYPETHEATRE>>();
        List<List<ROLETYPETHEATRE>> dealt = new List<List<ROLETYPETHEATRE>>();
        AddGroups(new List<ROLETYPETHEATRE>(rolesToDeal), numberOfActors - 1, 0, new List<ROLETYPETHEATRE>(), dealt, true);
        foreach (List<ROLETYPETHEATRE> roles in dealt)
        {
            roles.Insert(0, ROLETYPETHEATRE.Figurant);
            roleSets.Add(roles);
        }

        Directory.CreateDirectory(traceFolder);
        using (TextWriter tw = File.AppendText(tracePath))
        {
            tw.WriteLine("==== " + what + ", " + roleSets.Count + " role sets, " + events.Count + " events");
            foreach (AdaptationActor a in actors)
            {
                tw.WriteLine(a.name + " (" + a.personality + "): conflict " + a.conflictLevel + "/" + a.thermometerLevel + ", shield " + a.resolutionSkill +
                             (a.flippedOut ? ", flipped out" : string.Empty));
            }
            foreach (List<ROLETYPETHEATRE> roles in roleSets)
            {
                objectives.TestRoleSolution(roles, playerModel.bestRoleAssignment(onStage.ConvertAll(a => a.Copy()), roles), tw);
                foreach (List<AdaptationActor> theEvent in events)
                {
                    PlayRound(roles, theEvent, onStage);
                    objectives.SaveSolution(roles, theEvent, tw);
                }
            }
            return objectives.getBestSolution(tw, roleSets, events);
        }
    }

    /// <summary>
    /// Plays the round on copies of the actors: the event adds conflict, then each of the player model's best role
    /// assignments (unhappy actors gain conflict, the non-cooperative ones spread it to the happy ones; past the
    /// thermometer they flip out), then each of its best mediations; the objectives test the mediations and the outcome.
    /// </summary>
    private void PlayRound(List<ROLETYPETHEATRE> roles, List<AdaptationActor> theEvent, List<AdaptationActor> onStage)
    {
        MicroObjectiveHandler objectives = MicroObjectiveHandler.instance;
        List<AdaptationActor> cast = new List<AdaptationActor>();
        foreach (AdaptationActor actor in onStage)
        {
            AdaptationActor copy = actor.Copy();
            copy.conflictLevel += theEvent.Contains(actor) ? 1 : 0;
            if (copy.conflictLevel <= copy.thermometerLevel)
            {
                cast.Add(copy);
            }
        }

        foreach (Dictionary<AdaptationActor, ROLETYPETHEATRE> assignment in playerModel.bestRoleAssignment(cast, roles))
        {
            List<AdaptationActor> rehearsal = cast.ConvertAll(a => a.Copy());
            for (int i = 0; i < cast.Count; i++)
            {
                rehearsal[i].role = assignment[cast[i]];
            }
            List<AdaptationActor> happy = rehearsal.FindAll(a => a.LikesRole(a.role.Value));
            foreach (AdaptationActor actor in rehearsal)
            {
                if (!happy.Contains(actor))
                {
                    actor.conflictLevel += actor.mood ? 1 : 2;
                    if (!actor.IsCooperative())
                    {
                        happy.ForEach(a => a.conflictLevel++);
                    }
                }
                actor.mood = happy.Contains(actor);
            }
            List<AdaptationActor> stay = rehearsal.FindAll(a => a.conflictLevel <= a.thermometerLevel);

            List<Tuple<ACTIONTYPEENUM, List<AdaptationActor>>> mediations = playerModel.bestMediationAction(stay);
            objectives.TestMediationSolution(mediations);
            foreach (Tuple<ACTIONTYPEENUM, List<AdaptationActor>> mediation in mediations)
            {
                foreach (List<int> solved in Outcomes(mediation, stay))
                {
                    List<int> actingGain = new List<int>(), resolutionGain = new List<int>();
                    for (int i = 0; i < stay.Count; i++)
                    {
                        int conflict = stay[i].conflictLevel - solved[i];
                        int shield = stay[i].conflictLevel > stay[i].resolutionSkill && conflict <= stay[i].resolutionSkill ? 1 : 0;
                        resolutionGain.Add(shield);
                        actingGain.Add(conflict <= stay[i].resolutionSkill + shield ? 1 : 0);
                    }
                    objectives.TestFinalSolution(stay, actingGain, resolutionGain);
                }
            }
        }
    }

    private List<List<int>> Outcomes(Tuple<ACTIONTYPEENUM, List<AdaptationActor>> mediation, List<AdaptationActor> actors)
    {
        switch (mediation.First)
        {
            case ACTIONTYPEENUM.TalkOne:
                return new List<List<int>>() { Mediation.Instance.talkToSingle(actors, mediation.Second[0]) };
            case ACTIONTYPEENUM.TalkTwo:
                return new List<List<int>>() { Mediation.Instance.talkToPair(actors, mediation.Second[0], mediation.Second[1]) };
            case ACTIONTYPEENUM.TalkGroup:
                return Mediation.Instance.talkToGroupAll(actors, mediation.Second);
            default:
                return new List<List<int>>() { Mediation.Instance.doNotIntervene(actors) };
        }
    }

    /// <summary>Every group of n of the items (in the items' order; with repeats, a multiset of them).</summary>
    private static void AddGroups<T>(List<T> items, int n, int from, List<T> group, List<List<T>> groups, bool repeats = false)
    {
        if (group.Count == n)
        {
            groups.Add(new List<T>(group));
            return;
        }
        for (int i = from; i < items.Count; i++)
        {
            group.Add(items[i]);
            AddGroups(items, n, repeats ? i : i + 1, group, groups, repeats);
            group.RemoveAt(group.Count - 1);
        }
    }
}
