using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

namespace Game.Tests {
	/// <summary>A watcher of the play that records every event it is told (the TheatreWatcher tells all its watchers).</summary>
	public class PlayRecorder : DispatchProxy {
		public readonly List<KeyValuePair<string, object[]>> Events = new List<KeyValuePair<string, object[]>>();
		public Action<string, object[]> OnEvent = (name, args) => { };
		protected override object Invoke(MethodInfo method, object[] args) {
			Events.Add(new KeyValuePair<string, object[]>(method.Name, args));
			OnEvent(method.Name, args);
			return null;
		}
		public IEnumerable<object[]> Of(string name) { return Events.Where(e => e.Key == name).Select(e => e.Value); }
	}

	public class TheatreTests : GameTest {
		PlayRecorder play;

		TheatreGameManager TGM { get { return UnityEngine.Object.FindObjectOfType<TheatreGameManager>(); } }
		List<Actor> Actors { get { return TGM.GetComponent<TheatreActorHandler>().Actors; } }
		Actor Cast(string name) { return Actors.First(a => a.ActorName == name); }

		/// <summary>Starts the theatre and picks a mode on its menu; a recorder watches the play, its saved scenario goes to the test's folder.</summary>
		void StartPlay(string mode) {
			Start("Theater");
			Do("frames 2");
			TGM.savedGamePath = Path.Combine(temp, "saved-{0:HHmmss}.xml");
			ITheatreWatcher recorder = DispatchProxy.Create<ITheatreWatcher, PlayRecorder>();
			play = (PlayRecorder)(object)recorder;
			TGM.GetComponent<TheatreWatcher>().AddWatcher(recorder);
			Assert.Equal("", Do("click " + mode));
		}

		GuiControl Control(Func<GuiControl, bool> match) { return GUI.Controls.LastOrDefault(c => match(c)); }
		bool Shown(string text) { return Control(c => c.text != null && c.text.Contains(text)) != null; }
		bool Casting { get { return Control(c => c.style == "next") != null; } }
		bool Mediating { get { return Control(c => c.text == "Don't intervene" && c.kind == "Button") != null; } }

		/// <summary>Screen point (y up) of an actor on the stage.</summary>
		Vector3 OnStage(Actor actor) { return Camera.main.WorldToScreenPoint(actor.GetComponent<Collider>().bounds.center); }

		/// <summary>Drags a role card of the round (mouse down on it, up over the actor).</summary>
		void Drag(ROLETYPETHEATRE role, Actor actor) {
			GuiControl card = Control(c => c.kind == "Button" && c.image == "Theatre/RoleTextures/Roles/" + role.ToString().ToLower() + "_default" && c.rect.y < 250);
			Vector3 to = OnStage(actor);
			Do(string.Format("mouse {0} {1}", card.rect.center.x, 768 - card.rect.center.y), "down", string.Format("mouse {0} {1}", to.x, to.y), "up");
		}

		void Next() { Do("frames 30", "click next"); }

		/// <summary>Picks an action card, clicks its actors on the stage and uses it.</summary>
		void Mediate(string action, params Actor[] targets) {
			Do("click " + action, "frames 30");
			foreach (Actor a in targets) {
				Vector3 p = OnStage(a);
				Do(string.Format("clickat {0} {1}", p.x, p.y), "frames 40");
			}
			Do("click Use");
		}

		/// <summary>Answers the play's prompts (ok, the guide's click to go on) until the condition holds.</summary>
		void Until(Func<bool> condition, int frames = 6000) {
			for (int i = 0; i < frames && !condition(); i += 10) {
				if (Control(c => c.kind == "Button" && c.style == "gamestate" && c.enabled) != null) Do("click gamestate");
				else if (Control(c => c.kind == "Button" && c.text == "OK" && c.enabled) != null) Do("click OK");
				else Do("frames 10");
			}
			Assert.True(condition(), "the play did not get there");
		}

		/// <summary>Plays on until the condition: every actor cast on a role card left that it wants (else the first left), no intervention.</summary>
		void PlayUntil(Func<bool> condition) {
			while (!condition()) {
				Until(() => Casting || Mediating || condition(), 20000);
				if (condition()) break;
				if (Mediating) { Mediate("Don't intervene"); continue; }
				foreach (Actor actor in Actors.Where(a => !a.FlippedOut && a.TemporaryAssignedRole == null)) {
					List<RoleContainer> free = TGM.GetComponent<TheatreRoleHandler>().roleObjects.Where(r => !r.hasBeenAssigned).ToList();
					Drag((free.FirstOrDefault(r => actor.CheckActorDesireRole(r)) ?? free[0]).roleType, actor);
				}
				Next();
			}
		}

		// ------------------------------------------------------------------ the jobs

		[Fact]
		public void TheMenuOffersTheFourModesWithTheActorsPoolLoaded() {
			Start("Theater");
			Do("frames 2");
			foreach (string mode in new[] { "Tutorial", "Script 1", "Script 2", "Adaptation" })
				Assert.NotNull(Control(c => c.kind == "Button" && c.text == mode && c.enabled));
			List<ActorSetup> pool = TGM.GetComponent<TheatreRandomGenerator>()._actorsPool;
			Assert.Equal(8, pool.Count);
			Assert.Equal(XML().LoadActorsPool("data/theatre/theatre-actorspool.xml").Select(a => a.name), pool.Select(a => a.name));
		}

		[Fact]
		public void AMissingPoolShowsTheErrorBoxAndTheDefaultActorsStay() {
			Start("Theater");
			UnityEngine.Object.FindObjectOfType<TheatreSetupHandler>().xmlFileActorsPool = "data/theatre/missing.xml";
			Do("frames 2");
			Assert.True(Shown("The actors' pool (data/theatre/missing.xml) could not be read"));
			Assert.Null(Control(c => c.text == "Script 1" && c.enabled));
			Assert.Equal(new[] { "Anna", "Peter", "Maria", "Jonas" }, TGM.GetComponent<TheatreRandomGenerator>()._actorsPool.Select(a => a.name));
			Do("click OK");
			Assert.NotNull(Control(c => c.text == "Script 1" && c.enabled));
		}

		[Fact]
		public void ScriptOneIsPlayedRoundByRoundFromTheMenuToTheLastBowAndTheHub() {
			StartPlay("Script 1");
			TheatreXMLHandler script = XML();
			script.LoadFullXML("data/theatre/theatre-script1.xml");
			Do("frames 5");
			Assert.Equal(script.Actors.Select(a => a.name), Actors.Select(a => a.ActorName));
			Until(() => Shown("In this play you have these objectives"));
			Assert.True(Shown("Lower the conflict of three actors with one action (0/1). (worth 3 points)"));
			Assert.True(Shown("Talk to a furious actor until the conflict is no higher than the shield (0/1). (worth 3 points)"));

			PlayUntil(() => Application.loadedLevelName == "Hub");
			List<string> events = play.Events.Select(e => e.Key).Where(e => e != "ActorGainActing" && e != "ExternalEventTo" && e != "GrantRoleTo" && e != "SpreadConflict" && e != "FlipOut" && e != "ShieldGain" && e != "ReturnFromFlipOut").ToList();
			string round = "BeginRehearsal RolesGenerated PlayerRolesAttribution PlayerActionOnActors ";
			string loop = "BeginRound " + round + "BeginRehearsal ExternalEvent RolesGenerated PlayerRolesAttribution PlayerActionOnActors "
				+ "BeginRehearsal ExternalEvent RolesGenerated PlayerRolesAttribution PlayerActionOnActors BeginPerformance FavouriteActor PerformanceEnd ";
			Assert.Equal(("CharactersGenerated GameLoaded " + loop + loop + loop + "GameEnd").Split(' '),
				events.Where(e => e != "ActorsConflictResolution" && e != "ObjectiveDone").ToList());
			Assert.Equal(3 * 3, play.Of("RolesGenerated").Count());
		}

		[Fact]
		public void ScriptTwoGivesItsRoleSetsAndEventsInOrderAndSavesThePlayedScenario() {
			StartPlay("Script 2");
			Do("frames 5");
			List<Actor> cast = Actors;
			PlayUntil(() => Application.loadedLevelName == "Hub");
			TheatreXMLHandler script = XML(), saved = XML();
			script.LoadFullXML("data/theatre/theatre-script2.xml");
			saved.LoadFullXML(Directory.GetFiles(temp, "saved-*.xml").Single());
			Assert.Equal(script.Actors.Select(a => a.name + a.maxConflictLevel + a.personality), saved.Actors.Select(a => a.name + a.maxConflictLevel + a.personality));
			for (int i = 0; i < 9; i++) {
				List<ROLETYPETHEATRE> expected = Take(script.PreLoadRoles(null), script.GetGeneratedRoles);
				Assert.Equal(expected, (ROLETYPETHEATRE[])play.Of("RolesGenerated").ElementAt(i)[0]);
				Assert.Equal(expected, Take(saved.PreLoadRoles(null), saved.GetGeneratedRoles));
			}
			foreach (object[] e in play.Of("ExternalEvent")) {
				ExternalEvent expected = Take(script.PreLoadExternalEvent(cast, 1, 2), script.GetExternalEvent);
				Assert.Equal(expected.Targets.Select(a => a.ActorName), ((Actor[])e[0]).Select(a => a.ActorName));
				Assert.Equal(expected.StoryID, Take(saved.PreLoadExternalEvent(cast, 1, 2), saved.GetExternalEvent).StoryID);
			}
			Assert.Equal(6, play.Of("ExternalEvent").Count());
		}

		static TheatreXMLHandler XML() { return new GameObject("xml").AddComponent<TheatreXMLHandler>(); }

		static T Take<T>(System.Collections.IEnumerator preload, Func<T> get) { while (preload.MoveNext()) { } return get(); }

		[Fact]
		public void CastingPleasesWithAWantedRoleUpsetsWithAnUnwantedOneAndSpreadsConflict() {
			StartPlay("Script 1");
			Until(() => Casting);
			Drag(ROLETYPETHEATRE.Hero, Cast("Anna"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Maria"));
			Drag(ROLETYPETHEATRE.Victim, Cast("Jonas"));
			Assert.False(Control(c => c.style == "next").enabled);
			Drag(ROLETYPETHEATRE.Figurant, Cast("Peter"));
			Next();
			Until(() => Mediating);
			Assert.Equal(1, Cast("Anna").ConflictLevel);
			Assert.True(Cast("Anna").HappyWithRole);
			Assert.Equal(3, Cast("Peter").ConflictLevel);
			Assert.Equal(2, Cast("Maria").ConflictLevel);
			Assert.Contains("[TLogger]Peter spread 1 conflict to Maria", Log);
			Assert.False(Cast("Peter").HappyWithRole);
		}

		[Fact]
		public void AnActorPastTheLimitFlipsOutLeavesAndComesBackAfterTheNextPerformance() {
			StartPlay("Script 1");
			Until(() => Casting);
			Drag(ROLETYPETHEATRE.Hero, Cast("Anna"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Maria"));
			Drag(ROLETYPETHEATRE.Victim, Cast("Jonas"));
			Drag(ROLETYPETHEATRE.Figurant, Cast("Peter"));
			Next();
			Until(() => Mediating);
			Mediate("Don't intervene");
			Until(() => Casting);
			Assert.Equal(4, Cast("Peter").ConflictLevel);
			Drag(ROLETYPETHEATRE.Figurant, Cast("Peter"));
			PlayUntil(() => Cast("Peter").FlippedOut);
			Until(() => Mediating);
			Assert.Equal(new Vector3(0, -10, -10), Cast("Peter").transform.position);
			Assert.Equal(Cast("Peter"), play.Of("FlipOut").Single()[0]);
			PlayUntil(() => !Cast("Peter").FlippedOut);
			Assert.Equal(3, Cast("Peter").ConflictLevel);
			Assert.Equal(2, play.Of("BeginRound").Count());
		}

		[Fact]
		public void TalkingToAnActorLowersTheConflictByThePersonalityAndGivesAShield() {
			StartPlay("Script 1");
			Until(() => Casting);
			Drag(ROLETYPETHEATRE.Hero, Cast("Anna"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Maria"));
			Drag(ROLETYPETHEATRE.Victim, Cast("Jonas"));
			Drag(ROLETYPETHEATRE.Figurant, Cast("Peter"));
			Next();
			Until(() => Mediating);
			foreach (string card in new[] { "Talk to one actor", "Talk to two actors", "Talk to a group" })
				Assert.NotNull(Control(c => c.kind == "Button" && c.text == card));
			Mediate("Talk to one actor", Cast("Peter"));
			Until(() => play.Of("ShieldGain").Any());
			Assert.Equal(0, Cast("Peter").ConflictLevel);
			Assert.Equal(1, Cast("Peter").ConflictResSkillPoints);
			Assert.Equal(2, Cast("Maria").ConflictLevel);
		}

		[Fact]
		public void WithoutInterventionActorsWhoseShieldHoldsSolveTheirConflictAndTheObjectiveIsDone() {
			StartPlay("Script 2");
			Until(() => Casting);
			Drag(ROLETYPETHEATRE.Victim, Cast("Lena"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Sofia"));
			Drag(ROLETYPETHEATRE.Hero, Cast("Emil"));
			Drag(ROLETYPETHEATRE.Figurant, Cast("Oscar"));
			Next();
			Until(() => Mediating);
			Assert.Null(Control(c => c.image == "Theatre/GUI/objectiveDone"));
			Mediate("Don't intervene");
			Until(() => play.Of("ActorsConflictResolution").Any());
			Do("frames 2");
			Assert.Equal(0, Cast("Lena").ConflictLevel);
			Assert.Equal(0, Cast("Sofia").ConflictLevel);
			Assert.Equal(1, Cast("Oscar").ConflictLevel);
			Assert.Equal(MICROOBJECTIVESTATE.Done, MicroObjectiveHandler.instance.ChosenMediationObjective.objectiveAchieved);
			Assert.Contains("[TLogger]Objective MediationObj_DontInterveneAll done.", Log);
			Assert.NotNull(Control(c => c.image == "Theatre/GUI/objectiveDone"));
			Assert.Equal(3, TGM.GetComponent<TheatreAdaptationHandler>().GetObjectivesAchievedPoints());
		}

		[Fact]
		public void AnExternalEventTellsItsStoryAndRaisesTheConflictOfItsActors() {
			StartPlay("Script 1");
			Dictionary<string, int> before = null;
			PlayUntil(() => Shown("Anna, Peter and Jonas got stuck in the rain on the way to the theatre."));
			before = Actors.ToDictionary(a => a.ActorName, a => a.ConflictLevel);
			Until(() => Casting);
			Assert.Equal(new[] { before["Anna"] + 1, before["Peter"] + 1, before["Maria"], before["Jonas"] + 1 }, Actors.Select(a => a.ConflictLevel));
			Assert.Equal(new[] { "Anna", "Peter", "Jonas" }, play.Of("ExternalEventTo").Select(e => ((Actor)e[0]).ActorName));
		}

		[Fact]
		public void ThePerformanceScoresTheActingOfTheActorsOnStageFillsTheStarsAndFavoursTheBestActor() {
			StartPlay("Script 1");
			int expected = -1, favouriteXP = -1;
			play.OnEvent = (name, args) => {
				if (name == "FavouriteActor") favouriteXP = ((Actor)args[0]).ExperiencePoints;
				if (name == "PerformanceEnd" && expected < 0)
					expected = Actors.Where(a => !a.FlippedOut).Sum(a => a.ExperiencePoints) + TGM.GetComponent<TheatreAdaptationHandler>().GetObjectivesAchievedPoints();
			};
			PlayUntil(() => play.Of("PerformanceEnd").Any());
			Assert.Equal(Actors.Where(a => !a.FlippedOut).Max(a => a.ExperiencePoints), favouriteXP);
			int score = (int)play.Of("PerformanceEnd").First()[0];
			Assert.True(score > 0);
			Assert.Equal(expected, score);
			Until(() => play.Of("BeginRound").Count() == 2);
			int[] goals = { 4, 8, 12, 16, 22 };
			Assert.Equal(goals.Select(g => g <= score), goals.Select(g => Control(c => c.text == g.ToString() && c.image == "Theatre/GUI/star").enabled));
		}

		[Fact]
		public void ThePlayIsLoggedInTheDataCollectionFileAndTheConsole() {
			StartPlay("Script 1");
			PlayUntil(() => play.Of("ActorGainActing").Any());
			string file = new DirectoryInfo("MyDreamTheatre-Logs").GetFiles("MDT-*.txt").OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
			string[] lines;
			using (FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) lines = new StreamReader(f).ReadToEnd().Split('\n');
			Assert.Contains("[MDT] Begin Round 1.", lines.Select(l => l.TrimEnd()));
			Assert.Contains(lines, l => l.StartsWith("[MDT] Player assignments:") && l.Contains("Anna-> Hero |"));
			Assert.Contains(lines, l => l.StartsWith("[MDT] Anna therm: 4 Pers: Collaborative Gen: Female Prefs: Hero"));
			Assert.Contains("[TLogger]Game Loaded!", Log);
			Assert.Contains(Engine.Log, l => l.StartsWith("[TLogger]Player assignments: "));
		}

		[Fact]
		public void TheMKeyMutesAndUnmutesTheTheatre() {
			StartPlay("Script 1");
			AudioSource[] sounds = GameObject.Find("TheatreSoundEmitter").GetComponents<AudioSource>();
			Assert.Equal(5, sounds.Length);
			Do("key M", "frames 1");
			Assert.All(sounds, s => Assert.True(s.mute));
			Do("key M", "frames 1");
			Assert.All(sounds, s => Assert.False(s.mute));
		}
	}
}
