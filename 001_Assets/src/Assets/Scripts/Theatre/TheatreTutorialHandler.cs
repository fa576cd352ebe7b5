using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorial play and the messages that guide the player. Written yet: IsTutorial (no tutorial unless it is started)
/// and the introduction of a play's micro objectives, which every play that uses them shows.
/// </summary>
public class TheatreTutorialHandler : MonoBehaviour, RoleGenerator, ExternalEventsGenerator
{
	public int guiDepth = 1;
	public float guiMessageWidth = 500;

	private TheatreGameManager tgm;
	private string objectivesMessage;

	public bool IsTutorial { get; private set; }

	void Start()
	{
		tgm = GetComponent<TheatreGameManager>();
	}

	/// <summary>Shows the play's objectives (their descriptions and points) until the player presses ok.</summary>
	public IEnumerator AdaptationGUIIntroduction(List<string> objectivesDescription)
	{
		string message = Local.STR[TheatreStrings.objectiveIntroduction];
		foreach (string description in objectivesDescription)
		{
			message += "\n\n" + description;
		}
		objectivesMessage = message + "\n\n" + Local.STR[TheatreStrings.objectiveGUIIntroduction];
		while (objectivesMessage != null)
		{
			yield return null;
		}
	}

	void OnGUI()
	{
		if (objectivesMessage != null)
		{
			GUI.depth = guiDepth;
			float height = tgm.mainBoxStyle.CalcHeight(new GUIContent(objectivesMessage), guiMessageWidth);
			Rect messageRect = new Rect((Screen.width - guiMessageWidth) / 2, (Screen.height - height) / 2, guiMessageWidth, height);
			GUI.Label(messageRect, objectivesMessage, tgm.mainBoxStyle);
			if (GUI.Button(new Rect(messageRect.x + (messageRect.width - 90) / 2, messageRect.yMax - 90, 90, 30), Local.STR[TheatreStrings.ok], tgm.buttonStyle))
			{
				objectivesMessage = null;
			}
		}
	}

	// The tutorial itself (not written yet)
	public List<ActorSetup> GetActorsForTutorial(List<ActorSetup> actorsPool) { throw new NotImplementedException("tutorial"); }
	public void SetupActorsForTutorial(List<Actor> actors) { throw new NotImplementedException("tutorial"); }
	public IEnumerator TutorialLoop() { throw new NotImplementedException("tutorial"); }
	public IEnumerator TutorialTheatreIntroduction() { throw new NotImplementedException("tutorial"); }
	public IEnumerator TutorialActorsIntroduction() { throw new NotImplementedException("tutorial"); }
	public IEnumerator TutorialActorIntroduction() { throw new NotImplementedException("tutorial"); }
	public IEnumerator TutorialNoExternalEvent() { throw new NotImplementedException("tutorial"); }
	public IEnumerator TutorialPerformanceIntroduction() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialRoleAssignment() { throw new NotImplementedException("tutorial"); }
	public bool IsAssignmentCorrect(List<RoleContainer> roles) { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialAssignmentReaction(Actor actor) { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialFlipOut() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialPlayerAction() { throw new NotImplementedException("tutorial"); }
	public bool IsActionCorrect() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialPlayerActionReaction() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialPreExternalEvent() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialExternalEvent(List<Actor> actors) { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialExperience() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialRehearsalEnd() { throw new NotImplementedException("tutorial"); }
	public KeyValuePair<Actor, ROLETYPETHEATRE> GetFavouriteActor() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialPerformanceResult(Actor favourite, ROLETYPETHEATRE newRole) { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialPerformanceScore() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StartTutorialEnd() { throw new NotImplementedException("tutorial"); }
	public IEnumerator StopTutorialMessage() { throw new NotImplementedException("tutorial"); }

	public IEnumerator PreLoadRoles(List<Actor> actorList) { throw new NotImplementedException("tutorial"); }
	public bool AreRolesPreloaded() { throw new NotImplementedException("tutorial"); }
	public List<ROLETYPETHEATRE> GetGeneratedRoles() { throw new NotImplementedException("tutorial"); }
	public IEnumerator PreLoadExternalEvent(List<Actor> actorList, int minAffectActors, int maxAffectedActors) { throw new NotImplementedException("tutorial"); }
	public bool IsExternalEventPreloaded() { throw new NotImplementedException("tutorial"); }
	public ExternalEvent GetExternalEvent() { throw new NotImplementedException("tutorial"); }
}
