using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class to handle the constant tracking and generation of new external events.
/// </summary>
[RequireComponent(typeof(TheatreRandomGenerator))]
public class TheatreExternalEventHandler : MonoBehaviour
{
    /// <summary>
    /// The minimum amount of actors an external event can affect.
    /// </summary>
    public int minAffectActors;

    /// <summary>
    /// The maximum amount of actors an external event can affect.
    /// </summary>
    public int maxAffectedActors;

    /// <summary>
    /// If the component should show that it is waiting for player input.
    /// </summary>
    private bool showWaitForPlayerInput;

    /// <summary>
    /// A holder of all external events that have occured or are meant to happen
    /// this turn.
    /// </summary>
    public List<ExternalEvent> ExternalEventHistory { get; private set; }

    /// <summary>
    /// The external events generator itself.
    /// </summary>
    public ExternalEventsGenerator ExternalEventGen { get; set; }

    private void Start()
    {
        ExternalEventGen = GetComponent<TheatreRandomGenerator>();
        ExternalEventHistory = new List<ExternalEvent>();

    }

    /// <summary>
    /// Preloads an external event so it can be fetched later.
    /// </summary>
    /// <param name="actorList">List of all actors in the script.</param>
    public IEnumerator PreloadExternalEvent(List<Actor> actorList)
    {
        yield return StartCoroutine(ExternalEventGen.PreLoadExternalEvent(actorList, minAffectActors, maxAffectedActors));
    }

    /// <summary>
    /// Tests if an external event has been loaded.
    /// </summary>
    public bool IsExternalEventPreloaded()
    {
        return ExternalEventGen.IsExternalEventPreloaded();
    }

    /// <summary>
    /// Returns an external event that has been preloaded to the engine. 
    /// Also adds it to the history.
    /// </summary>
    /// <returns>An ExternalEvent object containing info about the event.</returns>
    public ExternalEvent GetExternalEvent()
    {
        var result = ExternalEventGen.GetExternalEvent();
        ExternalEventHistory.Add(result);
        return result;
    }
}
