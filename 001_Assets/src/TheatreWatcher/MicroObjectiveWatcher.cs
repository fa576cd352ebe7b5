/*
 * Listens for theatre game events and hands some of them to the shared MicroObjectiveHandler so it
 * can check objectives, but only while the TheatreAdaptationHandler on the same GameObject reports
 * IsUsingAdaptation. In Awake it registers itself with the sibling TheatreWatcher, which then
 * calls these methods for each event it relays. Awake also caches the two handler references that
 * every forwarding call uses. Conflict resolution and player action events go to the mediation
 * check, role attribution to the role check, and performance start, shield gains and flip-outs to
 * the final-objective check; all other events are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add a TheatreWatcher along with this component, so the GetComponent
/// call in Awake always has something to register with.
/// </summary>
[RequireComponent(typeof(TheatreWatcher))]
public class MicroObjectiveWatcher : MonoBehaviour, ITheatreWatcher
{

    private MicroObjectiveHandler microObjectiveHandler;
    private TheatreAdaptationHandler theatreAdaptationHandler;

    private void Awake()
    {
        GetComponent<TheatreWatcher>().AddWatcher(this);

        microObjectiveHandler = MicroObjectiveHandler.instance;
        // TheatreAdaptationHandler is not required by an attribute, so it must be placed on the
        // same GameObject by hand; every forwarding method reads its IsUsingAdaptation.
        theatreAdaptationHandler = GetComponent<TheatreAdaptationHandler>();
    }

    public void CharactersGenerated(List<Actor> actors)
    {

    }

    public void GameLoaded()
    {

    }

    public void BeginRound(int nRound)
    {
    }

    public void ExternalEvent(Actor[] affectedActors)
    {
    }

    public void ExternalEventTo(Actor actor)
    {
    }

    public void ActorsConflictResolution(Dictionary<Actor, int> affectedActors)
    {
        if (theatreAdaptationHandler.IsUsingAdaptation)
        {
            // The mediation check is reached from three events, picked by overload: conflict
            // levels alone here, an action with affected actors, or an action with resolved
            // conflict levels.
            microObjectiveHandler.CheckMediationObjective(affectedActors);
        }
    }

    public void ActorConflictResolution(Actor actor)
    {
    }

    public void BeginRehearsal()
    {
    }

    public void BeginPerformance()
    {
        if (theatreAdaptationHandler.IsUsingAdaptation)
        {
            // Calls the int overload with the literal 0; the other final-objective overloads take
            // a shield dictionary or a single actor.
            microObjectiveHandler.CheckFinalObjective(0);
        }
    }

    public void RolesGenerated(ROLETYPETHEATRE[] roles)
    {
        //Nothing should be done here
    }

    public void PlayerRolesAttribution(RoleContainer[] roleContainers)
    {
        if (theatreAdaptationHandler.IsUsingAdaptation)
        {
            microObjectiveHandler.CheckRoleObjective(roleContainers);
        }
    }

    public void GrantRoleTo(RoleContainer roleContainer)
    {
    }

    public void SpreadConflict(Actor subject, Dictionary<Actor, int> targets)
    {
    }

    public void PlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        if (theatreAdaptationHandler.IsUsingAdaptation)
        {
            microObjectiveHandler.CheckMediationObjective(action, affectedActors);
        }
        
    }

    public void PlayerActionConflictResolved(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        if (theatreAdaptationHandler.IsUsingAdaptation)
        {
            microObjectiveHandler.CheckMediationObjective(action, conflictResolved);
        }
    }

    public void PlayerActionToActor(PlayerAction action, Actor actor)
    {
    }

    public void ShieldGain(Dictionary<Actor, int> shieldsAssigned)
    {
        if (theatreAdaptationHandler.IsUsingAdaptation)
        {
            microObjectiveHandler.CheckFinalObjective(shieldsAssigned);
        }
    }

    public void FlipOut(Actor actor)
    {
        if (theatreAdaptationHandler.IsUsingAdaptation)
        {
            microObjectiveHandler.CheckFinalObjective(actor);
        }
    }

    public void ReturnFromFlipOut(Actor actor)
    {
    }

    public void ActorGainActing(Actor actor)
    {
    }

    public void FavouriteActor(Actor actor, ROLETYPETHEATRE role)
    {
    }

    public void PerformanceEnd(int score)
    {
    }

    public void GameEnd(int finalScore)
    {
    }
    public void BadgeUnlocked(playerAchivement pa)
    {
    }
    public void ObjectiveDone(MicroObjective objective)
    {
    }
}
