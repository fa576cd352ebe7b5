using System;
using System.Collections.Generic;

/// <summary>
/// The conflict each mediation would solve, for the player models: one number per actor of the list, as the theatre's
/// actions do it on the stage (TalkToAnActor, TalkToTwoActors, TalkToAGroup through Actor.ApplyPlayerAction, and the
/// actors' own conflict resolution when the player does not intervene).
/// </summary>
public class Mediation
{
    public static Mediation Instance = new Mediation();

    // The conflict values of the action cards (TheatrePlayerActionHandler.SetupCardsSimple)
    private const int talkToOneValue = 2;
    private const int talkToTwoValue = 1;
    private const int talkToGroupValue = 1;

    /// <summary>Actors whose shield covers their conflict solve all of it themselves.</summary>
    public List<int> doNotIntervene(List<AdaptationActor> actors)
    {
        return actors.ConvertAll(a => a.conflictLevel > 0 && a.resolutionSkill >= a.conflictLevel ? a.conflictLevel : 0);
    }

    /// <summary>The card's value, and half of it more for an assertive actor.</summary>
    public List<int> talkToSingle(List<AdaptationActor> actors, AdaptationActor talker)
    {
        int removal = talkToOneValue + (talker.IsAssertive() ? talkToOneValue / 2 : 0);
        return actors.ConvertAll(a => a == talker ? Math.Min(removal, a.conflictLevel) : 0);
    }

    /// <summary>An assertive actor solves the card's value of its own conflict, a cooperative one as much of the other's.</summary>
    public List<int> talkToPair(List<AdaptationActor> actors, AdaptationActor talker1, AdaptationActor talker2)
    {
        int removal1 = (talker1.IsAssertive() ? talkToTwoValue : 0) + (talker2.IsCooperative() ? talkToTwoValue : 0);
        int removal2 = (talker2.IsAssertive() ? talkToTwoValue : 0) + (talker1.IsCooperative() ? talkToTwoValue : 0);
        return actors.ConvertAll(a => a == talker1 ? Math.Min(removal1, a.conflictLevel) : a == talker2 ? Math.Min(removal2, a.conflictLevel) : 0);
    }

    /// <summary>
    /// One point, and the card's value more for each cooperative actor of the group, go one each to actors of the group
    /// that have conflict, picked at random: every way they can fall.
    /// </summary>
    public List<List<int>> talkToGroupAll(List<AdaptationActor> actors, List<AdaptationActor> group)
    {
        int points = 1 + group.FindAll(a => a.IsCooperative()).Count * talkToGroupValue;
        List<AdaptationActor> withConflict = group.FindAll(a => a.conflictLevel > 0);
        List<List<int>> outcomes = new List<List<int>>();
        AddGroupOutcomes(actors, withConflict, Math.Min(points, withConflict.Count), 0, new List<AdaptationActor>(), outcomes);
        return outcomes;
    }

    private void AddGroupOutcomes(List<AdaptationActor> actors, List<AdaptationActor> withConflict, int points, int from, List<AdaptationActor> helped, List<List<int>> outcomes)
    {
        if (helped.Count == points)
        {
            outcomes.Add(actors.ConvertAll(a => helped.Contains(a) ? 1 : 0));
            return;
        }
        for (int i = from; i < withConflict.Count; i++)
        {
            helped.Add(withConflict[i]);
            AddGroupOutcomes(actors, withConflict, points, i + 1, helped, outcomes);
            helped.Remove(withConflict[i]);
        }
    }
}
