/*
 * Keeps the suggestion-system view of one player: one ActorFromMyModel per generated actor in
 * allActors, plus a log of mediation actions, role preferences, conflict levels and actors hit by
 * external events. Each update method looks up the model actor whose name equals the live Actor's
 * ActorName. So AddCharactersGenerated must run first, or the lookup finds nothing and the call
 * made on its result fails. PlayerActionOnActors both tags each model actor and appends a
 * MediationActionOnActors record, which turns the action's name into an E_MEDIATION_ACTIONS value.
 */
using System.Collections.Generic;
using UnityEngine;

public enum E_MEDIATION_ACTIONS
{
    DO_NOT_INTERVENE,
    GROUP_TALK,
    TALK_TO_THREE_ACTORS,
    TALK_TO_TWO_ACTORS,
    TALK_TO_ONE_ACTOR
}

public class MediationActionOnActors
{
    public E_MEDIATION_ACTIONS mediationAction;
    public List<ActorFromMyModel> actors;
    
    public MediationActionOnActors()
    {
        actors = new List<ActorFromMyModel>();
    }

    /// <summary>
    /// A null action means the player chose not to intervene. A name outside the four cases leaves
    /// mediationAction as it was, which on a new object is DO_NOT_INTERVENE, the enum's first
    /// value. Note that "GroupTalk" maps to GROUP_TALK, while "TalkGroup" maps to
    /// TALK_TO_THREE_ACTORS.
    /// </summary>
    public void AddMediationAction(PlayerAction action)
    {
        if (action == null)
        {
            mediationAction = E_MEDIATION_ACTIONS.DO_NOT_INTERVENE;
            return;
        }
        switch (action.nameOfAction)
        {
            case "GroupTalk":
                mediationAction = E_MEDIATION_ACTIONS.GROUP_TALK;
                break;
            case "TalkGroup":
                mediationAction = E_MEDIATION_ACTIONS.TALK_TO_THREE_ACTORS;
                break;
            case "TalkTwo":
                mediationAction = E_MEDIATION_ACTIONS.TALK_TO_TWO_ACTORS;
                break;
            case "TalkOne":
                mediationAction = E_MEDIATION_ACTIONS.TALK_TO_ONE_ACTOR;
                break;
        }
    }
}


public class SuggestionSystemPlayerModel {
    //contains all info relevant to Suggestion System associated to a given player

    public int numberOfSessions;
    public SuggestionSystemBadge[] badgesWon;
    public int flipOutCounter, shieldCounter, removedConflictCounter;

    public List<ActorFromMyModel> allActors;
    public List<ActorFromMyModel> flippedOutActors;
    public List<MediationActionOnActors> mediationActionActors;

    public List<string> actorsThatSufferedAnExternalEvent;
    public List<string> actorsThatFlippedOutFromExternalEvent;

    public int currentRound;

    public SuggestionSystemPlayerModel()
    {
        allActors = new List<ActorFromMyModel>();

        actorsThatSufferedAnExternalEvent = new List<string>();
        flippedOutActors = new List<ActorFromMyModel>();

        allActors = new List<ActorFromMyModel>();
        

        actorsThatFlippedOutFromExternalEvent = new List<string>();
        mediationActionActors = new List<MediationActionOnActors>();
    }

    /// <summary>
    /// Forwards the action to the matching model actor only; unlike PlayerActionOnActors, nothing
    /// is appended to mediationActionActors.
    /// </summary>
    public void PlayerActionOnActor(PlayerAction action, Actor affectedActor)
    {
        ActorFromMyModel affected = allActors.Find(delegate(ActorFromMyModel obj)
        {
            return obj.name.Equals(affectedActor.ActorName);
        });
        affected.AddMediationAction(action);
    }

    /// <summary>
    /// One record is appended per call even when affectedActors is null, so a skipped turn is still
    /// logged. For example, a null action with null actors adds a DO_NOT_INTERVENE entry with an
    /// empty actor list.
    /// </summary>
    public void PlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        MediationActionOnActors mActionOnActors = new MediationActionOnActors();
        if(affectedActors != null)
        {
            foreach(Actor affectedActor in affectedActors)
            {
                ActorFromMyModel affected = allActors.Find(delegate(ActorFromMyModel obj)
                {
                    return obj.name.Equals(affectedActor.ActorName);
                });
                affected.AddMediationAction(action);
                // The record gets a new ActorFromMyModel built from the live actor rather than the
                // allActors entry, so it keeps that actor's state as of this action.
                mActionOnActors.actors.Add(new ActorFromMyModel(affectedActor));
            }
        }
        mActionOnActors.AddMediationAction(action);
        mediationActionActors.Add(mActionOnActors);
    }

    public void GrantRoleToActor(RoleContainer roleContainer)
    {
        ActorFromMyModel affectedActor = allActors.Find(delegate(ActorFromMyModel obj)
        {
            return obj.name.Equals(roleContainer.selectedActor.ActorName);
        });
        affectedActor.UpdatePreferredRole(roleContainer);
    }

    /// <summary>
    /// Entries with no selectedActor are skipped, so roles left unassigned change nothing.
    /// </summary>
    public void UpdateRolesForActors(RoleContainer[] roleContainers)
    {
        foreach (RoleContainer role in roleContainers)
        {
            if (role.selectedActor != null)
            {
                Debug.Log("updating role for actor: " + role.selectedActor.ActorName);
                ActorFromMyModel affectedActor = allActors.Find(delegate(ActorFromMyModel obj)
                {
                    return obj.name.Equals(role.selectedActor.ActorName);
                });
                affectedActor.UpdatePreferredRole(role);
            }

        }
    }

    public void UpdateConflictLevelsForActor(Actor actor)
    {
        ActorFromMyModel affectedActor = allActors.Find(delegate(ActorFromMyModel obj)
        {
            return obj.name.Equals(actor.ActorName);
        });
        affectedActor.UpdateCurrentConflict(actor.ConflictLevel);
    }

    /// <summary>
    /// The dictionary value, not the actor's own ConflictLevel, becomes the new conflict for each
    /// key.
    /// </summary>
    public void UpdateConflictLevelsForActors(Dictionary<Actor, int> affectedActors)
    {
        foreach(Actor actor in affectedActors.Keys)
        {
            ActorFromMyModel affectedActor = allActors.Find(delegate (ActorFromMyModel obj)
            {
                return obj.name.Equals(actor.ActorName);
            });
            affectedActor.UpdateCurrentConflict(affectedActors[actor]);
        }
    }

    public void AddCharactersGenerated(List<Actor> actors)
    {
        foreach (Actor actor in actors)
        {
            Debug.Log("Adding actor to suggestion system player model: " + actor.name);
            allActors.Add(new ActorFromMyModel(actor));
        }
    }

    public void SetCurrentRound(int round)
    {
        currentRound = round;
    }

    /// <summary>
    /// Every actor is logged as affected. An actor is also listed as flipped out when
    /// _conflictLevel has reached MaxConflictLevel, e.g. 5 of a maximum of 5.
    /// </summary>
    public void ActorsSufferedAnExternalEvent(Actor[] actors)
    {
        foreach (Actor actor in actors)
            {
                ActorSufferedAnExternalEvent(actor);
                if (actor.MaxConflictLevel <= actor._conflictLevel )
                { actorsThatFlippedOutFromExternalEvent.Add(actor.name); }
            }
    }

    public void ActorSufferedAnExternalEvent(Actor actor)
    {
        actorsThatSufferedAnExternalEvent.Add(actor.ActorName);
    }

    /// <summary>
    /// Linear search by name that returns null when no actor matches, so callers must check the
    /// result.
    /// </summary>
    public ActorFromMyModel GetInteractedWithActor(string actorName)
    {
        foreach(ActorFromMyModel actor in allActors)
        {
            if (actor.name.Equals(actorName))
            {
                return actor;
            }
        }
        return null;
    }
}
