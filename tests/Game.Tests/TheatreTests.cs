using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

namespace Game.Tests {
	public class TheatreTests : GameTest {
		TheatreGameManager TGM { get { return UnityEngine.Object.FindObjectOfType<TheatreGameManager>(); } }
		List<Actor> Actors { get { return TGM.GetComponent<TheatreActorHandler>().Actors; } }
		Actor Cast(string name) { return Actors.First(a => a.ActorName == name); }

		/// <summary>Starts the theatre and picks a mode on its menu; the play's saved scenario goes to the test's folder.</summary>
		void StartPlay(string mode) {
			Start("Theater");
			Do("frames 2");
			TGM.savedGamePath = Path.Combine(temp, "saved-{0:HHmmss}.xml");
			Assert.Equal("", Do("click " + mode));
		}

		GuiControl Control(Func<GuiControl, bool> match) { return GUI.Controls.LastOrDefault(c => match(c)); }
		bool Enabled(string style) { return Control(c => c.kind == "Button" && c.style == style && c.enabled) != null; }
		string Guide { get { GuiControl g = Control(c => c.style == "gamestate" || c.image == "Theatre/GUI/gameState"); return g == null ? null : g.text; } }

		/// <summary>Screen point (y up) of an actor on the stage.</summary>
		Vector3 OnStage(Actor actor) { return Camera.main.WorldToScreenPoint(actor.GetComponent<Collider>().bounds.center); }

		/// <summary>Drags a role card of the round onto an actor on the stage.</summary>
		void Drag(ROLETYPETHEATRE role, Actor actor) {
			GuiControl card = Control(c => c.kind == "Button" && c.image == "Theatre/RoleTextures/Roles/" + role.ToString().ToLower() + "_default" && c.rect.y > 100 && c.rect.y < 250);
			Vector3 to = OnStage(actor);
			Do(string.Format("mouse {0} {1}", card.rect.center.x, 768 - card.rect.center.y), "down", string.Format("mouse {0} {1}", to.x, to.y), "up");
		}

		/// <summary>Answers the play's prompts (ok, the guide's click to go on) until the condition holds.</summary>
		void Until(Func<bool> condition, int frames = 6000) {
			for (int i = 0; i < frames && !condition(); i += 10) {
				if (Enabled("gamestate")) Do("click gamestate");
				else if (Control(c => c.kind == "Button" && c.text == "OK" && c.enabled) != null) Do("click OK");
				else Do("frames 10");
			}
			Assert.True(condition(), "the play did not get there; guide: " + Guide);
		}

		bool Casting { get { return Control(c => c.style == "next") != null; } }
		bool Mediating { get { return Control(c => c.text == "Don't intervene" && c.kind == "Button") != null; } }

		/// <summary>Casts every actor still without a role: on a role card left that the actor wants, else on the first left.</summary>
		void CastAll() {
			foreach (Actor actor in Actors.Where(a => !a.FlippedOut && a.TemporaryAssignedRole == null)) {
				List<RoleContainer> free = TGM.GetComponent<TheatreRoleHandler>().roleObjects.Where(r => !r.hasBeenAssigned).ToList();
				Drag((free.FirstOrDefault(r => actor.CheckActorDesireRole(r)) ?? free[0]).roleType, actor);
			}
			Do("frames 30", "click next");
		}

		void Mediate(string action, params Actor[] targets) {
			Do("click " + action, "frames 30");
			foreach (Actor a in targets) {
				Vector3 p = OnStage(a);
				Do(string.Format("clickat {0} {1}", p.x, p.y), "frames 40");
			}
			Do("click Use");
		}

		/// <summary>Plays the rest of the game: every actor cast, no intervention, until the Hub.</summary>
		void PlayToTheEnd() {
			for (int round = 0; round < 20 && Application.loadedLevelName == "Theater"; round++) {
				Until(() => Casting || Mediating || Application.loadedLevelName != "Theater", 20000);
				if (Casting) CastAll();
				else if (Mediating) Mediate("Don't intervene");
			}
		}

		[Fact]
		public void ScriptOnePlaysFromTheMenuToTheLastBowAndBackToTheHub() {
			StartPlay("Script 1");
			PlayToTheEnd();
			File.WriteAllText("/tmp/theatre-log.txt", Log + "\nFRAME " + Time.frameCount);
			Assert.Equal("Hub", Application.loadedLevelName);
		}
	}
}
