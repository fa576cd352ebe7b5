using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

namespace Game.Tests {
	public class TutorialTests : GameTest {
		readonly List<string> messages = new List<string>();

		TheatreGameManager TGM { get { return UnityEngine.Object.FindObjectOfType<TheatreGameManager>(); } }
		TheatreTutorialHandler Tutorial { get { return TGM.GetComponent<TheatreTutorialHandler>(); } }
		List<Actor> Actors { get { return TGM.GetComponent<TheatreActorHandler>().Actors; } }
		Actor Cast(string name) { return Actors.First(a => a.ActorName == name); }
		/// <summary>The actor the rehearsal follows: one a rehearsal, in stage order.</summary>
		Actor RoundActor { get { return Actors[(TGM.NoOfGameLoops - 1) * TGM.noOfRoundBeforePerformance + TGM.RoundNo - 1]; } }

		void StartTutorial() {
			Start("Theater");
			Do("frames 2");
			TGM.savedGamePath = Path.Combine(temp, "saved-{0:HHmmss}.xml");
			Assert.Equal("", Do("click Tutorial"));
		}

		GuiControl Control(Func<GuiControl, bool> match) { return GUI.Controls.LastOrDefault(c => match(c)); }
		string Message { get { GuiControl c = Control(m => m.owner == "TheatreTutorialHandler" && m.kind == "Label"); return c == null ? null : c.text; } }
		GuiControl Next { get { return Control(c => c.style == "next"); } }
		GuiControl Use { get { return Control(c => c.kind == "Button" && c.text == "Use"); } }
		bool Mediating { get { return Control(c => c.text == "Don't intervene" && c.kind == "Button") != null; } }

		static string Text(string key, params object[] args) { return string.Format(Local.STR[key], args); }

		/// <summary>Drags a role card of the round (mouse down on it, up over the actor).</summary>
		void Drag(ROLETYPETHEATRE role, Actor actor, bool free = true) {
			GuiControl card = Control(c => c.kind == "Button" && c.image == "Theatre/RoleTextures/Roles/" + role.ToString().ToLower() + "_default" && c.rect.y < 250 == free);
			Vector3 to = Camera.main.WorldToScreenPoint(actor.GetComponent<Collider>().bounds.center);
			Do(string.Format("mouse {0} {1}", card.rect.center.x, 768 - card.rect.center.y), "down", string.Format("mouse {0} {1}", to.x, to.y), "up");
		}

		/// <summary>Picks an action card and clicks its actors on the stage.</summary>
		void Choose(string action, params Actor[] targets) {
			Do("click " + action, "frames 30");
			foreach (Actor a in targets) {
				Vector3 p = Camera.main.WorldToScreenPoint(a.GetComponent<Collider>().bounds.center);
				Do(string.Format("clickat {0} {1}", p.x, p.y), "frames 40");
			}
		}

		/// <summary>The rounds' roles; the last, in the order the tutorial asks to cast them: the first to the first actor on the stage, ...</summary>
		List<List<ROLETYPETHEATRE>> RolesHistory { get { return TGM.GetComponent<TheatreRoleHandler>().RolesHistory; } }
		List<ROLETYPETHEATRE> RoundRoles { get { return RolesHistory.Last(); } }
		int cast;	// the rounds cast so far

		/// <summary>Goes on as the tutorial asks (ok, the guide's bar, its casting, its action) until the condition, noting each of its messages.</summary>
		void Until(Func<bool> condition) {
			for (int i = 0; i < 3000 && !condition(); i++) {
				if (Message != null && (messages.Count == 0 || messages.Last() != Message)) messages.Add(Message);
				if (Control(c => c.kind == "Button" && c.style == "gamestate" && c.enabled) != null) Do("click gamestate");
				else if (Control(c => c.kind == "Button" && c.text == "OK" && c.enabled) != null) Do("click OK");
				else if (Next != null && RolesHistory.Count > cast) {
					cast++;
					foreach (Actor actor in Actors.Where(a => !a.FlippedOut)) Drag(RoundRoles[actor.Position], actor);
					Do("frames 30", "click next");
				} else if (Mediating) {
					Choose("Talk to one actor", RoundActor);
					Do("click Use");
				} else Do("frames 10");
			}
			Assert.True(condition(), "the tutorial did not get there");
		}

		// ------------------------------------------------------------------ the jobs

		[Fact]
		public void TheTutorialPlaysFromItsIntroductionThroughTheRehearsalsAndPerformancesToItsEndAndTheHub() {
			StartTutorial();
			Until(() => Message != null);
			string introduction = Message;
			Do("frames 300");
			Assert.Equal(introduction, Message);
			Until(() => Application.loadedLevelName == "Hub");

			string[] expected = {
				Text(TheatreStrings.tutorialIntroduction), Text(TheatreStrings.tutorialActorsIntroduction),
				Text(TheatreStrings.GetTutorialActorIntroduction(NPCPERSONALITYTHEATRE.Collaborative), "Anna"),
				Text(TheatreStrings.GetTutorialActorAssignmentReaction(NPCPERSONALITYTHEATRE.Acommodation), "Maria"),
				Text(TheatreStrings.GetTutorialActorExperience(NPCPERSONALITYTHEATRE.Collaborative), "Anna"),
				Text(TheatreStrings.GetTutorialExternalEvent(1), "Maria and Peter"),
				Text(TheatreStrings.GetTutorialActorIntroduction(NPCPERSONALITYTHEATRE.Acommodation), "Maria"),
				Text(TheatreStrings.tutorialFlipOut),
				Text(TheatreStrings.GetTutorialPerformanceIntroduction(1)),
				Text(TheatreStrings.GetTutorialPerformanceResult(1), "Anna", "Victim"),
				Text(TheatreStrings.tutorialNoExternalEvent),
				Text(TheatreStrings.GetTutorialActorIntroduction(NPCPERSONALITYTHEATRE.Competitive), "Peter"),
				Text(TheatreStrings.GetTutorialExternalEvent(2), "Anna and Jonas"),
				Text(TheatreStrings.GetTutorialActorIntroduction(NPCPERSONALITYTHEATRE.Avoiding), "Jonas"),
				Text(TheatreStrings.GetTutorialPerformanceResult(2), "Maria", "Hero"),
				Text(TheatreStrings.tutorialEnd) };
			int next = 0;
			foreach (string message in messages)
				if (next < expected.Length && message.StartsWith(expected[next])) next++;
			Assert.True(next == expected.Length, "not shown in turn: " + (next < expected.Length ? expected[next] : ""));
			Assert.DoesNotContain(messages, m => m.Contains("_MISSING"));
		}

		[Fact]
		public void AWrongCastingOrActionIsRefusedWithTheTutorialsMessageAndTheRightOneIsAccepted() {
			StartTutorial();
			Until(() => Next != null);
			string casting = "Anna: Hero, Maria: Extra, Peter: Villain, Jonas: Victim";
			Drag(ROLETYPETHEATRE.Figurant, Cast("Anna"));
			Drag(ROLETYPETHEATRE.Hero, Cast("Maria"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Peter"));
			Drag(ROLETYPETHEATRE.Victim, Cast("Jonas"));
			Do("frames 30");
			Assert.True(Actors.All(a => a.TemporaryAssignedRole != null));
			Assert.False(Next.enabled);
			Assert.Contains(casting, Message);
			Drag(ROLETYPETHEATRE.Hero, Cast("Anna"), false);
			Drag(ROLETYPETHEATRE.Figurant, Cast("Maria"));
			Do("frames 30");
			Assert.True(Next.enabled);
			cast++;
			Do("click next");

			Until(() => Mediating);
			Choose("Don't intervene");
			Assert.False(Use.enabled);
			Do("click Cancel");
			Choose("Talk to one actor", Cast("Maria"));
			Assert.False(Use.enabled);
			Assert.Equal(Text(TheatreStrings.tutorialActionTargetObjective) + "\n\n" + Text(TheatreStrings.GetTutorialActorAction(NPCPERSONALITYTHEATRE.Collaborative), "Anna"), Message);
			Do("click Cancel");
			Choose("Talk to one actor", Cast("Anna"));
			Assert.True(Use.enabled);
			Do("click Use");
			Until(() => Message != null && Message.StartsWith(Text(TheatreStrings.GetTutorialActorActionReaction(NPCPERSONALITYTHEATRE.Collaborative), "Anna")));
			Assert.Equal(0, Cast("Anna").ConflictLevel);
			Assert.Equal(1, Cast("Anna").ConflictResSkillPoints);
			Assert.Equal(1, Cast("Maria").ConflictLevel);
		}

		[Fact]
		public void NoResultFileIsSavedAtTheEndOfATutorial() {
			StartTutorial();
			TGM.noOfRoundBeforePerformance = 1;
			TGM.noOfGameLoopsBeforeDone = 1;
			Until(() => Message == Text(TheatreStrings.tutorialEnd));
			Assert.True(Tutorial.IsTutorial);
			Until(() => Application.loadedLevelName == "Hub");
			Assert.Empty(Directory.GetFiles(temp, "saved-*"));
		}
	}
}
