/*
 * Acts as the single hub for theatre game events. Other components register as ITheatreWatcher
 * through AddWatcher, and each event method here is relayed to every registered watcher in the
 * order they were added. It implements ITheatreWatcher itself, so callers use the same methods
 * they would on any watcher. One lock on the watcher list guards registration, dispatch and the
 * Loaded flag, so other threads block rather than change the list while an event is being relayed.
 * GameLoaded is the only method that sets Loaded, and it does so before notifying watchers.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * Watch GameManger events and call methods on TheatreWatchers accordingly
 */
[RequireComponent(typeof(TheatreGameManager))]
public class TheatreWatcher : MonoBehaviour, ITheatreWatcher
{
    /**
     * Flag signaling if the game has loaded.
     */
    private bool _loaded = false;
    /**
     * The list of watchers to be called.
     */
    private List<ITheatreWatcher> _watchers = new List<ITheatreWatcher>();

    /// <summary>
    /// Read under the same lock that GameLoaded holds, so a reader on another thread waits while
    /// GameLoaded notifies watchers and then sees true.
    /// </summary>
    public bool Loaded { get { lock (_watchers) { return _loaded; } } }


    // Start is called before the first frame update
    public void Start()
    {
    }

    /// <summary>
    /// There is no duplicate check, so a watcher added twice receives each event twice. The lock is
    /// reentrant on the same thread, so a watcher that calls AddWatcher or RemoveWatcher from
    /// inside an event callback changes the list mid-foreach, and the enumeration throws
    /// InvalidOperationException.
    /// </summary>
    public void AddWatcher(ITheatreWatcher watcher)
    {
        lock (_watchers)
        {
            _watchers.Add(watcher);
        }
    }

    public void RemoveWatcher(ITheatreWatcher watcher)
    {
        lock (_watchers)
        {
            // Removes only the first occurrence, and does nothing if the watcher is not
            // registered.
            _watchers.Remove(watcher);
        }
    }

    public void CharactersGenerated(List<Actor> actors)
    {
        lock (_watchers)
        {
            // Every event method uses this pattern, with the loop inside the lock. A watcher that
            // throws stops the remaining watchers from getting the event, and the exception
            // reaches the caller.
            foreach (ITheatreWatcher t in _watchers)
            {
                t.CharactersGenerated(actors);
            }
        }
    }

    public void GameLoaded()
    {
        lock (_watchers)
        {
            // Set before the loop, so a watcher that reads Loaded during its own GameLoaded
            // callback already sees true.
            _loaded = true;
            foreach (ITheatreWatcher t in _watchers)
            {
                t.GameLoaded();
            }
        }
    }

    public void BeginRound(int nRound)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.BeginRound(nRound);
            }
        }
    }

    public void ExternalEvent(Actor[] affectedActors)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ExternalEvent(affectedActors);
            }
        }
    }

    public void ActorsConflictResolution(Dictionary<Actor, int> affectedActors)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ActorsConflictResolution(affectedActors);
            }
        }
    }

    public void BeginRehearsal()
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.BeginRehearsal();
            }
        }
    }

    public void BeginPerformance()
    {
        lock (_watchers)
        {

            foreach (ITheatreWatcher t in _watchers)
            {
                t.BeginPerformance();
            }
        }
    }

    public void RolesGenerated(ROLETYPETHEATRE[] rolesAvailable)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.RolesGenerated(rolesAvailable);
            }
        }
    }

    public void PlayerRolesAttribution(RoleContainer[] roleContainers)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.PlayerRolesAttribution(roleContainers);
            }
        }
    }

    public void PlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.PlayerActionOnActors(action, affectedActors);
            }
        }
    }
    public void PlayerActionConflictResolved(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.PlayerActionConflictResolved(action, conflictResolved);
            }
        }
    }

    public void FlipOut(Actor actor)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.FlipOut(actor);
            }
        }
    }

    public void ReturnFromFlipOut(Actor actor)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ReturnFromFlipOut(actor);
            }
        }
    }

    public void ActorGainActing(Actor actor)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ActorGainActing(actor);
            }
        }
    }

    public void ExternalEventTo(Actor actor)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ExternalEventTo(actor);
            }
        }
    }

    public void ActorConflictResolution(Actor actor)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ActorConflictResolution(actor);
            }
        }
    }

    public void GrantRoleTo(RoleContainer roleContainer)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.GrantRoleTo(roleContainer);
            }
        }
    }

    public void PlayerActionToActor(PlayerAction action, Actor actor)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.PlayerActionToActor(action, actor);
            }
        }
    }

    public void SpreadConflict(Actor subject, Dictionary<Actor, int> targets)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.SpreadConflict(subject, targets);
            }
        }
    }

    /// <summary>
    /// The same dictionary instance is handed to each watcher in turn, so a change made by one
    /// watcher is seen by the watchers after it.
    /// </summary>
    public void ShieldGain(Dictionary<Actor, int> shieldsAssigned)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ShieldGain(shieldsAssigned);
            }
        }
    }

    public void FavouriteActor(Actor actor, ROLETYPETHEATRE role)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.FavouriteActor(actor, role);
            }
        }
    }

    public void PerformanceEnd(int score)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.PerformanceEnd(score);
            }
        }
    }

    public void GameEnd(int finalScore)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.GameEnd(finalScore);
            }
        }
    }
    /// <summary>
    /// Relayed like the other events; MicroObjectiveWatcher and SuggestionSystemWatcher both
    /// implement this and ObjectiveDone as no-ops.
    /// </summary>
    public void BadgeUnlocked(playerAchivement pa)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.BadgeUnlocked(pa);
            }
        }
    }
    public void ObjectiveDone(MicroObjective objective)
    {
        lock (_watchers)
        {
            foreach (ITheatreWatcher t in _watchers)
            {
                t.ObjectiveDone(objective);
            }
        }
    }

}
