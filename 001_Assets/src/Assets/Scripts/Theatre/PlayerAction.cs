/*
 * Base for player actions: it holds the action type, the target count limits, the manager
 * reference, the accept flag and one target list that subclasses fill in SelectTargets and empty
 * through ResetTargets. The constructor starts with the accept flag off. Subclasses set the
 * personality slots and the conflict change, then implement selection, hover, reset and
 * application.
 */
using System.Collections.Generic;
using Random = UnityEngine.Random;

public abstract class PlayerAction {

    protected PERSONALITYTYPE _personalityTypeOne;
    protected int conflictValueOneChange;
    protected ACTIONTYPEENUM _actionTypeEnum;
    /// <summary>
    /// The list is created once and only ever cleared, so a Targets reference a caller holds stays
    /// the same list.
    /// </summary>
    private List<Actor> _targets = new List<Actor>();

    public PlayerAction(TheatreGameManager manager, ACTIONTYPEENUM type, int minTargets, int maxTargets) {
        showAccept = false;
        actionTypeEnum = type;
        TGM = manager;
        MaxTargets = maxTargets;
        MinTargets = minTargets;
    }

    public List<Actor> Targets {
        get { return _targets; }
    }

    public int MaxTargets { get; private set; }

    public int MinTargets { get; private set; }

    /// <summary>
    /// The display name is the enum member's name, such as TalkOne for the talk action.
    /// </summary>
    public string nameOfAction {
        get { return actionTypeEnum.ToString(); }
    }

    public PERSONALITYTYPE personalityTypeOne {
        get { return _personalityTypeOne; }
        protected set { _personalityTypeOne = value; }
    }

    public ACTIONTYPEENUM actionTypeEnum {
        get { return _actionTypeEnum; }
        private set { _actionTypeEnum = value; }
    }

    public bool showAccept { get; protected set; }

    protected TheatreGameManager TGM { get; private set; }

    protected void ResetTargets() {
        Targets.Clear();
    }

    public abstract PERSONALITYTYPE[] getRoleType();
    public abstract void ApplyActionOnActor(Actor actor);
    public abstract void ResetActorSelection(bool moveBackActors);
    public abstract bool IsTargetHoverEnabled(Actor actor);
    public abstract void SelectTargets(Actor actor);

    public enum ACTIONSTATE { Accepted, Canceled, Choosing };
}
