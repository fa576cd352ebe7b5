/*
 * Runs a player action between exactly two actors, whose personality types decide how much
 * conflict each of them loses. Selection stops at MinTargets, and the first ApplyActionOnActor
 * call computes both removals. Later calls reuse that result until ResetActorSelection clears it.
 */
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class TalkToTwoActors : PlayerAction {

    public TalkToTwoActors(TheatreGameManager manager, int conflictInt) :
        base(manager, ACTIONTYPEENUM.TalkTwo, 2, 2) {
        conflictValueOneChange = conflictInt;
        personalityTypeOne = PERSONALITYTYPE.Assertive;
        personalityTypeTwo = PERSONALITYTYPE.Cooperative;
    }

    public override PERSONALITYTYPE[] getRoleType() {
        PERSONALITYTYPE[] rolesData = new PERSONALITYTYPE[2];
        rolesData[0] = personalityTypeOne;
        rolesData[1] = personalityTypeTwo;
        return rolesData;
    }

    public override void ResetActorSelection(bool moveBackActors) {
        if (moveBackActors) {
            foreach (Actor tar in Targets) {
                TGM.ResetActorAsActionTarget(tar);
            }
        }

        ResetTargets();
        _conflictRemoval = null;
        showAccept = false;
    }

    public override bool IsTargetHoverEnabled(Actor actor) {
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

    /// <summary>
    /// Adding stops at MinTargets, so the selection is capped there, and any deselect hides accept.
    /// </summary>
    public override void SelectTargets(Actor actor) {
        if (actor.FlippedOut) {
            return;
        }
        if (Targets.Count > 0 && Targets.Find(obj => {
            return obj.ActorName == actor.ActorName;
        }) != null) {
            TGM.ResetActorAsActionTarget(actor);
            Targets.Remove(actor);
            showAccept = false;
        }
        else if (Targets.Count < MinTargets) {
            Targets.Add(actor);
            TGM.SetActorAsActionTarget(actor);
            if (Targets.Count == MinTargets) {
                showAccept = true;
            }
        }
    }

    /// <summary>
    /// Requires two targets. Each actor's personalityTypeOne entries add conflictValueOneChange to
    /// its own removal, and its personalityTypeTwo entries add it to the partner's removal. Example
    /// with the constructor's types and a value of 1: act1 Assertive and act2 Cooperative gives
    /// act1 2 and act2 0, while two Cooperative actors get 1 each. The rule is symmetric, so target
    /// order does not matter.
    /// </summary>
    private void CalculateRemoval() {
        Actor act1 = Targets[0];
        Actor act2 = Targets[1];
        int act1ConflictRemoval = 0, act2ConflictRemoval = 0;

        foreach (PERSONALITYTYPE p in act1.ActorsPersonality.thisPersonalityType) {
            if (p == personalityTypeOne) {
                act1ConflictRemoval += conflictValueOneChange;
            }
            else if (p == personalityTypeTwo) {
                act2ConflictRemoval += conflictValueOneChange;
            }
        }


        foreach (PERSONALITYTYPE p in act2.ActorsPersonality.thisPersonalityType) {
            if (p == personalityTypeOne) {
                act2ConflictRemoval += conflictValueOneChange;
            }
            else if (p == personalityTypeTwo) {
                act1ConflictRemoval += conflictValueOneChange;
            }
        }

        _conflictRemoval = new Dictionary<Actor, int>();
        _conflictRemoval.Add(act1, act1ConflictRemoval);
        _conflictRemoval.Add(act2, act2ConflictRemoval);
    }

    /// <summary>
    /// Removal is computed once, on the first call, and is shared by both targets until
    /// ResetActorSelection sets it back to null.
    /// </summary>
    public override void ApplyActionOnActor(Actor actor) {
        if (_conflictRemoval == null) {
            CalculateRemoval();
        }

        if (actor != null && _conflictRemoval.ContainsKey(actor)) {
            actor.UpdateConflictLevel(-_conflictRemoval[actor]);
        }
    }

    /// <summary>
    /// The second role type, set to Cooperative by the constructor, is reported together with the
    /// first by getRoleType.
    /// </summary>
    public PERSONALITYTYPE personalityTypeTwo {
        get { return _personalityTypeTwo; }
        set { _personalityTypeTwo = value; }
    }

    protected PERSONALITYTYPE _personalityTypeTwo;
    protected Dictionary<Actor, int> _conflictRemoval;
}
