using System;
using System.Collections.Generic;
using UnityEngine;


public class ExternalEvent
{
    /// <summary>
    /// The story ID.
    /// </summary>
    private int _storyID;

    /// <summary>
    /// The outputed string from the story ID and the targets
    /// </summary>
    private string _outputString;
        
    /// <summary>
    /// Affected actors.
    /// </summary>
    private List<Actor> _targets;

    public ExternalEvent(List<Actor> targets, int storyID)
    {
        _targets = new List<Actor>();
        _targets.AddRange(targets);
        _storyID = storyID;
        _outputString = string.Format(Local.STR[TheatreStrings.GetExternalEventStoryString(storyID)], Actor.EnumerateActors(targets));
    }

    /// <summary>
    /// The story ID of this event.
    /// </summary>
    public int StoryID
    {
        get { return _storyID; }
    }

    /// <summary>
    /// The event's story in a string form.
    /// </summary>
    public string EventStory
    {
        get { return _outputString; }
    }

    /// <summary>
    /// List of all affected targets.
    /// </summary>
    public List<Actor> Targets
    {
        get { return _targets; }
    }   
}

[Serializable]
public class ExternalEventSetup
{
    public int storyId;
    public List<int> affectedActors;

    public ExternalEventSetup(int id, List<int> actors)
    {
           storyId = id;
        affectedActors = actors;
    }
}
