/*
 * Records game events from the sibling TheatreWatcher to a plain text log file, one
 * "[MDT]"-prefixed line per entry. Awake registers this component as a watcher and opens the file,
 * and each ITheatreWatcher callback below formats its arguments into a line and usually flushes
 * straight after. The writer tw is the only shared state: Log opens a file whenever tw is null,
 * and GameEnd or OnApplicationQuit closes it and sets it back to null. A call that arrives after
 * closing therefore starts a new file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

[RequireComponent(typeof(TheatreWatcher))]
public class DataCollectorTheatreWatcher : MonoBehaviour, ITheatreWatcher {
    private TextWriter tw;

    /// <summary>
    /// Set in the Unity inspector; when false, no file is created and Log writes nothing.
    /// </summary>
    public bool IsLogOn = true;
    public string logDirectory = "./MyDreamTheatre-Logs/";
    private string fileName = string.Empty;

    /** In Awake, get the TheatreWatcher component from the
     * GameObject and register to it as a watcher.
     * Prepare the log file */
    protected void Awake()
    {
        GetComponent<TheatreWatcher>().AddWatcher(this);

        // The tw check stops a second file from being opened if one is already open.
        if (IsLogOn && tw == null)
        {
            InitializeFile();
        }
    }

    protected void OnApplicationQuit()
    {
        // If GameEnd has already closed the writer, this Log opens a new file that holds only this
        // line before it is closed again.
        Log("Application closed");
        CloseFile();
    }

    protected void InitializeFile()
    {
        // TextWriter.Null accepts writes and flushes and discards them, so the callbacks can call
        // tw.Flush() with logging off.
        if (!IsLogOn)
        {
            tw = TextWriter.Null;
            return;
        }
        if (!Directory.Exists(logDirectory))
        {
            Directory.CreateDirectory(logDirectory);
        }

        // The name is logDirectory + "MDT-" + current language + "_" + "-yyyyMMdd-HHmmss" +
        // ".txt", using local time to the second. The "_" and the "-" from the format string sit
        // next to each other.
        fileName = logDirectory + "MDT" + "-" + LocalizationController.get._currentLanguage + "_" + String.Format("-{0:yyyyMMdd-HHmmss}", DateTime.Now) + ".txt";

        // StreamWriter(path) creates the file, or overwrites one that already exists with this
        // name.
        tw = new StreamWriter(fileName);
    }

    protected void Log(String msg)
    {
        // Opening lazily here lets any callback write after the file was closed. When it returns,
        // tw is always either a StreamWriter or TextWriter.Null, so a Flush that follows a Log has
        // a writer.
        if (tw == null)
        {
            InitializeFile();
        }

        if (IsLogOn && tw != null)
        {
            tw.WriteLine("[MDT] " + msg);
        }
    }

    protected void CloseFile()
    {
        if (tw != null)
        {
            tw.Flush();
            tw.Close();
            // Setting tw to null is what makes the next Log open a fresh file.
            tw = null;
        }
    }

    public void CharactersGenerated(List<Actor> actors)
    {
        Log("Characters Generated!");
        foreach (Actor a in actors)
        {
            string desireRoles = string.Empty;
            foreach(RoleContainer r in a.DesiredRoles)
            {
                desireRoles += r.roleType + " ";
            }
            // The "therm" value is MaxConflictLevel. Prefs lists the actor's desired role types,
            // each followed by a space.
            Log(string.Format("{0} therm: {1} Pers: {2} Gen: {3} Prefs: {4}", a.ActorName, a.MaxConflictLevel, a.ActorsPersonality.npcPers, a.Gender, desireRoles));
        }
        Log(string.Empty);
        // StreamWriter buffers its output, so each flush puts the lines written so far into the
        // file.
        tw.Flush();
        
        Log("Micro-Objectives");
        // Each objective is logged only if one has been chosen, so this section may hold just its
        // header.
        if(MicroObjectiveHandler.instance.ChosenRoleObjective != null)
        {
            Log("Role Objective: " + MicroObjectiveHandler.instance.ChosenRoleObjective.objectiveName);
        }
        if (MicroObjectiveHandler.instance.ChosenMediationObjective != null)
        {
            Log("Mediation Objective: " + MicroObjectiveHandler.instance.ChosenMediationObjective.objectiveName);
        }
        if (MicroObjectiveHandler.instance.ChosenFinalObjective != null)
        {
            Log("Final Objective: " + MicroObjectiveHandler.instance.ChosenFinalObjective.objectiveName);
        }
        Log(string.Empty);
        tw.Flush();
    }

    public void GameLoaded()
    {
        Log("Game Loaded!");

        Log("- Start Game - " + DateTime.Now.TimeOfDay.ToString());
    }

    public void BeginRound(int nRound)
    {
        Log("Begin Round " + nRound + ".");
        tw.Flush();
    }

    public void ExternalEvent(Actor[] affectedActors)
    {
        string msg = string.Empty;
        foreach (Actor a in affectedActors)
        {
            // This uses the GameObject name (a.name) rather than ActorName.
            msg += a.name + " ";
        }
        Log("Event actors: " + msg);
        tw.Flush();
    }

    public void ActorsConflictResolution(Dictionary<Actor, int> affectedActors)
    {
        string msg = "Action: Do not Intervene Actors: ";
        if (affectedActors.Count > 0)
        {
            foreach (KeyValuePair<Actor, int> ap in affectedActors)
            {
                // With one actor who resolved 2, the line reads "Action: Do not Intervene Actors:
                // Ann resolved 2 | ".
                msg += ap.Key.ActorName + " resolved " + ap.Value + " | ";
            }
        }
        else
        {
            msg += "None";
        }
        Log(msg);
        tw.Flush();
    }

    public void BeginRehearsal()
    {
        tw.Flush();
        Log(string.Empty);
        Log("Begin Rehearsal");
    }

    public void BeginPerformance()
    {
        tw.Flush();
        Log(string.Empty);
        Log("Begin Performance");
    }

    public void RolesGenerated(ROLETYPETHEATRE[] rolesAvailable)
    {
    }

    public void PlayerRolesAttribution(RoleContainer[] roleContainers)
    {
        string msg = string.Empty;
        string unhappy = string.Empty;
        Dictionary<string, int> actorsOnStage = new Dictionary<string, int>();
        foreach (RoleContainer rc in roleContainers)
        {
            if (rc.hasBeenAssigned)
            {
                msg += " " + rc.selectedActor.ActorName + "-> " + rc.roleType + " | ";
                // An actor is listed as unhappy when CheckActorDesireRole reports that the
                // assigned role is not one they want.
                if (!rc.selectedActor.CheckActorDesireRole(rc))
                {
                    unhappy += " " + rc.selectedActor.ActorName + ";";

                    if (rc.selectedActor.HappyWithRole)
                    {
                        actorsOnStage.Add(rc.selectedActor.name, 1);

                    }
                    else
                    {
                        actorsOnStage.Add(rc.selectedActor.name, 2);
                    }
                }

            }
            else
            {
                // A role with no actor is logged as "NotAssigned-->" plus its role type.
                msg += "NotAssigned-->" + rc.roleType + " | ";
            }
        }
        Log("Player assignments:" + msg);
        Log("Unhappy actors:" + unhappy);
        tw.Flush();
    }

    public void PlayerActionOnActors(PlayerAction action, Actor[] affectedActors)
    {
        // A null action stands for the Don't Intervene choice.
        if (action == null)
        {
            Log("Player applied Don't Intervene");
        }
        else
        {
            string actors = string.Empty;
            // A null or empty array is logged as " !Nobody!". Otherwise each GameObject name is
            // followed by ", ".
            if (affectedActors == null || affectedActors.Length == 0)
            {
                actors = " !Nobody!";
            }
            else
            {
                foreach (Actor a in affectedActors)
                {
                    actors += a.name + ", ";
                }
            }

            Log("Action: " + action.actionTypeEnum.ToString() + " Actors: " + actors);
        }
        tw.Flush();
    }

    public void SpreadConflict(Actor subject, Dictionary<Actor, int> targets)
    {
    }

    public void FlipOut(Actor actor)
    {
        Log("Flip-out: " + actor.ActorName);
        tw.Flush();
    }

    public void ReturnFromFlipOut(Actor actor)
    {
        Log("Return Flip-out: " + actor.ActorName);
        tw.Flush();
    }

    public void ActorGainActing(Actor actor)
    {
        Log("Acting: " + actor.ActorName);
        tw.Flush();
    }

    public void GameEnd()
    {
        Log("Game ends.");
        tw.Flush();
        // This overload closes the writer directly rather than through CloseFile. The other
        // overload, GameEnd(int), also logs the finish time.
        tw.Close();
        tw = null;
    }

    public void ExternalEventTo(Actor actor)
    {
    }

    public void ActorConflictResolution(Actor actor)
    {
    }

    public void GrantRoleTo(RoleContainer roleContainer)
    {
    }

    public void PlayerActionToActor(PlayerAction action, Actor actor)
    {
    }

    public void ShieldGain(Dictionary<Actor, int> shieldsAssigned)
    {
        string msg = "Shields: ";
        if (shieldsAssigned != null && shieldsAssigned.Count > 0)
        {
            foreach (KeyValuePair<Actor, int> kvp in shieldsAssigned)
            {
                // Only actors with a positive shield value are listed.
                if (kvp.Value > 0)
                {
                    msg += string.Format("{0} | ", kvp.Key.ActorName);
                }
            }
        }
        else
        {
            // A null or empty dictionary replaces the whole message, including the "Shields: "
            // prefix.
            msg = "-----";
        }
        Log(msg);
        tw.Flush();
    }

    public void FavouriteActor(Actor actor, ROLETYPETHEATRE role)
    {
        Log(string.Format("Favourite actor: {0} got {1}", actor.ActorName, role.ToString()));
        tw.Flush();
    }

    public void PerformanceEnd(int score)
    {
        Log(string.Format("Performance Score: {0}", score));
        tw.Flush();
    }

    public void GameEnd(int finalScore)
    {
        Log("Game ends. Final score " + finalScore);

        Log("- Finish Game - " + DateTime.Now.TimeOfDay.ToString());

        CloseFile();
    }

    public void PlayerActionConflictResolved(PlayerAction action, Dictionary<Actor, int> conflictResolved)
    {
        string msg = string.Empty;

        if (conflictResolved != null && conflictResolved.Count > 0)
        {
            foreach (KeyValuePair<Actor, int> kvp in conflictResolved)
            {
                // The format indices are swapped so that the name comes first, e.g. "Ann resolved
                // 2 | ".
                msg += string.Format("{1} resolved {0} | ", kvp.Value, kvp.Key.ActorName);
            }
        }
        else
        {
            msg = "no conflict";
        }

        Log(string.Format("Action: {0} Actors: {1}", action.nameOfAction, msg));
        tw.Flush();
    }
    public void BadgeUnlocked(playerAchivement pa)
    {
        Log(string.Format("Badge: {0} done",pa.ToString()));
        tw.Flush();
    }

    public void ObjectiveDone(MicroObjective objective)
    {
        Log(string.Format("Micro-Objective: {0} done", objective.objectiveName));
        tw.Flush();
    }
}
