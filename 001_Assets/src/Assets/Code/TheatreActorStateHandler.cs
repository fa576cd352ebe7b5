using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Class that determine Actor behaviours in a high level, ie. flip out, conflict resolution, favourite the actor
 */
[RequireComponent(typeof(TheatreConflictSpreadingHandler))]
public class TheatreActorStateHandler : MonoBehaviour
{
    private List<Actor> flippedOutActors { get; set; } //Actor that were removed from the scene
    public GAMELOOPTYPE gameLoopType { get; set; } //current game loop
    private TheatreConflictSpreadingHandler conflictSpreadIndication; // Visual indication of conflict spreading
    private TheatreGameManager tgm;
    private TheatreTutorialHandler theatreTutorialHandler;
    /**
     * Initialize components
     */
    void Start()
    {
        // The list only exists once Start has run. GetComponent returns null for a missing
        // component, and only TheatreConflictSpreadingHandler is guaranteed by RequireComponent.
        flippedOutActors = new List<Actor>();
        tgm = GetComponent<TheatreGameManager>();
        theatreTutorialHandler = GetComponent<TheatreTutorialHandler>();
        conflictSpreadIndication = GetComponent<TheatreConflictSpreadingHandler>();
    }

    /**
     * An ExternalEvent is applied to specific actors on the game, the actors that received the external event walk
     * to the foreground. After all are on the foreground they are feedback about the effect of the external event in
     * their conflict, if the {@see Actor} flipped out after the external event, the actor is no longer available on the game-
     * the actor flips out, the others walk back to the crowd.
     */
    public IEnumerator ExecuteExternalEvent(Dictionary<Actor,int> affectedActors)
    {
        // An empty dictionary skips everything, including the guide prompt, and the coroutine ends
        // after one frame.
        if (affectedActors.Count > 0)
        {
            List<Actor> affectedActorsList = new List<Actor>();
            foreach (KeyValuePair<Actor, int> pair in affectedActors)
            {
                // Actors that have already flipped out are dropped. If all of them have, nothing
                // is shown.
                if (!pair.Key.FlippedOut)
                {
                    affectedActorsList.Add(pair.Key);
                }
            }
            if (affectedActorsList.Count > 0)
            {
                affectedActorsList.Sort(Actor.CompareActorsByPosition);

                if (theatreTutorialHandler.IsTutorial)
                {
                    yield return StartCoroutine(theatreTutorialHandler.StartTutorialPreExternalEvent());
                }
                yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.externalEventGuide]));
                if (theatreTutorialHandler.IsTutorial)
                {
                    yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
                    yield return StartCoroutine(theatreTutorialHandler.StartTutorialExternalEvent(affectedActorsList));
                }
                
                // All walks start at once and are then awaited in turn. The group moves together,
                // and the wait lasts as long as the slowest actor.
                foreach (Actor actor in affectedActorsList)
                {
                    StartCoroutine(actor.WalkForward());
                }
                foreach (Actor actor in affectedActorsList)
                {
                    yield return StartCoroutine(actor.WaitUntilForward());
                }

                tgm.ChangeSpotLightLookAt(affectedActorsList);
                foreach (Actor actor in affectedActorsList)
                {
                    tgm.Watcher.ExternalEventTo(actor);
                    // The lookup cannot miss, because the list was built from this dictionary's
                    // own keys.
                    actor.ExternalEvent(affectedActors[actor]);
                }

                // The flip-out check runs only after every external event has been applied. The
                // flip-out prompt and curtains appear only if at least one actor will flip out.
                if (GetActorsThatWillFlipOut(affectedActorsList).Count > 0)
                {
                    yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.flipOutGuide]));
                    tgm.TurnSpotLightOff();
                    yield return StartCoroutine(ExecuteCheckActorsFlipOut(affectedActorsList));
                }

                yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.roleGuide]));
                if (theatreTutorialHandler.IsTutorial)
                {
                    yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
                }
                tgm.TurnSpotLightOff();
                // Actors that flipped out are not walked back. ExecuteCheckActorsFlipOut has
                // already sent them out of the theatre.
                foreach (Actor actor in affectedActorsList)
                {
                    if (!actor.FlippedOut)
                    {
                        StartCoroutine(actor.WalkBack());
                    }
                }
                foreach (Actor actor in affectedActorsList)
                {
                    if (!actor.FlippedOut)
                    {
                        yield return StartCoroutine(actor.WaitUntilBack());
                    }
                }
            }
        }

        yield return null;
    }

    /**
     * {@see Actor} that can perform conflict resolution walk to the foreground, resolve their own conflicts
     * and the result of the conflict resolution is shown to the player
     */
    public IEnumerator ExecuteActorsConflictResolution(List<Actor> actors)
    {
        List<Actor> resolutionActors = new List<Actor>();
        foreach (Actor actor in actors)
        {
            if (!actor.FlippedOut)
            {
                if (actor.CheckActorConflictResolution())
                {
                    resolutionActors.Add(actor);
                }
            }
        }

        if (resolutionActors.Count > 0)
        {
            Dictionary<Actor, int> conflictResolved = new Dictionary<Actor, int>();

            resolutionActors.Sort(Actor.CompareActorsByPosition);
            resolutionActors.Sort(Actor.CompareActorsByPosition);

            foreach (Actor actor in resolutionActors)
            {
                StartCoroutine(actor.WalkForward());
            }

            foreach (Actor actor in resolutionActors)
            {
                yield return StartCoroutine(actor.WaitUntilForward());
            }
            tgm.ChangeSpotLightLookAt(resolutionActors);
            foreach (Actor actor in resolutionActors)
            {
                int resolved = actor.ConflictSelfResolution();
                // Dictionary.Add throws ArgumentException on a repeated key, so each actor may
                // appear in the input only once.
                conflictResolved.Add(actor, resolved);
            }
            tgm.Watcher.ActorsConflictResolution(conflictResolved);

            if (theatreTutorialHandler.IsTutorial)
            {
                yield return StartCoroutine(theatreTutorialHandler.StartTutorialPlayerActionReaction());
            }
        }

        yield return null;
    }

    /**
     * In the role assignment game loop actors express their desires to do a TheatreRole, one at a time all the desires 
     * are assigned in this state, step by step the actors that are about to assign a role walk to the foreground, when they all 
     * finish assigning its custom conflict spreading is executed visualized to the player, on this state the {@see Actor} that receives
     * the role where they desire they have their desire filled and therefore conflict appeased.
     */
    public IEnumerator ExecuteRoleAssignment(List<RoleContainer> rcList)
    {
        List<Actor> allAssignmentActors = new List<Actor>();
        List<Actor> happyActors = new List<Actor>();
        List<Actor> unhappyActors = new List<Actor>();
        foreach (RoleContainer rc in rcList)
        {
            // Only containers that have been assigned count. FinalizeAssignRole runs before the
            // desire check, for happy and unhappy actors alike.
            if (rc.hasBeenAssigned)
            {
                allAssignmentActors.Add(rc.selectedActor);

                rc.selectedActor.FinalizeAssignRole();

                if (rc.selectedActor.CheckActorDesireRole(rc))
                {
                    happyActors.Add(rc.selectedActor);
                }
                else
                {
                    unhappyActors.Add(rc.selectedActor);
                }
            }
        }
        
        if (happyActors.Count > 0)
        {
            foreach (Actor actor in happyActors)
            {
                StartCoroutine(actor.WalkForward());
            }
            foreach (Actor actor in happyActors)
            {
                yield return StartCoroutine(actor.WaitUntilForward());
            }

            tgm.ChangeSpotLightLookAt(happyActors);
            foreach (Actor actor in happyActors)
            {
                tgm.Watcher.GrantRoleTo(actor.AssignedRole);
                // The spreading result is ignored for actors who got the role they desired.
                actor.PerformAssignment(rcList);
            }
            
        }

        if (unhappyActors.Count > 0)
        {
            bool actorsWillFlipOut = false;

            unhappyActors.Sort(Actor.CompareActorsByPosition);

            int max = unhappyActors.Count;
            // Unhappy actors come forward one at a time. A prompt precedes each one, except the
            // first when there are no happy actors on stage to dismiss.
            for (int i = 0; i < max; i++)
            {
                if (i > 0 || happyActors.Count > 0)
                {
                    yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.roleAssignmentNotHappyGuide]));
                    // Happy actors leave the foreground only after the first prompt, once the
                    // first unhappy actor is about to step up.
                    if (happyActors.Count > 0 && i == 0)
                    {
                        tgm.TurnSpotLightOff();
                        foreach (Actor actor in happyActors)
                        {
                            StartCoroutine(actor.WalkBack());
                        }
                    }
                }
                // Before the next actor comes forward, the previous unhappy actor walks back and
                // its spreading lines are cleared. The last one stays forward after the loop.
                if (i > 0)
                {
                    tgm.TurnSpotLightOff();
                    conflictSpreadIndication.ClearSpreading();
                    StartCoroutine(unhappyActors[i - 1].WalkBack());
                }
                yield return StartCoroutine(unhappyActors[i].WalkForward());

                if (theatreTutorialHandler.IsTutorial)
                {
                    yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
                }
                
                tgm.ChangeSpotLightLookAt(unhappyActors[i]);
                Dictionary<Actor, int> conflictSpreading = unhappyActors[i].PerformAssignment(rcList);
                // A null or empty result means this actor spreads no conflict.
                if (conflictSpreading != null && conflictSpreading.Count > 0)
                {
                    yield return StartCoroutine(ExecuteConflictSpreading(unhappyActors[i], conflictSpreading));
                }

                if (theatreTutorialHandler.IsTutorial)
                {
                    yield return StartCoroutine(theatreTutorialHandler.StartTutorialAssignmentReaction(unhappyActors[i]));
                }
            }

            // The flip-out check covers every assigned actor, happy ones included, not only the
            // unhappy ones.
            actorsWillFlipOut = GetActorsThatWillFlipOut(allAssignmentActors).Count > 0;
            if (actorsWillFlipOut)
            {
                yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.flipOutGuide]));
                tgm.TurnSpotLightOff();
                conflictSpreadIndication.ClearSpreading();
                // The last unhappy actor is still in the foreground. It walks back before the
                // curtains rise.
                StartCoroutine(unhappyActors[unhappyActors.Count - 1].WalkBack());
                if (theatreTutorialHandler.IsTutorial)
                {
                    // Not awaited, so the tutorial message runs alongside the flip-out sequence.
                    StartCoroutine(theatreTutorialHandler.StartTutorialFlipOut());
                }
                yield return StartCoroutine(ExecuteCheckActorsFlipOut(allAssignmentActors));
            }
            
            yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.playerActionGuide]));
            if (theatreTutorialHandler.IsTutorial)
            {
                yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
            }

            //if the last Actor does not flip out, set them back normally
            if (!actorsWillFlipOut)
            {
                conflictSpreadIndication.ClearSpreading();
                StartCoroutine(unhappyActors[unhappyActors.Count - 1].WalkBack());
            }
        }
        else
        {
            yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.playerActionGuide]));
            foreach (Actor actor in happyActors)
            {
                StartCoroutine(actor.WalkBack());
            }
        }

        tgm.TurnSpotLightOff();

        //Wait for all the Actor that didn't flip out to go back to the crowd
        foreach (Actor actor in allAssignmentActors)
        {
            if (!actor.FlippedOut)
            {
                yield return StartCoroutine(actor.WaitUntilBack());
            }
        }

        yield return null;
    }

    /**
     * Conflict spreading visually follows the {@see Actor} that is spreading conflict to the target.
     */
    public IEnumerator ExecuteConflictSpreading(Actor subject, Dictionary<Actor, int> targets)
    {
        foreach (KeyValuePair<Actor,int> targetPair in targets)
        {
            Actor target = targetPair.Key;
            int conflict = targetPair.Value;
            // Each target gets its own spreading line from the subject. The watcher then receives
            // the whole dictionary in one call.
            conflictSpreadIndication.AddSpreading(subject.gameObject, target.gameObject);
            target.ReceiveConflictSpread(target, conflict);
        }
        tgm.Watcher.SpreadConflict(subject, targets);
        yield return null;
    }

    /**
     * During the game, the {@see Player} can perform {@see PlayerAction} that alter the conflict of the targeted {@see Actor},
     * afterwards the targets gain shield points.
     */
    public IEnumerator ExecutePlayerAction(PlayerAction action)
    {
        if (action != null)
        {
            Dictionary<Actor, int> conflictResolvedDict = new Dictionary<Actor, int>();


            // This only waits. No walk forward is started here.
            foreach (Actor target in action.Targets)
            {
                yield return StartCoroutine(target.WaitUntilForward());
            }

            tgm.ChangeSpotLightLookAt(action.Targets);
            foreach (Actor target in action.Targets)
            {
                int actorResolved = target.ApplyPlayerAction(action);
                // Add throws if Targets holds the same actor twice.
                conflictResolvedDict.Add(target, actorResolved);
            }

            tgm.Watcher.PlayerActionConflictResolved(action, conflictResolvedDict);

            yield return StartCoroutine(ExecuteShieldAssignment(action.Targets));

            if (theatreTutorialHandler.IsTutorial)
            {
                yield return StartCoroutine(theatreTutorialHandler.StartTutorialPlayerActionReaction());
            }
        }
        
        yield return null;
    }
    /**
     * The given actors gain shield points
     */
    public IEnumerator ExecuteShieldAssignment(List<Actor> actors)
    {
        Dictionary<Actor, int> shieldsGained = new Dictionary<Actor, int>();
        foreach (Actor actor in actors)
        {
            int shieldGain = actor.GainShieldPoints();
            shieldsGained.Add(actor, shieldGain);
            // One frame passes per actor. The watcher is told only once all gains are known.
            yield return null;
        }
        tgm.Watcher.ShieldGain(shieldsGained);
    }
    private List<Actor> GetActorsThatWillFlipOut(List<Actor> actors)
    {
        List<Actor> willFlipOut = new List<Actor>();
        foreach (Actor actor in actors)
        {
            if (!actor.FlippedOut)
            {
                if (actor.CheckWillFlipOut())
                {
                    willFlipOut.Add(actor);
                }
            }
        }

        return willFlipOut;
    }
    /**
     * Queries which flipped out {@see Actor} will not return back to the game
     */
    public List<Actor> GetActorsSkipFromFlipOut()
    {
        List<Actor> notReturning = new List<Actor>();
        foreach(Actor flippedOut in flippedOutActors)
        {
            // This is the complement of GetActorsReturnFromFlipOut over the same list.
            if (!flippedOut.CheckReturnFromFlipOut())
            {
                notReturning.Add(flippedOut);
            }
        }

        return notReturning;
    }
    /**
     * If a flip out occurs, the curtains move up, the actors that flipped out are removed
     * and leave the theatre after the curtains move down again
     */
    public IEnumerator ExecuteCheckActorsFlipOut(List<Actor> actors)
    {
        // The order is curtains up, flip out, wait until all are behind the curtains, then
        // curtains down. Leaving the theatre is started last and not awaited.
        List<Actor> actorsThatWillFlipOut = GetActorsThatWillFlipOut(actors);
        if (actorsThatWillFlipOut.Count > 0)
        {
            actorsThatWillFlipOut.Sort(Actor.CompareActorsByPosition);

            yield return StartCoroutine(tgm.StartMovingCurtainsUp());

            foreach (Actor actor in actorsThatWillFlipOut)
            {
                // Recording the actor here lets the return checks and
                // ExecuteReturnFlippedOutActors find it later.
                flippedOutActors.Add(actor);
                actor.FlipOut();
                tgm.Watcher.FlipOut(actor);
            }

            foreach (Actor actor in actorsThatWillFlipOut)
            {    
                yield return StartCoroutine(actor.WaitUntilBehindCurtains());
            }

            yield return StartCoroutine(tgm.StartMovingCurtainsDown());

            foreach (Actor actor in actorsThatWillFlipOut)
            {
                StartCoroutine(actor.LeaveTheatre());
            }
        }
        yield return null;
    }

    /**
     * Queries which actors should return back to the game
     */
    public List<Actor> GetActorsReturnFromFlipOut()
    {
        List<Actor> returningActors = new List<Actor>();
        foreach (Actor flippedOut in flippedOutActors)
        {
            if (flippedOut.CheckReturnFromFlipOut())
            {
                returningActors.Add(flippedOut);
            }
        }
        return returningActors;
    }
    /**
     * If experience was gained and actor flipped out it may return back later in the game, this state handles back the actor to the game
     */
    public IEnumerator ExecuteReturnFlippedOutActors()
    {
        if (flippedOutActors.Count > 0)
        {
            List<Actor> returningActors = new List<Actor>();
            foreach (Actor flippedOut in flippedOutActors)
            {
                // Every flipped-out actor gets a chance to return. Those still flipped out stay in
                // the list.
                flippedOut.ReturnFromFlipOut();
                if (!flippedOut.FlippedOut)
                {
                    returningActors.Add(flippedOut);
                    tgm.Watcher.ReturnFromFlipOut(flippedOut);
                }
            }

            if (returningActors.Count > 0)
            {
                returningActors.Sort(Actor.CompareActorsByPosition);
                // Removal happens after the loop because removing from a List during its foreach
                // throws InvalidOperationException.
                foreach (Actor actor in returningActors)
                {
                    flippedOutActors.Remove(actor);
                }
            }
        }
        yield return null;
    }

    private List<Actor> GetActorThatWillGainXP(List<Actor> actors)
    {
        List<Actor> willGain = new List<Actor>();
        foreach (Actor actor in actors)
        {
            if (!actor.FlippedOut)
            {
                if (actor.CheckActorGainExperience())
                {
                    willGain.Add(actor);
                }
            }
        }

        return willGain;
    }
    /**
     * After a round the actors that performed acts of conflict resolution receive experience an may be closer to the next play, or
     * a level up
     */
    public IEnumerator ExecuteCheckActorsXPGain(List<Actor> actors)
    {
        List<Actor> xpGainActors = GetActorThatWillGainXP(actors);

        if (xpGainActors.Count > 0)
        {
            yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.gainExperienceGuide]));
            tgm.TurnSpotLightOff();

            if (theatreTutorialHandler.IsTutorial)
            {
                yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
            }

            // When someone gains experience, everyone not flipped out walks back before the gain
            // is shown. Otherwise they walk back after the rehearsal-end prompt.
            foreach (Actor actor in actors)
            {
                if (!actor.FlippedOut)
                {
                    StartCoroutine(actor.WalkBack());
                }
            }

            foreach (Actor actor in actors)
            {
                if (!actor.FlippedOut)
                {
                    yield return StartCoroutine(actor.WaitUntilBack());
                }
            }
            tgm.ChangeSpotLightLookAt(xpGainActors);
            foreach (Actor actor in xpGainActors)
            {
                actor.CalculateActorExpGain();
                tgm.Watcher.ActorGainActing(actor);
            }

            if (theatreTutorialHandler.IsTutorial)
            {
                yield return StartCoroutine(theatreTutorialHandler.StartTutorialExperience());
                yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.continueGuide]));
                yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
            }
        }

        // The rehearsal-end prompt appears whether or not anyone gained experience.
        if (theatreTutorialHandler.IsTutorial)
        {
            yield return StartCoroutine(theatreTutorialHandler.StartTutorialRehearsalEnd());
        }
        yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.rehearsalEndGuide]));
        if (theatreTutorialHandler.IsTutorial)
        {
            yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
        }
        tgm.TurnSpotLightOff();

        if (xpGainActors.Count <= 0)
        {
            foreach (Actor actor in actors)
            {
                if (!actor.FlippedOut)
                {
                    StartCoroutine(actor.WalkBack());
                }
            }

            foreach (Actor actor in actors)
            {
                if (!actor.FlippedOut)
                {
                    yield return StartCoroutine(actor.WaitUntilBack());
                }
            }
        }
        
        yield return null;
    }

    /**
     * The player has the option to favourite a specific {@see Actor}, when this happens
     * the desire of the actor may be reopened allowing them to be assigned again, as preference.
     */
    public IEnumerator ExecuteFavouriteActor(Actor actor)
    {
        // The actor chooses the new desired role, and the watcher is told that choice.
        ROLETYPETHEATRE newDesiredRole = actor.ReceiveFavouriteActor();
        tgm.Watcher.FavouriteActor(actor, newDesiredRole);
        yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.favouriteSelectedGuide]));
        tgm.TurnSpotLightOff();
        yield return null;
    }

    ///<summary>This function receives a specific role</summary>
    public IEnumerator ExecuteFavouriteActor(Actor actor, ROLETYPETHEATRE newDesiredRole)
    {
        // Unlike the overload above, the desired role is imposed by the caller.
        actor.ReceiveFavouriteActor(newDesiredRole);
        tgm.Watcher.FavouriteActor(actor, newDesiredRole);        
        yield return StartCoroutine(tgm.WaitForNextPressed(Local.STR[TheatreStrings.favouriteSelectedGuide]));
        tgm.TurnSpotLightOff();
        yield return null;
    }
}
