/*
 * Runs a player action that talks to a whole group of actors. SelectTargets and
 * IsTargetHoverEnabled keep the chosen actors and the accept state in step. The first
 * ApplyActionOnActor call draws a random spread of conflict reduction, and later calls for the
 * other targets reuse it. The spread is cached in _conflictRemoval, which ResetActorSelection
 * clears so that a new selection gets a fresh draw.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class TalkToAGroup : PlayerAction {

    protected RoleContainer _groupCommonRole;
    protected bool _groupSelected;
    protected Dictionary<Actor, int> _conflictRemoval;

    protected string _guiCommonRoleName = "none";
    protected string _guiGroupActorsNames = "none";
    protected string _guiConflictRemoved = "none";
    protected List<RoleContainer> _roleContainers = new List<RoleContainer>();


    public TalkToAGroup(TheatreGameManager manager, int conflictInt) :
        base(manager, ACTIONTYPEENUM.TalkGroup, 3, 3) {
        conflictValueOneChange = conflictInt;
        personalityTypeOne = PERSONALITYTYPE.Cooperative;
    }


    /// <summary>
    /// Optionally undoes the manager's target marking on each chosen actor, then clears the
    /// targets, the cached spread and the display state.
    /// </summary>
    public override void ResetActorSelection(bool moveBackActors) {
        if (moveBackActors) {
            foreach (Actor tar in Targets) {
                TGM.ResetActorAsActionTarget(tar);
            }
        }

        ResetTargets();
        _conflictRemoval = null;
        _groupSelected = false;
        _groupCommonRole = null;
        _guiCommonRoleName = "none";
        _guiGroupActorsNames = "none";
        _guiConflictRemoved = "none";
        showAccept = false;
    }

    private void SetupGUI() {
    }


    public override bool IsTargetHoverEnabled(Actor actor) {
        // Hover stays on while there is room for more targets, and also for an actor already
        // chosen, so that it can be clicked again to deselect it.
        if (Targets.Count < MaxTargets) {
            return true;
        }
        if (Targets.Find(obj => {
            return obj.ActorName == actor.ActorName;
        }) != null) {
            return true;
        }
        return false;
    }

    public override void SelectTargets(Actor actor) {
        if (actor.FlippedOut) {
            return;
        }
        // Chosen actors are matched by ActorName, so clicking one again toggles it off; accept is
        // hidden once the count drops below MinTargets.
        if (Targets.Count > 0 && Targets.Find(obj => {
            return obj.ActorName == actor.ActorName;
        }) != null) {
            TGM.ResetActorAsActionTarget(actor);
            Targets.Remove(actor);
            if (Targets.Count < MinTargets) {
                showAccept = false;
            }
        }
        else if (Targets.Count < MaxTargets) {
            Targets.Add(actor);
            TGM.SetActorAsActionTarget(actor);
            if (Targets.Count >= MinTargets && Targets.Count <= MaxTargets) {
                showAccept = true;
            }
        }
    }

    public override PERSONALITYTYPE[] getRoleType() {
        PERSONALITYTYPE[] personData = new PERSONALITYTYPE[1];
        personData[0] = personalityTypeOne;
        return personData;
    }

    /// <summary>
    /// Builds a pool n of 1, plus conflictValueOneChange for every personalityTypeOne entry among
    /// the targets. It then spends the pool one point at a time on random actors whose conflict is
    /// above zero, each actor at most once. Example: three targets all in conflict, one matching
    /// entry and a value of 1 give n = 2, so two random actors lose 1 and the third loses 0. A pool
    /// of zero or less removes nothing.
    /// </summary>
    public void CalculateConflictDistribution() {
        int n = 1;
        _conflictRemoval = new Dictionary<Actor, int>();
        List<Actor> actorsWithConflict = new List<Actor>();
        foreach (Actor tar in Targets) {
            foreach (PERSONALITYTYPE pT in tar.ActorsPersonality.thisPersonalityType) {
                if (pT == personalityTypeOne) {
                    n += conflictValueOneChange;
                }
            }
            _conflictRemoval.Add(tar, 0);
            if (tar.ConflictLevel > 0) {
                actorsWithConflict.Add(tar);
            }
        }
        while (actorsWithConflict.Count > 0 && n > 0) {
            int i = Random.Range(0, actorsWithConflict.Count);
            _conflictRemoval[actorsWithConflict[i]] += 1;
            actorsWithConflict.RemoveAt(i);
            n--;
        }
    }

    /// <summary>
    /// The spread is computed on the first call and reused for the other targets; actors not in the
    /// map are left unchanged.
    /// </summary>
    public override void ApplyActionOnActor(Actor actor) {
        if (_conflictRemoval == null) {
            CalculateConflictDistribution();
        }

        if (actor != null && _conflictRemoval.ContainsKey(actor)) {
            Debug.Log("TalkToGroup: " + actor.ActorName + "(" + actor.ConflictLevel + ") --> -" + _conflictRemoval[actor]);
            actor.UpdateConflictLevel(-_conflictRemoval[actor]);
        }
    }
}
