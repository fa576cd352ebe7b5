using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorial play and the messages that guide the player through it. The tutorial's script (its actors' starting
/// state, its role sets and its external events, in TheatreXMLWriter's schema) is read by the TheatreXMLHandler, which
/// hands out its role sets and events round after round. Each rehearsal follows one actor, in stage order: the player
/// is asked to cast the round's role set in order (the first role to the first actor, ...) and to talk to that actor.
/// Also shows the introduction of a play's micro objectives, which every play that uses them shows.
/// </summary>
public class TheatreTutorialHandler : MonoBehaviour, RoleGenerator, ExternalEventsGenerator
{
	public int guiDepth = 1;
	public float guiMessageWidth = 500;
	// The tutorial's play: rehearsals before each performance, and performances
	public int noOfRoundBeforePerformance = 2;
	public int noOfGameLoopsBeforeDone = 2;

	private TheatreGameManager tgm;
	private TheatreXMLHandler script;
	private List<Actor> tutorialActors;
	private List<ROLETYPETHEATRE> roundRoles;
	private int externalEventNo;

	// The message on the screen; with an ok button (the tutorial waits for it), else until StopTutorialMessage
	private string message;
	private bool messageWaitsForOk;
	private int messageNo;

	public bool IsTutorial { get; private set; }

	void Start()
	{
		tgm = GetComponent<TheatreGameManager>();
		script = GetComponent<TheatreXMLHandler>();
	}

	/// <summary>Shows the play's objectives (their descriptions and points) until the player presses ok.</summary>
	public IEnumerator AdaptationGUIIntroduction(List<string> objectivesDescription)
	{
		string objectivesMessage = Local.STR[TheatreStrings.objectiveIntroduction];
		foreach (string description in objectivesDescription)
		{
			objectivesMessage += "\n\n" + description;
		}
		yield return StartCoroutine(ShowMessageUntilOk(objectivesMessage + "\n\n" + Local.STR[TheatreStrings.objectiveGUIIntroduction]));
	}

	#region Cast
	/// <summary>The tutorial's cast: for each actor of the tutorial's script, the first actor of the pool with the same
	/// personality (the script's own actor if the pool has none), at the script's position and with its conflict limit.</summary>
	public List<ActorSetup> GetActorsForTutorial(List<ActorSetup> actorsPool)
	{
		script.LoadFullXML(GetComponent<TheatreSetupHandler>().xmlFileTutorial);
		List<ActorSetup> cast = new List<ActorSetup>();
		foreach (ActorSetup scripted in script.Actors)
		{
			ActorSetup actor = ActorSetup.Clone(actorsPool.Find(a => a.personality == scripted.personality && !cast.Exists(c => c.name == a.name)) ?? scripted);
			actor.position = scripted.position;
			actor.maxConflictLevel = scripted.maxConflictLevel;
			cast.Add(actor);
		}
		return cast;
	}

	/// <summary>Gives the actors on the stage the tutorial's starting state: conflict, acting, shield, wanted roles.</summary>
	public void SetupActorsForTutorial(List<Actor> actors)
	{
		tutorialActors = actors;
		foreach (Actor actor in actors)
		{
			ActorSetup scripted = script.Actors.Find(a => a.position == actor.Position);
			actor.DynamicallySetupActor(actor.ActorName, actor.MaxConflictLevel, scripted.conflictLevel, scripted.actingSkill, scripted.shieldPoints,
				scripted.DesiredRoles.ToArray(), actor._actorPersonality, scripted.happyWithRole);
		}
	}

	// The actor this rehearsal is about
	private Actor RoundActor
	{
		get { return tutorialActors[((tgm.NoOfGameLoops - 1) * tgm.noOfRoundBeforePerformance + tgm.RoundNo - 1) % tutorialActors.Count]; }
	}
	#endregion

	#region Loop and introductions
	/// <summary>Plays the tutorial: the theatre's game loop with the tutorial's number of rehearsals and performances.</summary>
	public IEnumerator TutorialLoop()
	{
		IsTutorial = true;
		tgm.noOfRoundBeforePerformance = noOfRoundBeforePerformance;
		tgm.noOfGameLoopsBeforeDone = noOfGameLoopsBeforeDone;
		yield return StartCoroutine(tgm.GameLoop());
		IsTutorial = false;
	}

	public IEnumerator TutorialTheatreIntroduction()
	{
		yield return StartCoroutine(ShowMessageUntilOk(Join(TheatreStrings.tutorialIntroduction, TheatreStrings.tutorialScoreGUI, TheatreStrings.tutorialStatusGUI)));
	}

	public IEnumerator TutorialActorsIntroduction()
	{
		yield return StartCoroutine(ShowMessageUntilOk(Join(TheatreStrings.tutorialActorsIntroduction, TheatreStrings.tutorialActorsGUI,
			TheatreStrings.tutorialPersonalityGUI, TheatreStrings.tutorialDesiredRoleGUI, TheatreStrings.tutorialThermometerGUI,
			TheatreStrings.tutorialConflictLevelGUI, TheatreStrings.tutorialExperienceGUI, TheatreStrings.tutorialShieldGUI)));
	}

	public IEnumerator TutorialActorIntroduction()
	{
		yield return StartCoroutine(ShowMessageUntilOk(ActorMessage(TheatreStrings.GetTutorialActorIntroduction(RoundActor._actorPersonality), RoundActor)));
	}

	public IEnumerator TutorialNoExternalEvent()
	{
		yield return StartCoroutine(ShowMessageUntilOk(Local.STR[TheatreStrings.tutorialNoExternalEvent]));
	}

	public IEnumerator TutorialPerformanceIntroduction()
	{
		yield return StartCoroutine(ShowMessageUntilOk(Local.STR[TheatreStrings.GetTutorialPerformanceIntroduction(tgm.NoOfGameLoops)]));
	}
	#endregion

	#region Rehearsal
	/// <summary>Asks for the round's casting: the round's roles in order, to the actors in stage order.</summary>
	public IEnumerator StartTutorialRoleAssignment()
	{
		List<string> casting = new List<string>();
		foreach (Actor actor in tutorialActors)
		{
			if (!actor.FlippedOut)
			{
				casting.Add(actor.ActorName + ": " + Local.STR[TheatreStrings.GetRoleString(roundRoles[actor.Position])]);
			}
		}
		ShowMessage(Local.STR[TheatreStrings.tutorialAssignment] + "\n\n" +
			string.Format(Local.STR[TheatreStrings.GetTutorialActorAssignment(RoundActor._actorPersonality)], RoundActor.ActorName, string.Join(", ", casting.ToArray())), false);
		yield return null;
	}

	public bool IsAssignmentCorrect(List<RoleContainer> roles)
	{
		return roles.TrueForAll(rc => !rc.hasBeenAssigned || rc.roleType == roundRoles[rc.selectedActor.Position]);
	}

	public IEnumerator StartTutorialAssignmentReaction(Actor actor)
	{
		ShowMessage(ActorMessage(TheatreStrings.GetTutorialActorAssignmentReaction(actor._actorPersonality), actor), false);
		yield return null;
	}

	public IEnumerator StartTutorialFlipOut()
	{
		ShowMessage(Local.STR[TheatreStrings.tutorialFlipOut], false);
		yield return null;
	}

	/// <summary>Asks to talk to the round's actor: first to pick the card, then the actor, until the action is taken.</summary>
	public IEnumerator StartTutorialPlayerAction()
	{
		string action = ActorMessage(TheatreStrings.GetTutorialActorAction(RoundActor._actorPersonality), RoundActor);
		ShowMessage(string.Empty, false);
		for (int shown = messageNo; shown == messageNo; )
		{
			message = Local.STR[tgm.HasPlayerSelectedAction() ? TheatreStrings.tutorialActionTargetObjective : TheatreStrings.tutorialActionObjective] + "\n\n" + action;
			yield return null;
		}
	}

	public bool IsActionCorrect()
	{
		PlayerAction action = tgm.GetPlayerSelectedAction();
		return action is TalkToAnActor && action.Targets.Contains(RoundActor);
	}

	public IEnumerator StartTutorialPlayerActionReaction()
	{
		ShowMessage(ActorMessage(TheatreStrings.GetTutorialActorActionReaction(RoundActor._actorPersonality), RoundActor), false);
		yield return null;
	}

	public IEnumerator StartTutorialPreExternalEvent()
	{
		ShowMessage(Local.STR[TheatreStrings.GetTutorialPreExternalEvent(externalEventNo)], false);
		yield return null;
	}

	public IEnumerator StartTutorialExternalEvent(List<Actor> actors)
	{
		ShowMessage(string.Format(Local.STR[TheatreStrings.GetTutorialExternalEvent(externalEventNo)], Actor.EnumerateActors(actors)), false);
		yield return null;
	}

	public IEnumerator StartTutorialExperience()
	{
		ShowMessage(ActorMessage(TheatreStrings.GetTutorialActorExperience(RoundActor._actorPersonality), RoundActor), false);
		yield return null;
	}

	public IEnumerator StartTutorialRehearsalEnd()
	{
		ShowMessage(ActorMessage(TheatreStrings.GetTutorialRehearsalEnd(RoundActor._actorPersonality), RoundActor), false);
		yield return null;
	}
	#endregion

	#region Performance and end
	/// <summary>The audience's favourite: the actor on the stage with the most acting experience (the first of them in
	/// stage order), and the first of hero, victim and villain that the actor does not want yet.</summary>
	public KeyValuePair<Actor, ROLETYPETHEATRE> GetFavouriteActor()
	{
		Actor favourite = null;
		foreach (Actor actor in tutorialActors)
		{
			if (!actor.FlippedOut && (favourite == null || actor.ExperiencePoints > favourite.ExperiencePoints))
			{
				favourite = actor;
			}
		}
		List<ROLETYPETHEATRE> roles = new List<ROLETYPETHEATRE>() { ROLETYPETHEATRE.Hero, ROLETYPETHEATRE.Victim, ROLETYPETHEATRE.Villain };
		return new KeyValuePair<Actor, ROLETYPETHEATRE>(favourite, roles.Find(role => !favourite.DesiredRoles.Exists(rc => rc.roleType == role)));
	}

	public IEnumerator StartTutorialPerformanceResult(Actor favourite, ROLETYPETHEATRE newRole)
	{
		ShowMessage(string.Format(Local.STR[TheatreStrings.GetTutorialPerformanceResult(tgm.NoOfGameLoops)], favourite.ActorName,
			Local.STR[TheatreStrings.GetRoleString(newRole)]), false);
		yield return null;
	}

	public IEnumerator StartTutorialPerformanceScore()
	{
		ShowMessage(Local.STR[TheatreStrings.GetTutorialPerformanceScore(tgm.NoOfGameLoops)], false);
		yield return null;
	}

	public IEnumerator StartTutorialEnd()
	{
		ShowMessage(Local.STR[TheatreStrings.tutorialEnd], false);
		yield return null;
	}
	#endregion

	#region The script's roles and events
	public IEnumerator PreLoadRoles(List<Actor> actorList)
	{
		return script.PreLoadRoles(actorList);
	}

	public bool AreRolesPreloaded()
	{
		return script.AreRolesPreloaded();
	}

	public List<ROLETYPETHEATRE> GetGeneratedRoles()
	{
		roundRoles = script.GetGeneratedRoles();
		return roundRoles;
	}

	public IEnumerator PreLoadExternalEvent(List<Actor> actorList, int minAffectActors, int maxAffectedActors)
	{
		return script.PreLoadExternalEvent(actorList, minAffectActors, maxAffectedActors);
	}

	public bool IsExternalEventPreloaded()
	{
		return script.IsExternalEventPreloaded();
	}

	public ExternalEvent GetExternalEvent()
	{
		externalEventNo++;
		return script.GetExternalEvent();
	}
	#endregion

	#region Messages
	public IEnumerator StopTutorialMessage()
	{
		message = null;
		messageNo++;
		yield return null;
	}

	private void ShowMessage(string text, bool waitsForOk)
	{
		message = text;
		messageWaitsForOk = waitsForOk;
		messageNo++;
	}

	private IEnumerator ShowMessageUntilOk(string text)
	{
		ShowMessage(text, true);
		for (int shown = messageNo; shown == messageNo; )
		{
			yield return null;
		}
	}

	private static string Join(params string[] keys)
	{
		string text = Local.STR[keys[0]];
		for (int i = 1; i < keys.Length; i++)
		{
			text += "\n\n" + Local.STR[keys[i]];
		}
		return text;
	}

	private static string ActorMessage(string key, Actor actor)
	{
		return string.Format(Local.STR[key], actor.ActorName);
	}

	void OnGUI()
	{
		if (message != null)
		{
			GUI.depth = guiDepth;
			float height = tgm.mainBoxStyle.CalcHeight(new GUIContent(message), guiMessageWidth);
			// a message that waits for ok is in the middle; one shown while the player plays is on the right
			Rect messageRect = messageWaitsForOk ?
				new Rect((Screen.width - guiMessageWidth) / 2, (Screen.height - height) / 2, guiMessageWidth, height) :
				new Rect(Screen.width - guiMessageWidth - 10, Screen.height / 2 - 80, guiMessageWidth, height);
			GUI.Label(messageRect, message, tgm.mainBoxStyle);
			if (messageWaitsForOk && GUI.Button(new Rect(messageRect.x + (messageRect.width - 90) / 2, messageRect.yMax - 90, 90, 30), Local.STR[TheatreStrings.ok], tgm.buttonStyle))
			{
				message = null;
				messageNo++;
			}
		}
	}
	#endregion
}
