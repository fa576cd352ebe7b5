/*
 * Records the player's play in two places as theatre events arrive: a player model held by the
 * sibling SuggestionSystemPlayerManager, and an XML log written by SuggestionSystemXMLWriter. It
 * registers with the TheatreWatcher on the same GameObject in Awake. The log writer is only
 * created in GameLoaded, so every method that writes to it must run after GameLoaded. Most event
 * methods keep one order: update the model, write the log entry, then ask the manager to check
 * non-final badges, so the badge check sees the updated model. PerformanceEnd and GameEnd check
 * all completed badges, and GameEnd also saves player data and closes the writer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SuggestionSystemWatcher : MonoBehaviour, ITheatreWatcher
{

    private SuggestionSystemPlayerManager _playerManager;
    public SuggestionSystemXMLWriter writer;

    private void Awake()
    {
        GetComponent<TheatreWatcher>().AddWatcher(this);
        // The manager is looked up rather than required by attribute, so it must sit on the same
        // GameObject; every model update and badge check goes through it.
        _playerManager = GetComponent<SuggestionSystemPlayerManager>();

    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnApplicationQuit()
    {
        // DeleteAll clears every PlayerPrefs key of the application, not only keys this class set,
        // so nothing stored there outlives the session.
        PlayerPrefs.DeleteAll();
    }

    //Interface methods

    public void CharactersGenerated(List<Actor> actors)
    {
        // Uses only the model, not the writer, so this works even if characters are generated
        // before GameLoaded creates the writer.
        _playerManager.PlayerModel.AddCharactersGenerated(actors);
    }

    public void GameLoaded()
    {
        String path = "./MyDreamTheatre-Logs/Suggestion-Logs/";
        // The name is playerName and number joined with no separator, then an underscore and the
        // local time as yyyyMMdd-HHmmss. For example, player "P" with number 12 gives a name
        // starting "P12_", the same prefix as "P1" with 2.
        String filename =
            _playerManager.playerName +
            _playerManager.number +
            String.Format("_{0:yyyyMMdd-HHmmss}", System.DateTime.Now) + ".xml";

        writer = new SuggestionSystemXMLWriter(path, filename);
        writer.StartWriter();
    }

    public void BeginRound(int nRound)
    {
        _playerManager.PlayerModel.SetCurrentRound(nRound);
        writer.WriteRound(nRound);
    }

    public void ExternalEvent(Actor[] affectedActors)
    {
        _playerManager.PlayerModel.ActorsSufferedAnExternalEvent(affectedActors);
        writer.WriteExternalEvent(affectedActors);
        _playerManager.CheckForNonFinalObjBadges();
    }


    public void ExternalEventTo(Actor actor)
    {
        _playerManager.PlayerModel.ActorSufferedAnExternalEvent(actor);
        // The single actor is wrapped in a one-element array so it is logged in the same format as
        // ExternalEvent.
        writer.WriteExternalEvent(new Actor[] { actor });
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void ActorsConflictResolution(Dictionary<Actor, int> affectedActors)
    {
        _playerManager.PlayerModel.UpdateConflictLevelsForActors(affectedActors);
        writer.WriteActorsConflictResolution(affectedActors);
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void ActorConflictResolution(Actor actor)
    {
        _playerManager.PlayerModel.UpdateConflictLevelsForActor(actor);
        // The logged value is the actor's ConflictLevel at the time of this call, put in a
        // one-entry dictionary so the multi-actor log method can be reused.
        writer.WriteActorsConflictResolution(new Dictionary<Actor, int> { { actor, actor.ConflictLevel } });
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void BeginRehearsal()
    {
    }

    public void BeginPerformance()
    {

    }

    public void RolesGenerated(ROLETYPETHEATRE[] roles)
    {
    }

    public void PlayerRolesAttribution(RoleContainer[] roleContainers)
    {
        _playerManager.PlayerModel.UpdateRolesForActors(roleContainers);
        writer.WritePlayerRolesAttribution(roleContainers);
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void GrantRoleTo(RoleContainer roleContainer)
    {
        _playerManager.PlayerModel.GrantRoleToActor(roleContainer);
        writer.WritePlayerRolesAttribution(new RoleContainer[] { roleContainer });
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void SpreadConflict(Actor subject, Dictionary<Actor, int> targets)
    {
        // Conflict spreading is neither stored in the model nor logged; only the badge check runs.
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void PlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        _playerManager.PlayerModel.PlayerActionOnActors(action, affectedActors);
        writer.WriterPlayerActionOnActors(action, affectedActors);
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void PlayerActionToActor(PlayerAction action, Actor actor)
    {
        _playerManager.PlayerModel.PlayerActionOnActor(action, actor);
        writer.WriterPlayerActionOnActors(action, new Actor[] { actor});
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void PlayerActionConflictResolved(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        _playerManager.CheckForNonFinalObjBadges();
    }

    public void ShieldGain(Dictionary<Actor, int> shieldGain)
    {
        foreach (Actor a in shieldGain.Keys)
        {
            // Actors are matched by name, so two Actor objects sharing a name add to one model
            // entry. Example: {A:2, B:1} with A already tracked at 3 shields leaves A at 5, and
            // appends a new entry for B before adding 1 to it.
            var my_actor = _playerManager.PlayerModel.GetInteractedWithActor(a.name);
            if (my_actor == null)
            {
                my_actor = new ActorFromMyModel(a);
                _playerManager.PlayerModel.allActors.Add(my_actor);
            }
            my_actor.shieldsGained += shieldGain[a];
        }

        // Unlike most events here, shield gains trigger no badge check.
        writer.WriteShieldGain(shieldGain);
    }

    public void FlipOut(Actor actor)
    {
        // A new model entry is appended on each flip-out with no lookup, so an actor that flips
        // out twice is listed twice.
        _playerManager.PlayerModel.flippedOutActors.Add(new ActorFromMyModel(actor));
        writer.WriteFlipOut(actor);
    }

    public void ReturnFromFlipOut(Actor actor)
    {
    }

    public void ActorGainActing(Actor actor)
    {
        var my_actor = _playerManager.PlayerModel.GetInteractedWithActor(actor.name);
        if (my_actor == null)
        {
            my_actor = new ActorFromMyModel(actor);
            _playerManager.PlayerModel.allActors.Add(my_actor);
        }
        // Each call counts one acting gain, after the same find-or-create by name as ShieldGain.
        my_actor.actingGained++;
        writer.WriteActorGainedActing(actor);
    }

    public void FavouriteActor(Actor actor, ROLETYPETHEATRE role)
    {
    }

    public void PerformanceEnd(int score)
    {
        writer.WritePerformanceEnd(score);
        _playerManager.CheckForAllCompletedBadges();
    }

    public void GameEnd(int finalScore)
    {
        // Badges are checked before SavePlayerData runs, and the game-end entry is written before
        // CloseWriter, which comes last.
        _playerManager.CheckForAllCompletedBadges();
        _playerManager.SavePlayerData();
        writer.WriteGameEnd(finalScore);
        writer.CloseWriter();
    }
    public void BadgeUnlocked(playerAchivement pa)
    {
    }
    public void ObjectiveDone(MicroObjective objective)
    {
    }
}
