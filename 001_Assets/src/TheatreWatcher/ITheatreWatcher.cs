/*
 * Declares the callbacks that a watcher of a theatre game must implement. Each one returns void,
 * so the caller gets nothing back, and an implementer has to define all of them. Several come in
 * both an array form and a single-actor form: ExternalEvent with ExternalEventTo,
 * PlayerActionOnActors with PlayerActionToActor, and ActorsConflictResolution with
 * ActorConflictResolution. Dictionaries map each affected Actor to an int, and the performance and
 * game endings each report one int score.
 */
using System.Collections.Generic;

/**
 * Events of a theatre game, told by the TheatreGameManager and its handlers to the TheatreWatcher, which tells its watchers
 */
public interface ITheatreWatcher
{
    void CharactersGenerated(List<Actor> actors);
    void GameLoaded();
    void BeginRound(int nRound);
    void ExternalEvent(Actor[] affectedActors);
    void ActorsConflictResolution(Dictionary<Actor, int> affectedActors);
    void BeginRehearsal();
    void BeginPerformance();
    void RolesGenerated(ROLETYPETHEATRE[] rolesAvailable);
    void PlayerRolesAttribution(RoleContainer[] roleContainers);
    void PlayerActionOnActors(PlayerAction action, Actor[] affectedActors);
    void PlayerActionConflictResolved(PlayerAction action, Dictionary<Actor, int> conflictResolved);
    void FlipOut(Actor actor);
    void ReturnFromFlipOut(Actor actor);
    void ActorGainActing(Actor actor);
    void ExternalEventTo(Actor actor);
    void ActorConflictResolution(Actor actor);
    void GrantRoleTo(RoleContainer roleContainer);
    void PlayerActionToActor(PlayerAction action, Actor actor);
    void SpreadConflict(Actor subject, Dictionary<Actor, int> targets);
    void ShieldGain(Dictionary<Actor, int> shieldsAssigned);
    void FavouriteActor(Actor actor, ROLETYPETHEATRE role);
    void PerformanceEnd(int score);
    void GameEnd(int finalScore);
    void BadgeUnlocked(playerAchivement pa);
    void ObjectiveDone(MicroObjective objective);
}
