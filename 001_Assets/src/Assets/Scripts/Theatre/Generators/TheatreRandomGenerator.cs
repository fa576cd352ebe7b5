/*
 * Makes the random choices for a round: which actors appear, which roles they get and which
 * external event happens. Actors are drawn without replacement from a working copy of _actorsPool,
 * so the pool itself is never changed. Roles and events follow a preload-then-take pattern: a
 * PreLoad coroutine stores its result, the matching check reports whether one is waiting, and the
 * getter hands it over and clears it, so each result is taken once. Start must run before
 * PreLoadExternalEvent, because Start fills the list of unused event indices.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TheatreRandomGenerator : MonoBehaviour, ExternalEventsGenerator, RoleGenerator
{
    public List<ActorSetup> _actorsPool;
    public List<ActorSkinClothes> _availableSkinClothes;
    public List<ExternalEventSetup> _externalEventsPool;

    private TheatreGameManager _theatreGameManager;
    private List<ROLETYPETHEATRE> _rolesGenerated;
    private ExternalEvent _externalEventGenerated;
    /// <summary>
    /// Indices into _externalEventsPool that have not been drawn yet; each draw removes one.
    /// </summary>
    private List<int> _unusedExternalEventsFromPool;
    private List<ROLETYPETHEATRE> _rolesDeck;
    /// <summary>
    /// Rounds left before the role deck is rebuilt.
    /// </summary>
    private int _rolesDeckNoOfDrawns;

    void Start()
    {
        _theatreGameManager = GetComponent<TheatreGameManager>();
        _rolesDeckNoOfDrawns = 0;

        _unusedExternalEventsFromPool = new List<int>();
        // With three events in the pool, this fills the list with 0, 1 and 2.
        for (int i = 0, max = _externalEventsPool.Count; i < max; i++)
        {
            _unusedExternalEventsFromPool.Add(i);
        }
    }

    /// <summary>
    /// Copies the given list, so later changes to the caller's list do not reach the pool.
    /// </summary>
    public void SetActorsPool(List<ActorSetup> actors)
    {
        _actorsPool = new List<ActorSetup>();
        _actorsPool.AddRange(actors);
    }

    /// <summary>
    /// noOfActors must not exceed the pool size, because each pick removes its entry from the
    /// working copy and so prevents duplicates.
    /// </summary>
    public List<ActorSetup> GenerateActors(int noOfActors)
    {
        List<ActorSetup> actorSetupPool = new List<ActorSetup>();
        List<ActorSetup> actorsPicked = new List<ActorSetup>();

        actorSetupPool.AddRange(_actorsPool);
        for (int i = 0; i < noOfActors; i++)
        {
            int picked = UnityEngine.Random.Range(0, actorSetupPool.Count);
            actorsPicked.Add(actorSetupPool[picked]);
            actorSetupPool.RemoveAt(picked);
        }
        return actorsPicked;
    }

    public List<ActorSetup> GenerateActors(int noOfActors, List<ActorSetup> exceptThese)
    {
        List<ActorSetup> actorSetupPool = new List<ActorSetup>();
        List<ActorSetup> actorsPicked = new List<ActorSetup>();

        actorSetupPool.AddRange(_actorsPool);
        foreach (ActorSetup exception in exceptThese)
        {
            // Exclusion matches by name, so every pool entry that shares a name with an excepted
            // setup is dropped.
            actorSetupPool.RemoveAll(obj => obj.name == exception.name);
        }

        for (int i = 0; i < noOfActors; i++)
        {
            int picked = UnityEngine.Random.Range(0, actorSetupPool.Count);
            actorsPicked.Add(actorSetupPool[picked]);
            actorSetupPool.RemoveAt(picked);
        }
        return actorsPicked;
    }

    #region Roles

    public bool AreRolesPreloaded()
    {
        return _rolesGenerated != null;
    }

    public IEnumerator PreLoadRoles(List<Actor> actorList)
    {
        int noOfRoles = actorList.Count;
        List<ROLETYPETHEATRE> rolesForRound = new List<ROLETYPETHEATRE>();

        // With noOfRoundBeforePerformance at 3, the deck is built on the first call and the
        // counter goes 3, 2, 1, 0, so the fourth call builds a fresh deck.
        if (_rolesDeckNoOfDrawns <= 0)
        {
            GenerateRolesDeck();
            _rolesDeckNoOfDrawns = _theatreGameManager.noOfRoundBeforePerformance;
        }

        // figurant is always the first role
        rolesForRound.Add(ROLETYPETHEATRE.Figurant);

        // Cards are dealt from the front of the deck and removed, so one deck serves several
        // rounds. With 4 actors, a round gets Figurant plus 3 cards.
        for (int i = 0, no = noOfRoles - 1; i < no; i++)
        {
            rolesForRound.Add(_rolesDeck[0]);
            _rolesDeck.RemoveAt(0);
        }

        _rolesGenerated = rolesForRound;
        _rolesDeckNoOfDrawns--;
        yield return null;
    }

    public List<ROLETYPETHEATRE> GetGeneratedRoles()
    {
        // Clears the stored roles, so AreRolesPreloaded is false until the next preload.
        List<ROLETYPETHEATRE> temp = _rolesGenerated;
        _rolesGenerated = null;
        return temp;
    }

    // Generate a shuffled deck of roles
    void GenerateRolesDeck()
    {
        List<ROLETYPETHEATRE> deck = new List<ROLETYPETHEATRE>()
        {
            ROLETYPETHEATRE.Hero, ROLETYPETHEATRE.Hero, ROLETYPETHEATRE.Hero,
            ROLETYPETHEATRE.Victim, ROLETYPETHEATRE.Victim, ROLETYPETHEATRE.Victim,
            ROLETYPETHEATRE.Villain, ROLETYPETHEATRE.Villain, ROLETYPETHEATRE.Villain,
        };

        // shuffle first
        _rolesDeck = new List<ROLETYPETHEATRE>();
        // max is fixed at the starting count of 9, so the loop runs nine times even though deck
        // shrinks. Each step moves a random remaining card to the end of the new deck.
        for (int i = 0, max = deck.Count; i < max; i++)
        {
            int index = UnityEngine.Random.Range(0, deck.Count);
            _rolesDeck.Add(deck[index]);
            deck.RemoveAt(index);
        }
    }
    #endregion

    #region External Events

    public bool IsExternalEventPreloaded()
    {
        return _externalEventGenerated != null;
    }

    public IEnumerator PreLoadExternalEvent(List<Actor> actorList, int minAffectActors, int maxAffectedActors)
    {
        // Randomize event
        int randomEvt = _unusedExternalEventsFromPool[UnityEngine.Random.Range(0, _unusedExternalEventsFromPool.Count)];
        _unusedExternalEventsFromPool.Remove(randomEvt);

        // Generate actors for event
        List<Actor> affectedActors = new List<Actor>();
        for (int i = 0, max = _externalEventsPool[randomEvt].affectedActors.Count; i < max; i++)
        {
            // Matches actors by the positions that the event setup lists; a position with no
            // matching actor adds null.
            Actor actor = actorList.Find(obj => obj.Position == _externalEventsPool[randomEvt].affectedActors[i]);
            affectedActors.Add(actor);
        }

        _externalEventGenerated = new ExternalEvent(affectedActors, _externalEventsPool[randomEvt].storyId);
        yield return null;
    }

    public ExternalEvent GetExternalEvent()
    {
        ExternalEvent temp = _externalEventGenerated;
        _externalEventGenerated = null;
        return temp;
    }

    #endregion
}
