/*
 * Mirrors every game event from the sibling TheatreWatcher to the Unity console as a readable
 * sentence, using Debug.Log with a "[TLogger]" prefix. Awake registers the component as a watcher.
 * After that, each ITheatreWatcher callback formats its arguments and passes them to Log, which
 * drops everything when IsLogOn is false. No file is written, and IsLogOn is the only state kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TheatreWatcher))]
public class LoggerTheatreWatcher : MonoBehaviour, ITheatreWatcher {

    /// <summary>
    /// Checked on each call, so toggling it in the inspector takes effect immediately.
    /// </summary>
    public bool IsLogOn = true;

   
    /** In Awake, get the TheatreWatcher component from the
     * GameObject and register to it as a watcher. */
    protected void Awake() {
        // Registration happens in Awake, so events raised before this object awakens are not seen.
        GetComponent<TheatreWatcher>().AddWatcher(this);
    }

    protected void Log(String msg) {
        if (IsLogOn) {
            // The prefix is joined with no space, giving lines such as "[TLogger]Begin Round 3.".
            Debug.Log("[TLogger]" + msg);
        }
    }

    public void CharactersGenerated(List<Actor> actors)
    {
        this.Log("Characters Generated!");
    }

    public void GameLoaded() {
        this.Log("Game Loaded!");
    }

    public void BeginRound(int nRound) {
        this.Log("Begin Round " + nRound + ".");
    }

    public void ExternalEvent(Actor[] affectedActors) {
        string targets = string.Empty;
        // Actors are listed by GameObject name. The text always says 1 conflict point, whatever
        // the event carried.
        foreach (Actor t in affectedActors) {
            targets += t.name + " ";
        }
        this.Log("External event affected " + targets + "with 1 conflict point.");
    }

    public void ActorsConflictResolution(Dictionary<Actor, int> affectedActors) {
        string msg = "Actors resolved conflicts: ";
        if (affectedActors.Count > 0)
        {
            foreach (KeyValuePair<Actor, int> ap in affectedActors)
            {
                // Each entry reads "Name-->points; ", and an empty dictionary adds "None" instead.
                msg += ap.Key.ActorName + "-->" + ap.Value + "; ";
            }
        }
        else
        {
            msg += "None";
        }
        this.Log(msg);
    }

    public void BeginRehearsal() {
        this.Log("Rehearsal begins.");
    }

    public void BeginPerformance() {
        this.Log("Performance begins.");
    }

    public void RolesGenerated(ROLETYPETHEATRE[] rolesAvailable) {
        string roles = string.Empty;
        foreach (ROLETYPETHEATRE r in rolesAvailable) {
            roles += r.ToString() + " ";
        }
        this.Log("Roles generated " + roles + ".");
    }

    public void PlayerRolesAttribution(RoleContainer[] roleContainers) {
        string msg = string.Empty;
        // Assigned roles log "Name-->Role;" and empty ones log "NotAssigned-->Role;".
        foreach (RoleContainer rc in roleContainers) {
            if (rc.hasBeenAssigned)
            {
                msg += " " + rc.selectedActor.ActorName + "-->" + rc.roleType+";";
            }
            else
            {
                msg += "NotAssigned-->" + rc.roleType + ";";
            }
        }
        this.Log("Player assignments:" + msg);
    }

    public void PlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        // A null action means the player chose Don't Intervene, and affectedActors is then
        // ignored.
        if (action == null)
        {
            this.Log("Player applied Don't Intervene");
        }
        else
        {
            string actors = string.Empty;
            // A null or empty array is logged as " !Nobody!". Otherwise each GameObject name is
            // added with a leading space.
            if (affectedActors==null || affectedActors.Length == 0)
            {
                actors = " !Nobody!";
            }
            else
            {
                foreach (Actor a in affectedActors)
                {
                    actors += " " + a.name;
                }
            }

            this.Log("Player applied " + action.actionTypeEnum.ToString() + " action on" + actors + ".");
        }
    }

    public void SpreadConflict(Actor subject, Dictionary<Actor, int> targets) {
        // Produces one console line per target, e.g. "Ann spread 2 conflict to Ben".
        foreach (KeyValuePair<Actor, int> kv in targets) {
            this.Log(subject.ActorName + " spread " + kv.Value + " conflict to " + kv.Key.ActorName);
        }
    }

    public void FlipOut(Actor actor) {
        this.Log(actor.ActorName + " flip-out!");
    }

    public void ReturnFromFlipOut(Actor actor) {
        this.Log(actor.ActorName + " returned from flip-out.");
    }

    public void ActorGainActing(Actor actor) {
        this.Log(actor.ActorName + " gained Acting points.");
    }

    public void GameEnd()
    {
        this.Log("Game ends.");
    }

    public void ExternalEventTo(Actor actor)
    {
        this.Log("Actor " + actor.ActorName + " got in an external event.");
    }

    public void ActorConflictResolution(Actor actor)
    {
        this.Log("Actor " + actor.ActorName + " resolved conflict by him/herself.");
    }

    public void GrantRoleTo(RoleContainer roleContainer)
    {
        this.Log("Player granted " + roleContainer.selectedActor.ActorName +" with the " + roleContainer.roleType +" role.");
    }

    public void PlayerActionToActor(PlayerAction action, Actor actor)
    {
        this.Log("Player applied " + action.actionTypeEnum + " to " + actor.ActorName);
    }

    public void ShieldGain(Dictionary<Actor, int> shieldsAssigned)
    {
        string s = string.Empty;
        // Every entry is listed, including those with zero points. A null or empty dictionary
        // gives "no actors gained shield".
        if (shieldsAssigned != null && shieldsAssigned.Count>0)
        {
            foreach (KeyValuePair<Actor, int> kvp in shieldsAssigned)
            {
                s += string.Format("{0} got {1} shield points ", kvp.Key.ActorName, kvp.Value);
            }
        }
        else
        {
            s = "no actors gained shield";
        }
        this.Log(s);
    }

    public void FavouriteActor(Actor actor, ROLETYPETHEATRE role)
    {
        this.Log(string.Format("{0} was chosen, by the audience, as the favourite actor and wants to act as {1} also", actor.ActorName, role.ToString()));
    }

    public void PerformanceEnd(int score)
    {
        this.Log(string.Format("Performance ended with {0} score",score));
    }

    public void GameEnd(int finalScore)
    {
        // The final score is logged with the same "Performance ended" wording as PerformanceEnd.
        this.Log(string.Format("Performance ended with {0} score", finalScore));
    }

    public void PlayerActionConflictResolved(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        string msg = string.Empty;

        // Each entry reads "points conflict from Name ". A null or empty dictionary gives "no
        // conflict".
        if (conflictResolved != null && conflictResolved.Count>0) {
            foreach (KeyValuePair<Actor, int> kvp in conflictResolved) {
                msg += string.Format("{0} conflict from {1} ", kvp.Value, kvp.Key.ActorName);
            }
        }else
        {
            msg = "no conflict";
        }

        // action is dereferenced for its name, so a null action throws here.
        this.Log(string.Format("Player action {0} resolved {1}",action.nameOfAction, msg));
    }
    public void BadgeUnlocked(playerAchivement pa)
    {
        // The badge is logged through playerAchivement.ToString().
        Log(string.Format("Unlocked {0} badge.", pa.ToString()));
    }
    public void ObjectiveDone(MicroObjective objective)
    {
        Log(string.Format("Objective {0} done.", objective.objectiveName));
    }
}
