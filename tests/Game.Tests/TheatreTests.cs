/*
 * Drives the theatre scene through its GUI and through direct calls, and checks menus, casting,
 * mediation, flip-outs, performances, logging, XML and objective rules. StartPlay attaches a
 * PlayRecorder proxy to the TheatreWatcher, so event tests depend on it running first and read the
 * shared `play` field. Until answers prompts while waiting for a condition, and PlayUntil builds
 * on it to play whole rounds without intervening. The later tests skip the menu: Make creates
 * actors through the actor handler and calls the rule methods directly.
 */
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
		/// <summary>
		/// One entry per call on the proxied watcher, in call order: the method's name and the
		/// argument array the proxy received.
		/// </summary>
		public readonly List<KeyValuePair<string, object[]>> Events = new List<KeyValuePair<string, object[]>>();
		/// <summary>
		/// Starts as a no-op so Invoke can call it unconditionally; tests replace it to read game
		/// state at the moment an event arrives.
		/// </summary>
		public Action<string, object[]> OnEvent = (name, args) => { };
		/// <summary>
		/// Records the call before running OnEvent, so a handler already finds the current event in
		/// Events; null is returned for every call.
		/// </summary>
		protected override object Invoke(MethodInfo method, object[] args) {
			Events.Add(new KeyValuePair<string, object[]>(method.Name, args));
			OnEvent(method.Name, args);
			return null;
		}
		/// <summary>
		/// Arguments of each recorded call with that name, in order; for example
		/// Of("BeginRound").Count() is the number of rounds begun so far.
		/// </summary>
		public IEnumerable<object[]> Of(string name) { return Events.Where(e => e.Key == name).Select(e => e.Value); }
	}

	public class TheatreTests : GameTest {
		/// <summary>
		/// Set by StartPlay; stays null in tests that never call it.
		/// </summary>
		PlayRecorder play;

		/// <summary>
		/// Looked up on every access, so it follows scene changes; null before Start.
		/// </summary>
		TheatreGameManager TGM { get { return UnityEngine.Object.FindObjectOfType<TheatreGameManager>(); } }
		List<Actor> Actors { get { return TGM.GetComponent<TheatreActorHandler>().Actors; } }
		/// <summary>
		/// First throws if no actor has that name.
		/// </summary>
		Actor Cast(string name) { return Actors.First(a => a.ActorName == name); }

		/// <summary>Starts the theatre and picks a mode on its menu; a recorder watches the play, its saved scenario goes to the test's folder.</summary>
		void StartPlay(string mode) {
			Start("Theater");
			Do("frames 2");
			// The test that reads the saved scenario finds it by the pattern saved-*.xml in the
			// test folder.
			TGM.savedGamePath = Path.Combine(temp, "saved-{0:HHmmss}.xml");
			// The proxy implements ITheatreWatcher and derives from PlayRecorder, so the next line
			// can cast it through object to reach Events.
			ITheatreWatcher recorder = DispatchProxy.Create<ITheatreWatcher, PlayRecorder>();
			play = (PlayRecorder)(object)recorder;
			// Added before the mode is clicked, so the loading events (CharactersGenerated,
			// GameLoaded) are recorded too.
			TGM.GetComponent<TheatreWatcher>().AddWatcher(recorder);
			// The click is expected to return an empty string.
			Assert.Equal("", Do("click " + mode));
		}

		/// <summary>
		/// Takes the last matching control, or null if none matches.
		/// </summary>
		GuiControl Control(Func<GuiControl, bool> match) { return GUI.Controls.LastOrDefault(c => match(c)); }
		bool Shown(string text) { return Control(c => c.text != null && c.text.Contains(text)) != null; }
		/// <summary>
		/// True while a control styled "next" exists, which is how the tests recognise the casting
		/// phase.
		/// </summary>
		bool Casting { get { return Control(c => c.style == "next") != null; } }
		/// <summary>
		/// The "Don't intervene" button marks the mediation phase.
		/// </summary>
		bool Mediating { get { return Control(c => c.text == "Don't intervene" && c.kind == "Button") != null; } }

		/// <summary>Screen point (y up) of an actor on the stage.</summary>
		Vector3 OnStage(Actor actor) { return Camera.main.WorldToScreenPoint(actor.GetComponent<Collider>().bounds.center); }

		/// <summary>Drags a role card of the round (mouse down on it, up over the actor).</summary>
		void Drag(ROLETYPETHEATRE role, Actor actor) {
			// Finds the card by its image path built from the lower-cased role, e.g. Hero gives
			// ".../Roles/hero_default"; rect.y < 250 keeps only cards near the top of the GUI.
			GuiControl card = Control(c => c.kind == "Button" && c.image == "Theatre/RoleTextures/Roles/" + role.ToString().ToLower() + "_default" && c.rect.y < 250);
			Vector3 to = OnStage(actor);
			// GUI rects count y from the top and OnStage from the bottom, so 768 minus y converts;
			// a card centred at y 100 is pressed at mouse y 668.
			Do(string.Format("mouse {0} {1}", card.rect.center.x, 768 - card.rect.center.y), "down", string.Format("mouse {0} {1}", to.x, to.y), "up");
		}

		/// <summary>
		/// Waits 30 frames so the button is there before clicking.
		/// </summary>
		void Next() { Do("frames 30", "click next"); }

		/// <summary>Script 1 up to its first mediation: Anna the hero, Maria the villain, Jonas the victim, Peter the extra.</summary>
		void CastTheFirstRoundOfScriptOne() {
			StartPlay("Script 1");
			Until(() => Casting);
			Drag(ROLETYPETHEATRE.Hero, Cast("Anna"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Maria"));
			Drag(ROLETYPETHEATRE.Victim, Cast("Jonas"));
			Drag(ROLETYPETHEATRE.Figurant, Cast("Peter"));
			Next();
			// Returns with the mediation panel open, ready for Mediate.
			Until(() => Mediating);
		}

		/// <summary>Picks an action card, clicks its actors on the stage and uses it.</summary>
		void Mediate(string action, params Actor[] targets) {
			// The card is clicked first and given 30 frames before its targets are picked.
			Do("click " + action, "frames 30");
			foreach (Actor a in targets) {
				Vector3 p = OnStage(a);
				// Each target gets 40 frames, so the selection registers before the next click.
				Do(string.Format("clickat {0} {1}", p.x, p.y), "frames 40");
			}
			Do("click Use");
		}

		/// <summary>Answers the play's prompts (ok, the guide's click to go on) until the condition holds.</summary>
		void Until(Func<bool> condition, int frames = 6000) {
			// The counter adds 10 per pass whether it clicked or waited, so 6000 allows 600
			// passes; prompts are tried in the order gamestate, achievementTop, OK.
			for (int i = 0; i < frames && !condition(); i += 10) {
				if (Control(c => c.kind == "Button" && c.style == "gamestate" && c.enabled) != null) Do("click gamestate");
				else if (Control(c => c.kind == "Button" && c.style == "achievementTop" && c.enabled) != null) Do("click achievementTop");
				else if (Control(c => c.kind == "Button" && c.text == "OK" && c.enabled) != null) Do("click OK");
				else Do("frames 10");
			}
			// Fails with a message when the budget runs out before the condition holds.
			Assert.True(condition(), "the play did not get there");
		}

		/// <summary>Plays on until the condition: every actor cast on a role card left that it wants (else the first left), no intervention.</summary>
		void PlayUntil(Func<bool> condition) {
			while (!condition()) {
				// A larger budget (2000 passes) because a round can involve long animations.
				Until(() => Casting || Mediating || condition(), 20000);
				// Checked before mediating or casting, so a goal reached mid-round stops at once.
				if (condition()) break;
				if (Mediating) { Mediate("Don't intervene"); continue; }
				// Only actors still on stage and without a card this round get one.
				foreach (Actor actor in Actors.Where(a => !a.FlippedOut && a.TemporaryAssignedRole == null)) {
					// Recomputed for each actor because every Drag takes a card out of the free
					// list.
					List<RoleContainer> free = TGM.GetComponent<TheatreRoleHandler>().roleObjects.Where(r => !r.hasBeenAssigned).ToList();
					// Prefers the first free card the actor desires, else the first free card;
					// e.g. an actor wanting Villain gets Villain if it is still free.
					Drag((free.FirstOrDefault(r => actor.CheckActorDesireRole(r)) ?? free[0]).roleType, actor);
				}
				// Ends the casting once every listed actor has a card.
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
			// The pool file is expected to hold eight actors, in the same order as a fresh handler
			// reads them.
			Assert.Equal(8, pool.Count);
			Assert.Equal(XML().LoadActorsPool("data/theatre/theatre-actorspool.xml").Select(a => a.name), pool.Select(a => a.name));
		}

		[Fact]
		public void AMissingPoolShowsTheErrorBoxAndTheDefaultActorsStay() {
			Start("Theater");
			// Set after Start but before any frame runs, so the pool is loaded from the missing
			// file.
			UnityEngine.Object.FindObjectOfType<TheatreSetupHandler>().xmlFileActorsPool = "data/theatre/missing.xml";
			Do("frames 2");
			Assert.True(Shown("The actors' pool (data/theatre/missing.xml) could not be read"));
			// The modes stay disabled while the error box is shown and come back after OK.
			Assert.Null(Control(c => c.text == "Script 1" && c.enabled));
			// The four default actors remain in the pool.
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
			// The stage holds the script's actors in the script's order.
			Assert.Equal(script.Actors.Select(a => a.name), Actors.Select(a => a.ActorName));
			Until(() => Shown("In this play you have these objectives"));
			Assert.True(Shown("Lower the conflict of three actors with one action (0/1). (worth 3 points)"));
			Assert.True(Shown("Talk to a furious actor until the conflict is no higher than the shield (0/1). (worth 3 points)"));

			PlayUntil(() => Application.loadedLevelName == "Hub");
			// Each loop is one BeginRound, a plain rehearsal, two rehearsals with an external
			// event and a performance: 1 + 5 + 6 + 6 + 2 = 20 names, so three loops plus three
			// outer names make 63.
			string round = "BeginRehearsal RolesGenerated PlayerRolesAttribution PlayerActionOnActors ";
			string withEvent = "BeginRehearsal ExternalEvent RolesGenerated PlayerRolesAttribution PlayerActionOnActors ";
			string loop = "BeginRound " + round + withEvent + withEvent + "BeginPerformance PerformanceEnd ";
			string[] expected = ("CharactersGenerated GameLoaded " + loop + loop + loop + "GameEnd").Split(' ');
			// Filters out every other event name (FlipOut, ShieldGain and so on) so only the order
			// of these names is compared.
			Assert.Equal(expected, play.Events.Select(e => e.Key).Where(e => expected.Contains(e)));
		}

		[Fact]
		public void ScriptTwoGivesItsRoleSetsAndEventsInOrderAndSavesThePlayedScenario() {
			StartPlay("Script 2");
			Do("frames 5");
			// Captured before play so the indexes in ExternalEvent elements can be mapped to
			// names.
			string[] cast = Actors.Select(a => a.ActorName).ToArray();
			PlayUntil(() => Application.loadedLevelName == "Hub");
			// Single fails unless exactly one scenario was saved.
			string script = "data/theatre/theatre-script2.xml", saved = Directory.GetFiles(temp, "saved-*.xml").Single();
			// Each RolesGenerated event's first argument is a role array, joined with spaces to
			// match an element's text from Elements.
			Assert.Equal(Elements(script, "RoleSet"), play.Of("RolesGenerated").Select(e => string.Join(" ", (ROLETYPETHEATRE[])e[0])));
			// The first value of each ExternalEvent element is skipped; the rest are actor indexes
			// mapped through cast, e.g. "x 0 2" gives the first and third names.
			Assert.Equal(Elements(script, "ExternalEvent").Select(e => e.Split(' ').Skip(1).Select(p => cast[int.Parse(p)])),
				play.Of("ExternalEvent").Select(e => ((Actor[])e[0]).Select(a => a.ActorName)));
			// The saved scenario must repeat the script's actors, role sets and events.
			foreach (string part in new[] { "Actor", "RoleSet", "ExternalEvent" })
				Assert.Equal(Elements(script, part), Elements(saved, part));
		}

		/// <summary>Each element of that name in a theatre XML file, as its attributes' values and its inner elements' values.</summary>
		static IEnumerable<string> Elements(string file, string name) {
			// Joins an element's own attribute values, except actorID, with those of all its
			// descendants in document order; <RoleSet><Role t="Hero"/><Role
			// t="Villain"/></RoleSet> gives "Hero Villain".
			return System.Xml.Linq.XDocument.Load(file).Descendants().Where(e => e.Name.LocalName == name)
				.Select(e => string.Join(" ", e.Attributes().Where(a => a.Name != "actorID").Concat(e.Descendants().SelectMany(d => d.Attributes())).Select(a => a.Value)));
		}

		/// <summary>
		/// A new GameObject per call, so each handler starts without a loaded script.
		/// </summary>
		static TheatreXMLHandler XML() { return new GameObject("xml").AddComponent<TheatreXMLHandler>(); }

		/// <summary>
		/// Runs the coroutine to its end within the call, then reads the result it left behind.
		/// </summary>
		static T Take<T>(System.Collections.IEnumerator preload, Func<T> get) { while (preload.MoveNext()) { } return get(); }

		[Fact]
		public void CastingPleasesWithAWantedRoleUpsetsWithAnUnwantedOneAndSpreadsConflict() {
			StartPlay("Script 1");
			Until(() => Casting);
			Drag(ROLETYPETHEATRE.Hero, Cast("Anna"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Maria"));
			Drag(ROLETYPETHEATRE.Victim, Cast("Jonas"));
			// Next stays disabled while one of the four cards is unassigned.
			Assert.False(Control(c => c.style == "next").enabled);
			Drag(ROLETYPETHEATRE.Figurant, Cast("Peter"));
			Next();
			Until(() => Mediating);
			// Anna got her wanted role and ends at 1; Peter, given an unwanted Figurant card,
			// reaches 3 and spreads 1 to Maria.
			Assert.Equal(1, Cast("Anna").ConflictLevel);
			Assert.True(Cast("Anna").HappyWithRole);
			Assert.Equal(3, Cast("Peter").ConflictLevel);
			Assert.Equal(2, Cast("Maria").ConflictLevel);
			Assert.Contains("[TLogger]Peter spread 1 conflict to Maria", Log);
			Assert.False(Cast("Peter").HappyWithRole);
		}

		[Fact]
		public void SwappingAHeldCastCardWithAnotherGivesEachActorTheOthersRoleAndAFreeCardTheActorAlone() {
			StartPlay("Script 1");
			Until(() => Casting);
			Drag(ROLETYPETHEATRE.Hero, Cast("Anna"));
			Drag(ROLETYPETHEATRE.Villain, Cast("Maria"));
			TheatreRoleHandler roles = TGM.GetComponent<TheatreRoleHandler>();
			// Finds the card by role type, taking the first match.
			Func<ROLETYPETHEATRE, RoleContainer> card = r => roles.roleObjects.First(c => c.roleType == r);
			// Presses 5 pixels inside the card's assigned position, converting its top-down y to
			// the mouse's bottom-up y.
			Action<ROLETYPETHEATRE> hold = r => Do(string.Format("mouse {0} {1}", card(r).roleAssignedPos.x + 5, 768 - card(r).roleAssignedPos.y - 5), "down");
			hold(ROLETYPETHEATRE.Hero);
			// Called directly while Hero is held, so the held card is swapped with Villain.
			roles.SwapRoles(card(ROLETYPETHEATRE.Villain));
			Assert.Same(Cast("Maria"), card(ROLETYPETHEATRE.Hero).selectedActor);
			Assert.Same(card(ROLETYPETHEATRE.Hero), Cast("Maria").TemporaryAssignedRole);
			Assert.Same(Cast("Anna"), card(ROLETYPETHEATRE.Villain).selectedActor);
			Assert.Same(card(ROLETYPETHEATRE.Villain), Cast("Anna").TemporaryAssignedRole);
			// The mouse is released before the next hold.
			Do("up");
			hold(ROLETYPETHEATRE.Villain);
			// Swapping Anna's held card with the unassigned Victim card moves her to Victim and
			// frees Villain.
			roles.SwapRoles(card(ROLETYPETHEATRE.Victim));
			Assert.False(card(ROLETYPETHEATRE.Villain).hasBeenAssigned);
			Assert.Same(Cast("Anna"), card(ROLETYPETHEATRE.Victim).selectedActor);
			Assert.Same(card(ROLETYPETHEATRE.Victim), Cast("Anna").TemporaryAssignedRole);
		}

		[Fact]
		public void AnActorPastTheLimitFlipsOutLeavesAndComesBackAfterTheNextPerformance() {
			CastTheFirstRoundOfScriptOne();
			Mediate("Don't intervene");
			Until(() => Casting);
			// Another round with an unwanted card raises Peter to 4.
			Assert.Equal(4, Cast("Peter").ConflictLevel);
			Drag(ROLETYPETHEATRE.Figurant, Cast("Peter"));
			PlayUntil(() => Cast("Peter").FlippedOut);
			Until(() => Mediating);
			// A flipped-out actor is expected at this off-stage position.
			Assert.Equal(new Vector3(0, -10, 20), Cast("Peter").transform.position);
			Assert.Equal(Cast("Peter"), play.Of("FlipOut").Single()[0]);
			PlayUntil(() => !Cast("Peter").FlippedOut);
			// Coming back leaves Peter one below the limit of 4.
			Assert.Equal(3, Cast("Peter").ConflictLevel);
			// Peter is expected back by the time the second round begins.
			Assert.Equal(2, play.Of("BeginRound").Count());
		}

		[Fact]
		public void TalkingToAnActorLowersTheConflictByThePersonalityAndGivesAShield() {
			CastTheFirstRoundOfScriptOne();
			foreach (string card in new[] { "Talk to one actor", "Talk to two actors", "Talk to a group" })
				Assert.NotNull(Control(c => c.kind == "Button" && c.text == card));
			Mediate("Talk to one actor", Cast("Peter"));
			// Waits for the ShieldGain event, which follows the talk.
			Until(() => play.Of("ShieldGain").Any());
			// Talking drops Peter from 3 to 0 and gives him one shield point; Maria, not targeted,
			// keeps 2.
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
			// Waits for the resolution event, then gives two frames so the objective icon can
			// appear.
			Until(() => play.Of("ActorsConflictResolution").Any());
			Do("frames 2");
			Assert.Equal(0, Cast("Lena").ConflictLevel);
			Assert.Equal(0, Cast("Sofia").ConflictLevel);
			// Oscar's conflict is expected to stay at 1 after the resolution, unlike Lena and
			// Sofia.
			Assert.Equal(1, Cast("Oscar").ConflictLevel);
			Assert.Equal(MICROOBJECTIVESTATE.Done, MicroObjectiveHandler.instance.ChosenMediationObjective.objectiveAchieved);
			Assert.Contains("[TLogger]Objective MediationObj_DontInterveneAll done.", Log);
			Assert.NotNull(Control(c => c.image == "Theatre/GUI/objectiveDone"));
			// The one objective achieved is worth 3 points.
			Assert.Equal(3, TGM.GetComponent<TheatreAdaptationHandler>().GetObjectivesAchievedPoints());
		}

		[Fact]
		public void AnExternalEventTellsItsStoryAndRaisesTheConflictOfItsActors() {
			StartPlay("Script 1");
			Dictionary<string, int> before = null;
			PlayUntil(() => Shown("Anna, Peter and Jonas got stuck in the rain on the way to the theatre."));
			// Snapshot taken while the story is shown, before the event raises any conflict.
			before = Actors.ToDictionary(a => a.ActorName, a => a.ConflictLevel);
			Until(() => Casting);
			// Actors are in the order Anna, Peter, Maria, Jonas; Maria is not in the event and
			// keeps her level.
			Assert.Equal(new[] { before["Anna"] + 1, before["Peter"] + 1, before["Maria"], before["Jonas"] + 1 }, Actors.Select(a => a.ConflictLevel));
			Assert.Equal(new[] { "Anna", "Peter", "Jonas" }, play.Of("ExternalEventTo").Select(e => ((Actor)e[0]).ActorName));
		}

		[Fact]
		public void ThePerformanceScoresTheActingOfTheActorsOnStageFillsTheStarsAndFavoursTheBestActor() {
			StartPlay("Script 1");
			// -1 marks values that no event has set yet.
			int expected = -1, favouriteXP = -1;
			play.OnEvent = (name, args) => {
				if (name == "FavouriteActor") favouriteXP = ((Actor)args[0]).ExperiencePoints;
				// Computed only at the first PerformanceEnd, while that performance's numbers are
				// current: experience of actors on stage plus objective points.
				if (name == "PerformanceEnd" && expected < 0)
					expected = Actors.Where(a => !a.FlippedOut).Sum(a => a.ExperiencePoints) + TGM.GetComponent<TheatreAdaptationHandler>().GetObjectivesAchievedPoints();
			};
			PlayUntil(() => play.Of("PerformanceEnd").Any());
			Assert.Equal(Actors.Where(a => !a.FlippedOut).Max(a => a.ExperiencePoints), favouriteXP);
			// The score is the first argument of PerformanceEnd.
			int score = (int)play.Of("PerformanceEnd").First()[0];
			Assert.True(score > 0);
			Assert.Equal(expected, score);
			// Waits for the next round so the stars are drawn.
			Until(() => play.Of("BeginRound").Count() == 2);
			int[] goals = { 4, 8, 12, 16, 22 };
			// A star is enabled exactly when the score reaches its goal; a score of 10 lights 4
			// and 8 only.
			Assert.Equal(goals.Select(g => g <= score), goals.Select(g => Control(c => c.text == g.ToString() && c.image == "Theatre/GUI/star").enabled));
		}

		[Fact]
		public void ThePlayIsLoggedInTheDataCollectionFileAndTheConsole() {
			StartPlay("Script 1");
			PlayUntil(() => play.Of("ActorGainActing").Any());
			// Takes the newest MDT-*.txt by write time in that folder, relative to the working
			// directory.
			string file = new DirectoryInfo("MyDreamTheatre-Logs").GetFiles("MDT-*.txt").OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
			string[] lines;
			// FileShare.ReadWrite allows opening a file another handle may still hold for writing;
			// TrimEnd in the checks drops a trailing '\r'.
			using (FileStream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) lines = new StreamReader(f).ReadToEnd().Split('\n');
			Assert.Contains("[MDT] Begin Round 1.", lines.Select(l => l.TrimEnd()));
			Assert.Contains(lines, l => l.StartsWith("[MDT] Player assignments:") && l.Contains("Anna-> Hero |"));
			Assert.Contains(lines, l => l.StartsWith("[MDT] Anna therm: 4 Pers: Collaborative Gen: Female Prefs: Hero"));
			Assert.Contains("[TLogger]Game Loaded!", Log);
			Assert.Contains(Engine.Log, l => l.StartsWith("[TLogger]Player assignments: "));
		}

		[Fact]
		public void TheMKeyMutesAndUnmutesTheTheatreAndTheBKeyUnlocksNoBadge() {
			StartPlay("Script 1");
			AudioSource[] sounds = GameObject.Find("TheatreSoundEmitter").GetComponents<AudioSource>();
			// Five sound sources are expected; each press of M must flip all of them, and a frame
			// lets the key be handled.
			Assert.Equal(5, sounds.Length);
			Do("key M", "frames 1");
			Assert.All(sounds, s => Assert.True(s.mute));
			Do("key M", "frames 1");
			Assert.All(sounds, s => Assert.False(s.mute));
			Do("key B", "frames 1");
			// B is expected to unlock no achievement.
			Assert.Empty(TGM.GetComponent<TheatreBadgeHandler>().GetUnlockedAchievements());
		}

		// ------------------------------------------------------------------ the rules the jobs rest on

		Actor Make(string name, NPCPERSONALITYTHEATRE personality, int conflict, int shield, params ROLETYPETHEATRE[] wants) {
			// Starts the scene only for the first Make in a test; later calls add actors to the
			// same scene.
			if (TGM == null) { Start("Theater"); Do("frames 1"); }
			// Every made actor has a limit of 4 and starts happy with its role.
			Actor actor = TGM.GetComponent<TheatreActorHandler>().CreateActor(new ActorSetup { name = name, personality = personality, conflictLevel = conflict, maxConflictLevel = 4,
				shieldPoints = shield, actorRoles = wants.ToList(), happyWithRole = true });
			// One frame so the new actor is set up before the test uses it.
			Do("frames 1");
			return actor;
		}

		static RoleContainer Give(Actor actor, ROLETYPETHEATRE role) {
			// The card is built outside the role handler and marked as already assigned to the
			// actor.
			RoleContainer rc = new RoleContainer(role) { hasBeenAssigned = true, selectedActor = actor };
			// Temporary assignment comes before finalizing, as in a played round.
			actor.TemporaryAssignRole(rc);
			actor.FinalizeAssignRole();
			return rc;
		}

		[Fact]
		public void TheXMLHandlerReadsWhatTheWriterWritesAndHandsOutTheScriptInTurn() {
			Start("Theater");
			string file = Path.Combine(temp, "actors.xml");
			ActorSetup actor = new ActorSetup { id = "a7", position = 3, name = "Ida", maxConflictLevel = 5, conflictLevel = 2, actingSkill = 4, shieldPoints = 1,
				personality = NPCPERSONALITYTHEATRE.Avoiding, gender = GENDER.Female, skin = SKINCOLORS.Dark, clothes = CLOTHESCOLORS.Blue, happyWithRole = false,
				actorRoles = new List<ROLETYPETHEATRE> { ROLETYPETHEATRE.Villain, ROLETYPETHEATRE.Music } };
			// Start, write, close in that order; the file is read only after closing.
			TheatreXMLWriter writer = new TheatreXMLWriter(file);
			writer.StartWriter();
			writer.WriteActors(new List<ActorSetup> { actor });
			writer.CloseWriter();
			ActorSetup read = XML().LoadActorsPool(file).Single();
			// Every public field except the role list is compared through reflection; the list is
			// compared as a sequence at 355.
			foreach (FieldInfo f in typeof(ActorSetup).GetFields().Where(f => f.FieldType != typeof(List<ROLETYPETHEATRE>)))
				Assert.Equal(f.GetValue(actor), f.GetValue(read));
			Assert.Equal(actor.actorRoles, read.actorRoles);

			TheatreXMLHandler script = XML();
			script.LoadFullXML("data/theatre/theatre-script1.xml");
			// Ten role sets requested one after another, each preload run to completion by Take.
			List<List<ROLETYPETHEATRE>> sets = Enumerable.Range(0, 10).Select(i => Take(script.PreLoadRoles(null), script.GetGeneratedRoles)).ToList();
			Assert.False(script.AreRolesPreloaded());
			Assert.Equal(new[] { ROLETYPETHEATRE.Figurant, ROLETYPETHEATRE.Hero, ROLETYPETHEATRE.Hero, ROLETYPETHEATRE.Villain }, sets[1]);
			// The tenth set handed out is expected to equal the first.
			Assert.Equal(sets[0], sets[9]);
		}

		[Fact]
		public void TheXMLHandlerRefusesFilesItCannotReadAndKeepsTheScriptItHas() {
			Start("Theater");
			TheatreXMLHandler script = XML();
			script.LoadFullXML("data/theatre/theatre-script2.xml");
			string bad = Path.Combine(temp, "bad.xml");
			Action<string> refused = text => {
				File.WriteAllText(bad, text);
				Assert.Throws<TheatreXMLHandlerException>(() => script.LoadFullXML(bad));
			};
			// A missing pool file is refused with the handler's own exception type.
			Assert.Throws<TheatreXMLHandlerException>(() => script.LoadActorsPool(Path.Combine(temp, "none.xml")));
			refused("<Config><Actors>");
			// An unknown personality and an actor position out of range are each refused.
			refused(File.ReadAllText("data/theatre/theatre-script1.xml").Replace("Avoiding", "Shy"));
			refused(File.ReadAllText("data/theatre/theatre-script1.xml").Replace("actorPosition=\"3\"", "actorPosition=\"7\""));
			refused("<Config><Actors /></Config>");
			foreach (string part in new[] { "ExternalEvents", "RolesForAssignment" })
				refused(System.Text.RegularExpressions.Regex.Replace(File.ReadAllText("data/theatre/theatre-script1.xml"), "<" + part + ">.*</" + part + ">", "", System.Text.RegularExpressions.RegexOptions.Singleline));
			// After every refusal the previously loaded Script 2 actors remain.
			Assert.Equal("Lena", script.Actors[0].name);
		}

		[Fact]
		public void APairIsEqualToAnotherWithEqualValuesAndFindsItsDictionaryEntry() {
			List<ROLETYPETHEATRE> roles = new List<ROLETYPETHEATRE>();
			Dictionary<Tuple<List<ROLETYPETHEATRE>, string>, int> d = new Dictionary<Tuple<List<ROLETYPETHEATRE>, string>, int>();
			d[new Tuple<List<ROLETYPETHEATRE>, string>(roles, "a")] = 1;
			// Tuple equality compares its items; List uses reference equality, so the same list
			// with "a" finds the entry while a new empty list at 392 does not.
			Assert.Equal(1, d[new Tuple<List<ROLETYPETHEATRE>, string>(roles, "a")]);
			Assert.False(d.ContainsKey(new Tuple<List<ROLETYPETHEATRE>, string>(roles, "b")));
			Assert.False(d.ContainsKey(new Tuple<List<ROLETYPETHEATRE>, string>(new List<ROLETYPETHEATRE>(), "a")));
		}

		[Fact]
		public void TheAdaptationMakesThePlaysObjectivesTheChosenOnesAndPending() {
			MicroObjectiveHandler objectives = MicroObjectiveHandler.instance;
			// Judging by the assertions below, the second name becomes the role objective and the
			// third the mediation objective; an empty name leaves that slot null.
			new AdaptationHandler(4, string.Empty, MediationObj_DontInterveneAll.NAME, FinalObj_ShieldAll.NAME);
			MicroObjective dontIntervene = objectives.ChosenMediationObjective;
			Dictionary<Actor, int> twoSolved = new Dictionary<Actor, int> { { Make("A", NPCPERSONALITYTHEATRE.Avoiding, 0, 0), 1 }, { Make("B", NPCPERSONALITYTHEATRE.Avoiding, 0, 0), 1 } };
			objectives.CheckMediationObjective(twoSolved);
			Assert.Equal(MICROOBJECTIVESTATE.Done, dontIntervene.objectiveAchieved);
			// A second check in the same round does not raise timesAchieved above 1.
			objectives.CheckMediationObjective(twoSolved);
			Assert.Equal(1, dontIntervene.timesAchieved);

			new AdaptationHandler(4, MediationObj_Help3Actors.NAME, MediationObj_HelpFurious.NAME, string.Empty);
			Assert.Equal(MediationObj_Help3Actors.NAME, objectives.ChosenRoleObjective.objectiveName);
			Assert.Equal(MediationObj_HelpFurious.NAME, objectives.ChosenMediationObjective.objectiveName);
			Assert.Null(objectives.ChosenFinalObjective);
			// Choosing an objective again returns the same instance, reset to Pending with zero
			// achievements.
			new AdaptationHandler(4, string.Empty, MediationObj_DontInterveneAll.NAME, FinalObj_ShieldAll.NAME);
			Assert.Same(dontIntervene, objectives.ChosenMediationObjective);
			Assert.Equal(MICROOBJECTIVESTATE.Pending, dontIntervene.objectiveAchieved);
			Assert.Equal(0, dontIntervene.timesAchieved);
			Assert.Null(objectives.ChosenRoleObjective);

			TheatreAdaptationHandler adaptation = TGM.GetComponent<TheatreAdaptationHandler>();
			adaptation.SetupAdaptation(string.Empty, MediationObj_DontInterveneAll.NAME, FinalObj_ShieldAll.NAME);
			// Setting up twice still yields 3 points, not 6, after one achievement.
			adaptation.SetupAdaptation(string.Empty, MediationObj_DontInterveneAll.NAME, FinalObj_ShieldAll.NAME);
			objectives.CheckMediationObjective(twoSolved);
			Assert.Equal(3, adaptation.GetObjectivesAchievedPoints());
		}

		[Fact]
		public void AnUnwantedRoleUpsetsByOneThenByTwoAndANonCooperativeActorSpreadsToWhoeverGotItsRole() {
			Actor peter = Make("Peter", NPCPERSONALITYTHEATRE.Competitive, 0, 0, ROLETYPETHEATRE.Villain);
			Actor maria = Make("Maria", NPCPERSONALITYTHEATRE.Acommodation, 0, 0, ROLETYPETHEATRE.Victim);
			List<RoleContainer> round = new List<RoleContainer> { Give(peter, ROLETYPETHEATRE.Hero), Give(maria, ROLETYPETHEATRE.Villain) };
			// Peter wants Villain but plays Hero, so he rises by 1 and, as a competitive actor,
			// spreads 1 to Maria, who holds his role.
			Dictionary<Actor, int> spread = peter.PerformAssignment(round);
			Assert.Equal(1, peter.ConflictLevel);
			Assert.Equal(new[] { maria }, spread.Keys);
			Assert.Equal(1, spread[maria]);
			// Maria rises by 1 for the unwanted role but spreads nothing.
			Assert.Empty(maria.PerformAssignment(round));
			Assert.Equal(1, maria.ConflictLevel);
			peter.PerformAssignment(round);
			// A second unwanted assignment raises Peter by 2, from 1 to 3.
			Assert.Equal(3, peter.ConflictLevel);
			Give(peter, ROLETYPETHEATRE.Villain);
			// With his wanted role Peter neither rises nor spreads, and is happy.
			Assert.Empty(peter.PerformAssignment(round));
			Assert.Equal(3, peter.ConflictLevel);
			Assert.True(peter.HappyWithRole);
		}

		[Fact]
		public void AnActorSentAcrossTheStageWalksStraightThere() {
			Actor anna = Make("Anna", NPCPERSONALITYTHEATRE.Collaborative, 0, 0, ROLETYPETHEATRE.Hero);
			anna.ResetAnimations();
			Vector3 to = anna.transform.position + new Vector3(2, 0, 0);
			anna.GetComponent<TheatreAnimationManager>().WalkTo(to);
			// 60 frames are expected to bring Anna exactly onto the target.
			Do("frames 60");
			Assert.Equal(to, anna.transform.position);
		}

		[Fact]
		public void PastItsLimitAnActorFlipsOutAndComesBackATurnLaterCalmerByOne() {
			Actor anna = Make("Anna", NPCPERSONALITYTHEATRE.Collaborative, 3, 0, ROLETYPETHEATRE.Hero);
			anna.UpdateConflictLevel(1);
			// At 4 with a limit of 4 Anna is furious but does not flip out yet.
			Assert.False(anna.CheckWillFlipOut());
			Assert.Equal(NPCEMOTIONALSTATE.Furious, anna.EmotionalState);
			anna.UpdateConflictLevel(2);
			// Raising by 2 more leaves her at the limit of 4.
			Assert.Equal(4, anna.ConflictLevel);
			Assert.True(anna.FlipOut());
			// Return takes two calls: the first only counts down, the second brings her back at 3.
			Assert.False(anna.ReturnFromFlipOut());
			Assert.True(anna.FlippedOut);
			Assert.True(anna.ReturnFromFlipOut());
			Assert.False(anna.FlippedOut);
			Assert.Equal(3, anna.ConflictLevel);
		}

		[Fact]
		public void TalksLowerConflictByPersonalityAndAShieldComesOnlyWhenTheConflictFallsToIt() {
			Actor peter = Make("Peter", NPCPERSONALITYTHEATRE.Competitive, 3, 0, ROLETYPETHEATRE.Villain);
			Actor jonas = Make("Jonas", NPCPERSONALITYTHEATRE.Avoiding, 3, 0, ROLETYPETHEATRE.Hero);
			Actor maria = Make("Maria", NPCPERSONALITYTHEATRE.Acommodation, 1, 1, ROLETYPETHEATRE.Victim);
			Actor anna = Make("Anna", NPCPERSONALITYTHEATRE.Collaborative, 2, 0, ROLETYPETHEATRE.Hero);
			PlayerAction one = new TalkToAnActor(TGM, 2);
			one.SelectTargets(peter);
			// ApplyPlayerAction returns the drop: 3 for competitive Peter, 2 for avoiding Jonas, 1
			// for Maria.
			Assert.Equal(3, peter.ApplyPlayerAction(one));
			// Peter falls to 0 and gains a shield point; Jonas, left at 1, gains none, and Maria,
			// already holding one, gains none either.
			Assert.Equal(1, peter.GainShieldPoints());
			one.ResetActorSelection(false);
			one.SelectTargets(jonas);
			Assert.Equal(2, jonas.ApplyPlayerAction(one));
			Assert.Equal(0, jonas.GainShieldPoints());
			one.ResetActorSelection(false);
			one.SelectTargets(maria);
			Assert.Equal(1, maria.ApplyPlayerAction(one));
			Assert.Equal(0, maria.GainShieldPoints());

			PlayerAction two = new TalkToTwoActors(TGM, 1);
			two.SelectTargets(anna);
			two.SelectTargets(jonas);
			// Accept is offered once both targets are picked.
			Assert.True(two.showAccept);
			Assert.Equal(1, anna.ApplyPlayerAction(two));
			Assert.Equal(1, jonas.ApplyPlayerAction(two));

			PlayerAction group = new TalkToAGroup(TGM, 1);
			// Jonas goes from 0 to 2 and Maria from 0 to 3, so the group talk still finds conflict
			// to lower in all three.
			jonas.UpdateConflictLevel(2);
			maria.UpdateConflictLevel(3);
			foreach (Actor a in new[] { anna, jonas, maria }) group.SelectTargets(a);
			Assert.Equal(new[] { 1, 1, 1 }, new[] { anna, jonas, maria }.Select(a => a.ApplyPlayerAction(group)));
		}

		[Fact]
		public void WithoutATalkOnlyConflictWithinTheShieldIsSolvedAlone() {
			Actor maria = Make("Maria", NPCPERSONALITYTHEATRE.Acommodation, 2, 2, ROLETYPETHEATRE.Victim);
			Actor peter = Make("Peter", NPCPERSONALITYTHEATRE.Competitive, 2, 1, ROLETYPETHEATRE.Villain);
			Actor anna = Make("Anna", NPCPERSONALITYTHEATRE.Collaborative, 0, 1, ROLETYPETHEATRE.Hero);
			// Maria's 2 fits her shield of 2 and is solved entirely; Peter's 2 exceeds his shield
			// of 1, so nothing is solved and he keeps 2.
			Assert.Equal(new[] { 2, 0, 0 }, new[] { maria, peter, anna }.Select(a => a.ConflictSelfResolution()));
			Assert.Equal(new[] { 0, 2, 0 }, new[] { maria, peter, anna }.Select(a => a.ConflictLevel));
		}

		[Fact]
		public void MediationAndFinalObjectivesAreAchievedByTheirOwnRules() {
			Actor furious = Make("Peter", NPCPERSONALITYTHEATRE.Competitive, 1, 1, ROLETYPETHEATRE.Villain);
			Actor[] others = { Make("A", NPCPERSONALITYTHEATRE.Avoiding, 0, 0), Make("B", NPCPERSONALITYTHEATRE.Avoiding, 0, 0), Make("C", NPCPERSONALITYTHEATRE.Avoiding, 0, 0) };
			MicroObjective helpFurious = new MediationObj_HelpFurious();
			// A drop of 2 for the furious actor is not enough; 3 completes the objective.
			helpFurious.CheckMediationObjective(null, new Dictionary<Actor, int> { { furious, 2 } });
			Assert.Equal(MICROOBJECTIVESTATE.Pending, helpFurious.objectiveAchieved);
			helpFurious.CheckMediationObjective(null, new Dictionary<Actor, int> { { furious, 3 } });
			Assert.Equal(MICROOBJECTIVESTATE.Done, helpFurious.objectiveAchieved);

			MicroObjective help3 = new MediationObj_Help3Actors();
			// Helping three needs three positive drops: 1, 1, 0 stays pending, 1, 1, 2 completes
			// it.
			help3.CheckMediationObjective(null, new Dictionary<Actor, int> { { furious, 1 }, { others[0], 1 }, { others[1], 0 } });
			Assert.Equal(MICROOBJECTIVESTATE.Pending, help3.objectiveAchieved);
			help3.CheckMediationObjective(null, new Dictionary<Actor, int> { { furious, 1 }, { others[0], 1 }, { others[1], 2 } });
			Assert.Equal(MICROOBJECTIVESTATE.Done, help3.objectiveAchieved);

			MicroObjective shieldAll = new FinalObj_ShieldAll();
			// Entries add up across calls; a zero does not count, so B stays missing until the
			// third call.
			shieldAll.CheckFinalObjective(new Dictionary<Actor, int> { { furious, 1 }, { others[0], 1 }, { others[1], 0 } });
			shieldAll.CheckFinalObjective(new Dictionary<Actor, int> { { others[2], 1 } });
			Assert.Equal(MICROOBJECTIVESTATE.Pending, shieldAll.objectiveAchieved);
			shieldAll.CheckFinalObjective(new Dictionary<Actor, int> { { others[1], 1 } });
			Assert.Equal(MICROOBJECTIVESTATE.Done, shieldAll.objectiveAchieved);
		}

		[Fact]
		public void TheFavouriteIsTheMostExperiencedActorWhoCanStillWantANewRole() {
			Actor star = Make("Star", NPCPERSONALITYTHEATRE.Competitive, 0, 0, ROLETYPETHEATRE.Villain, ROLETYPETHEATRE.Hero, ROLETYPETHEATRE.Victim);
			Actor good = Make("Good", NPCPERSONALITYTHEATRE.Avoiding, 0, 0, ROLETYPETHEATRE.Hero);
			Actor new1 = Make("New", NPCPERSONALITYTHEATRE.Avoiding, 0, 0, ROLETYPETHEATRE.Hero);
			star.UpdateExperience(4);
			good.UpdateExperience(2);
			// Star has the most experience but wants every role offered, so the next best, Good,
			// is chosen.
			Assert.Same(good, TGM.GetComponent<TheatrePerformanceHandler>().GetMostValuableActor(new List<Actor> { star, good, new1 }));
			// Star gets Figurant and his wishes stay at three; Good gains Victim or Villain and
			// grows to two.
			Assert.Equal(ROLETYPETHEATRE.Figurant, star.ReceiveFavouriteActor());
			Assert.Equal(3, star.DesiredRoles.Count);
			ROLETYPETHEATRE wanted = good.ReceiveFavouriteActor();
			Assert.Contains(wanted, new[] { ROLETYPETHEATRE.Victim, ROLETYPETHEATRE.Villain });
			Assert.Equal(2, good.DesiredRoles.Count);
		}
	}
}
