/// <summary>
/// Single-target talk action: the player picks one actor, who is marked through the manager and
/// turns on the accept flag. Applying the action lowers an actor's conflict level, by more when the
/// chosen target has the assertive personality. Selection and hover both check only the first entry
/// of the shared target list, so at most one target is held. ResetActorSelection clears that target
/// and can also return the actor through the manager.
/// </summary>
public class TalkToAnActor : PlayerAction {

    /// <summary>
    /// Minimum and maximum targets are both 1, and the two personality slots are fixed to assertive
    /// and non-assertive.
    /// </summary>
    public TalkToAnActor(TheatreGameManager manager, int conflictInt) :
        base(manager, ACTIONTYPEENUM.TalkOne, 1, 1) {
        conflictValueOneChange = conflictInt;
        personalityTypeOne = PERSONALITYTYPE.Assertive;
        personalityTypeTwo = PERSONALITYTYPE.NonAssertive;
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
        showAccept = false;
    }

    public override bool IsTargetHoverEnabled(Actor actor) {
        if (Targets.Count <= 0) {
            return true;
        }
        if (Targets[0].ActorName == actor.ActorName) {
            return true;
        }
        return false;
    }

    public override void SelectTargets(Actor actor) {
        if (actor.FlippedOut) {
            return;
        }

        if (Targets.Count <= 0) {
            Targets.Add(actor);
            TGM.SetActorAsActionTarget(Targets[0]);
            showAccept = true;
        }
        else if (Targets[0].ActorName == actor.ActorName) {
            TGM.ResetActorAsActionTarget(Targets[0]);
            Targets.Clear();
            showAccept = false;
        }
    }

    public override void ApplyActionOnActor(Actor actor) {
        Actor target = Targets[0];
        if (target != null) {
            // The reduction is the base value plus half of it (integer division) for each
            // assertive entry: conflictInt 10 with one assertive entry gives 10 + 5 = 15, and 5
            // would give 5 + 2 = 7.
            _targetConflictRemoval = conflictValueOneChange;
            foreach (PERSONALITYTYPE p in target.ActorsPersonality.thisPersonalityType) {
                if (p == personalityTypeOne) {
                    _targetConflictRemoval += conflictValueOneChange / 2;
                }
            }
        }
        if (actor != null) {
            actor.UpdateConflictLevel(-_targetConflictRemoval);
        }
    }

    public PERSONALITYTYPE personalityTypeTwo {
        get { return _personalityTypeTwo; }
        set { _personalityTypeTwo = value; }
    }

    protected PERSONALITYTYPE _personalityTypeTwo;
    protected int _targetConflictRemoval;
}
