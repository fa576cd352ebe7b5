using System;
using System.Collections.Generic;

/// <summary>
/// The conflict each mediation would solve, for the player models (the adaptation mode's; only its declaration is written yet).
/// </summary>
public class Mediation
{
    public static Mediation Instance = new Mediation();

    public List<int> doNotIntervene(List<AdaptationActor> actors)
    {
        throw new NotImplementedException("adaptation mode");
    }

    public List<int> talkToSingle(List<AdaptationActor> actors, AdaptationActor talker)
    {
        throw new NotImplementedException("adaptation mode");
    }

    public List<int> talkToPair(List<AdaptationActor> actors, AdaptationActor talker1, AdaptationActor talker2)
    {
        throw new NotImplementedException("adaptation mode");
    }

    public List<List<int>> talkToGroupAll(List<AdaptationActor> actors, List<AdaptationActor> group)
    {
        throw new NotImplementedException("adaptation mode");
    }
}
