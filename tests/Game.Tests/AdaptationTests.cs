using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

namespace Game.Tests {
	/// <summary>The adaptation mode: the suggestion system's proposals, the adaptive play, the badges and the suggestion log.</summary>
	public class AdaptationTests : GameTest {
		PlayRecorder play;
		/// <summary>
		/// A second back, so a suggestion log created in the test's first second still passes the
		/// creation-time filter in the log test.
		/// </summary>
		DateTime started = DateTime.Now.AddSeconds(-1);

		/// <summary>
		/// Looked up on each use, so it follows the theatre scene again after Application.LoadLevel
		/// reloads it.
		/// </summary>
		TheatreGameManager TGM { get { return UnityEngine.Object.FindObjectOfType<TheatreGameManager>(); } }
		List<Actor> Actors { get { return TGM.GetComponent<TheatreActorHandler>().Actors; } }
		MicroObjectiveHandler Objectives { get { return MicroObjectiveHandler.instance; } }

		/// <summary>Starts the theatre (the player signed in, if named), a recorder watches the play, and clicks Adaptation.</summary>
		void StartAdaptation(string player = null, int level = 0) {
			Start("Theater", player);
			// The key is the player's name (or "Tester") plus "0Level", the same key the badge
			// test reads back as "ana0Level". It is set before Adaptation is clicked.
			if (level > 0) PlayerPrefs.SetInt((player ?? "Tester") + "0Level", level);
			// The scene needs these frames before TheatreGameManager can be found.
			Do("frames 2");
			TGM.savedGamePath = Path.Combine(temp, "saved-{0:HHmmss}.xml");
			// The adaptive play test reads the adaptation's Adaptation_*.txt trace from this
			// folder.
			AdaptationHandler.traceFolder = temp + "/";
			// DispatchProxy.Create returns an object deriving from PlayRecorder that implements
			// ITheatreWatcher, so the cast below gives the recorder its events went to.
			ITheatreWatcher recorder = DispatchProxy.Create<ITheatreWatcher, PlayRecorder>();
			play = (PlayRecorder)(object)recorder;
			TGM.GetComponent<TheatreWatcher>().AddWatcher(recorder);
			Assert.Equal("", Do("click Adaptation"));
		}

		/// <summary>
		/// The last matching control wins, or null when none matches.
		/// </summary>
		GuiControl Control(Func<GuiControl, bool> match) { return GUI.Controls.LastOrDefault(c => match(c)); }
		bool Shown(string text) { return Control(c => c.text != null && c.text.Contains(text)) != null; }
		/// <summary>The objectives the window has selected, role, mediation, final.</summary>
		string Proposed { get { return string.Join(", ", GUI.Controls.Where(c => c.style == "activeOption").Select(c => c.text)); } }
		bool Casting { get { return Control(c => c.style == "next") != null; } }
		bool Mediating { get { return Control(c => c.text == "Don't intervene" && c.kind == "Button") != null; } }
		bool InHub { get { return Application.loadedLevelName == "Hub"; } }
		/// <summary>
		/// An objective not chosen stays null in its place: role, mediation, final.
		/// </summary>
		string[] Chosen { get { return new[] { Objectives.ChosenRoleObjective, Objectives.ChosenMediationObjective, Objectives.ChosenFinalObjective }.Select(o => o == null ? null : o.objectiveName).ToArray(); } }

		/// <summary>Answers the play's prompts (ok, the guide, a badge's banner) until the condition holds.</summary>
		void Until(Func<bool> condition, int frames = 20000) {
			// Each round plays 10 frames, so the default bound of 20000 frames is at most 2000
			// rounds.
			for (int i = 0; i < frames && !condition(); i += 10) {
				GuiControl prompt = Control(c => c.kind == "Button" && c.enabled && (c.style == "gamestate" || c.style == "achievementTop" || c.text == "OK"));
				// An OK button is clicked by its text; the guide and badge prompts are clicked by
				// their style.
				Do(prompt == null ? "frames 10" : "click " + (prompt.text == "OK" ? "OK" : prompt.style));
			}
			Assert.True(condition(), "the play did not get there");
		}

		/// <summary>Plays on until the condition: each actor is dragged a role card left that it wants (else the first left); no intervention.</summary>
		void PlayUntil(Func<bool> condition) {
			while (!condition()) {
				Until(() => Casting || Mediating || condition());
				// Checked again so a condition met while waiting for casting or mediation does not
				// cast one more round.
				if (condition()) break;
				if (Mediating) { Do("click Don't intervene", "frames 30", "click Use"); continue; }
				// Flipped-out actors and actors that already have a role are skipped.
				foreach (Actor actor in Actors.Where(a => !a.FlippedOut && a.TemporaryAssignedRole == null)) {
					List<RoleContainer> free = TGM.GetComponent<TheatreRoleHandler>().roleObjects.Where(r => !r.hasBeenAssigned).ToList();
					// Every remaining actor needs a free role card; if none is left, free[0]
					// throws.
					ROLETYPETHEATRE role = (free.FirstOrDefault(r => actor.CheckActorDesireRole(r)) ?? free[0]).roleType;
					// Only role cards in the strip above y 250 (GUI coordinates) are dragged.
					GuiControl card = Control(c => c.kind == "Button" && c.image == "Theatre/RoleTextures/Roles/" + role.ToString().ToLower() + "_default" && c.rect.y < 250);
					Vector3 to = Camera.main.WorldToScreenPoint(actor.GetComponent<Collider>().bounds.center);
					// GUI y counts down from the top and screen y counts up from the bottom of a
					// 768-pixel screen. A card centred at GUI y 100 is pressed at mouse y 668.
					Do(string.Format("mouse {0} {1}", card.rect.center.x, 768 - card.rect.center.y), "down", string.Format("mouse {0} {1}", to.x, to.y), "up");
				}
				Do("frames 30", "click next");
			}
		}

		/// <summary>
		/// The evaluator is made by its type name.
		/// </summary>
		static SugestionSystemEventEvaluator Evaluator(string name) { return (SugestionSystemEventEvaluator)ScriptableObject.CreateInstance(name); }

		// ------------------------------------------------------------------ the jobs

		[Fact]
		public void TheWindowProposesARoleAMediationAndAFinalObjectiveByWeightAndThePlayerMayChangeThem() {
			StartAdaptation();
			Assert.True(Shown("Choose the objectives of your play"));
			// level 1: the rarer perceptual skill (80) before the emotional one (70); ties go to the later badge of the level
			Assert.Equal("Challenge a competitive actor, Talk to an assertive actor, Nobody flips out", Proposed);
			Do("click Let them solve it");
			Assert.Equal("Challenge a competitive actor, Let them solve it, Nobody flips out", Proposed);
			Do("click Use", "frames 5");
			Assert.Equal(new[] { "RoleObj_CompetitiveUndesired", "MediationObj_DontInterveneAll", "FinalObj_NoFlipout" }, Chosen);
			Until(() => Shown("In this play you have these objectives"));
			Assert.True(Shown("Don't intervene when at least two actors solve their conflicts themselves (0/1). (worth 2 points)"));
		}

		[Fact]
		public void AnAdaptivePlayIsCastAndDealtByTheAdaptationForItsObjectivesAndScored() {
			StartAdaptation();
			Do("click Use", "frames 5");
			List<int[]> scores = new List<int[]>();
			play.OnEvent = (name, args) => {
				// Each entry holds the performance's total, the player's score and the objective
				// points; the check below wants total = player + objectives.
				if (name == "PerformanceEnd") scores.Add(new[] { (int)args[0], TGM.GetComponent<TheatreActorHandler>().GetPlayerScore(), TGM.GetComponent<TheatreAdaptationHandler>().GetObjectivesAchievedPoints() });
			};
			// the cast has the personalities the objectives ask for: a competitive actor to challenge, a collaborative one to talk to
			Assert.Contains(Actors, a => a._actorPersonality == NPCPERSONALITYTHEATRE.Competitive);
			Assert.Contains(Actors, a => a._actorPersonality == NPCPERSONALITYTHEATRE.Collaborative);
			PlayUntil(() => InHub);

			// each round's roles and each event are among the best the adaptation found for that round, in its trace
			List<string[]> blocks = File.ReadAllText(Directory.GetFiles(temp, "Adaptation_*.txt").Single()).Split("==== ").Skip(1)
				.Select(b => b.Substring(b.IndexOf("---- BEST ----")).Split('\n').Skip(2).Where(l => l.Contains(" - ")).ToArray()).ToList();
			// The five characters after "==== " name the block's kind, "Roles" or "Event". Blocks
			// and kinds pair up by index only while "==== " appears nowhere but in headings.
			List<string> kinds = File.ReadAllLines(Directory.GetFiles(temp, "Adaptation_*.txt").Single()).Where(l => l.StartsWith("==== ")).Select(l => l.Substring(5, 5)).ToList();
			List<string[]> roleBests = blocks.Where((b, i) => kinds[i] == "Roles").ToList(), eventBests = blocks.Where((b, i) => kinds[i] == "Event").ToList();
			List<object[]> roles = play.Of("RolesGenerated").ToList(), events = play.Of("ExternalEvent").ToList();
			Assert.Equal(9, roles.Count);
			Assert.Equal(roles.Count, roleBests.Count);
			for (int i = 0; i < roles.Count; i++)
				Assert.Contains(string.Join(" ", (ROLETYPETHEATRE[])roles[i][0]) + " - ", roleBests[i].Select(l => l.Substring(0, l.IndexOf(" - ") + 3)));
			Assert.Equal(6, events.Count);
			Assert.Equal(events.Count, eventBests.Count);
			for (int i = 0; i < events.Count; i++)
				Assert.Contains(eventBests[i], l => l.Substring(l.IndexOf(" - ") + 3).Split(' ', StringSplitOptions.RemoveEmptyEntries).OrderBy(n => n)
					.SequenceEqual(((Actor[])events[i][0]).Select(a => a.ActorName).OrderBy(n => n)));

			// the role objective was met and its points are in the score of each performance from then on
			Assert.Equal(MICROOBJECTIVESTATE.Done, Objectives.ChosenRoleObjective.objectiveAchieved);
			Assert.Contains(play.Of("ObjectiveDone"), e => e[0] == Objectives.ChosenRoleObjective);
			Assert.Equal(3, scores.Count);
			Assert.All(scores, s => Assert.Equal(s[0], s[1] + s[2]));
			Assert.True(scores.Last()[2] >= 2);
		}

		[Fact]
		public void AMetConditionUnlocksItsBadgeBetweenPhasesMovesTheLevelOnAndTheBadgeComesBackNextGame() {
			// ana has every badge of level 1 but Spreading Conflict
			SignIn.SignInService.SaveAchievements("ana", new[] { "EmotionalTwo", "CriticalThinkingOne", "CriticalThinkingTwo", "CreativeThinkingTwo", "CriticalThinkingFour" });
			StartAdaptation("ana");
			Assert.Equal("Challenge a competitive actor", Proposed);
			Do("click Use", "frames 5");
			PlayUntil(() => play.Of("BadgeUnlocked").Any());
			Assert.Equal(playerAchivement.PerceptualTwo, play.Of("BadgeUnlocked").Single()[0]);
			Assert.Contains("[TLogger]Unlocked PerceptualTwo badge.", Log);
			Assert.Contains("PerceptualTwo", SignIn.SignInService.LoadAchievements("ana"));
			Until(() => Control(c => c.style == "achievementTop") != null);
			Assert.True(Shown("New badge: Spreading Conflict!"));
			Assert.True(Shown("Spreading Conflict\n\nGive a competitive actor a role the actor does not want"));
			Assert.NotNull(Control(c => c.image == "Theatre/MedalRenderTexture"));
			Assert.Equal(playerAchivement.PerceptualTwo, UnityEngine.Object.FindObjectOfType<TheatreMedal>().achivementType);

			// the level's badges are all won: at the end of the game the player's level moves on
			PlayUntil(() => InHub);
			Assert.Single(play.Of("BadgeUnlocked"));
			Assert.Equal(2, PlayerPrefs.GetInt("ana0Level"));

			// the next game: the badges come back through the player's profile and level 2 proposes its objectives
			Application.LoadLevel("Theater");
			Do("frames 2", "click Adaptation");
			Assert.Equal(1, PlayerPrefs.GetInt("ana0PerceptualTwo"));
			// The five badges saved above plus PerceptualTwo make 6.
			Assert.Equal(6, TGM.GetComponent<TheatreBadgeHandler>().GetUnlockedAchievements().Count);
			Assert.Equal("Challenge a collaborative actor, Talk to a cooperative group, Nobody flips out", Proposed);
		}

		[Fact]
		public void TheSuggestionLogIsWrittenDuringTheGameClosedAtItsEndAndParsesAsXML() {
			StartAdaptation("bo");
			Do("click Use", "frames 5");
			string[] cast = Actors.Select(a => a.ActorName).ToArray();
			// Logs of "bo" from earlier runs are older than started and are left out, so Single
			// needs exactly one log from this game.
			Func<string[]> logs = () => Directory.GetFiles("MyDreamTheatre-Logs/Suggestion-Logs", "bo0_*.xml").Where(f => File.GetCreationTime(f) >= started).ToArray();
			string log = logs().Single();
			Assert.Matches(@"bo0_\d{8}-\d{6}\.xml$", log);
			PlayUntil(() => InHub);
			// Loading fails unless the root element is closed, so this shows the log was closed at
			// the game's end.
			XDocument xml = XDocument.Load(log);
			Assert.Equal("Config", xml.Root.Name.LocalName);
			List<string> elements = xml.Root.Elements().Select(e => e.Name.LocalName).ToList();
			Assert.Equal(new[] { "1", "2", "3" }, xml.Root.Elements().Where(e => e.Name.LocalName == "Round").Select(e => e.Attribute("round").Value));
			Assert.Equal(3, elements.Count(e => e == "PerformanceEnd"));
			Assert.Equal("GameEnd", elements.Last());
			Assert.Equal(9, elements.Count(e => e == "AttributingRoles" ) - play.Of("GrantRoleTo").Count());
			Assert.All(xml.Root.Elements().Where(e => e.Name.LocalName == "ActorsSufferedEvent"),
				e => Assert.All(e.Elements(), a => Assert.Contains(a.Attribute("name").Value, cast)));
			Assert.Contains(xml.Root.Elements(), e => e.Name.LocalName == "GainedABadge" && e.Attribute("badge").Value == "PerceptualSpreadConflict");
		}

		// ------------------------------------------------------------------ the rules the jobs rest on

		[Fact]
		public void TheLevelInThePlayersPrefsPicksItsBadgesWonBadgesAreNotProposedAndAnEmptyCategoryIsPlayedWithout() {
			StartAdaptation(null, 2);
			Assert.Equal("Challenge a collaborative actor, Talk to a cooperative group, Nobody flips out", Proposed);
			SuggestionSystemPlayerManager manager = TGM.GetComponent<SuggestionSystemPlayerManager>();
			Assert.Equal(80, Evaluator("PerceptualAllUndesired").WeightOfSuggestion(manager, "Tester0"));
			Assert.Equal(70, Evaluator("CriticalTalkThreeMaster").WeightOfSuggestion(manager, "Tester0"));
			Assert.Equal(60, Evaluator("CreativeAllMediation").WeightOfSuggestion(manager, "Tester0"));
			// each undesired role objective done once of the ten times: the badge still proposes the first
			foreach (string p in new[] { "Collaborative", "Competitive", "Accommodation", "Avoiding" }) PlayerPrefs.SetInt("Tester0RoleObj_" + p + "Undesired", 1);
			Assert.Equal(RoleObj_CollaborativeUndesired.NAME, Evaluator("PerceptualAllUndesired").GetSuggestion(manager.PlayerModel, "Tester0").objectiveName);
			// signed out, the badges kept in the player's local file count as won
			manager.playerDataPath = temp + "/";
			// A signed-out player's won badges are read from its local file, one name per line.
			File.WriteAllText(Path.Combine(temp, "Tester0.txt"), "PerceptualOne\n");
			manager.LoadCompletedBadges();
			// -1 is the weight the evaluators give a badge already won.
			Assert.Equal(-1, Evaluator("PerceptualAllUndesired").WeightOfSuggestion(manager, "Tester0"));

			// ana has won both role badges of level 1 and the badge of not flipping out
			SignIn.SignInService.SaveAchievements("ana", new[] { "PerceptualTwo", "EmotionalTwo", "CriticalThinkingFour" });
			StartAdaptation("ana");
			Assert.Equal(-1, Evaluator("PerceptualSpreadConflict").WeightOfSuggestion(TGM.GetComponent<SuggestionSystemPlayerManager>(), "ana0"));
			// Both role badges are won, so no role objective is proposed and only two remain.
			Assert.Equal("Talk to an assertive actor, A shield for everyone", Proposed);
			Do("click Use", "frames 5");
			Assert.Equal(new[] { null, "MediationObj_TalkOneAssertive", "FinalObj_ShieldAll" }, Chosen);
			Until(() => Casting);
			// Only the mediation and final objective icons are drawn.
			Assert.Equal(2, GUI.Controls.Count(c => c.image == "Theatre/GUI/objectiveMediation" || c.image == "Theatre/GUI/objectiveFinal"));
			// played without a role objective, a badge still weighs its suggestion
			Assert.Equal(60, Evaluator("CriticalTalkOneMaster").WeightOfSuggestion(TGM.GetComponent<SuggestionSystemPlayerManager>(), "ana0"));
		}

		[Fact]
		public void MediationSolvesOnTheModelsWhatTheTheatresActionsSolveOnTheStage() {
			Start("Theater");
			Do("frames 2", "click Script 1", "frames 5");
			// Each call builds fresh models from the actors' current state, because the mediation
			// calls change the models they are given.
			Func<List<AdaptationActor>> models = () => Actors.Select(a => {
				AdaptationActor m = new AdaptationActor(new ActorSetup { name = a.ActorName, personality = a._actorPersonality, actorRoles = new List<ROLETYPETHEATRE>() });
				m.SetState(a);
				return m;
			}).ToList();
			// the game's own cards: talking to one actor, to two
			List<PlayerAction> cards = ((List<PlayerAction>)typeof(TheatrePlayerActionHandler).GetField("_playerActions", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(TGM.GetComponent<TheatrePlayerActionHandler>())).Where(c => c.MaxTargets < 3).ToList();
			Assert.Equal(2, cards.Count);
			foreach (PlayerAction card in cards)
				foreach (Actor one in Actors)
					foreach (Actor other in Actors.Where(a => a != one)) {
						// Each actor is raised to its maximum conflict before each try. At max 3
						// and level 1 it is raised by 2. This way every card and pair starts from
						// the same state, and the models are built after this reset.
						Actors.ForEach(a => a.UpdateConflictLevel(a.MaxConflictLevel - a.ConflictLevel));
						List<AdaptationActor> m = models();
						card.ResetActorSelection(false);
						card.SelectTargets(one);
						if (card.MinTargets == 2) card.SelectTargets(other);
						// The models are indexed like Actors, so the same index names the same
						// actor on the model and on the stage.
						List<int> expected = card.MinTargets == 2 ? Mediation.Instance.talkToPair(m, m[Actors.IndexOf(one)], m[Actors.IndexOf(other)])
							: Mediation.Instance.talkToSingle(m, m[Actors.IndexOf(one)]);
						// Actors the card did not target are expected to solve 0.
						Assert.Equal(expected, Actors.Select(a => card.Targets.Contains(a) ? a.ApplyPlayerAction(card) : 0));
					}
			// not intervening: the actors whose shield covers their conflict solve all of it, as on the stage
			Actors.ForEach(a => a.UpdateConflictLevel(1 - a.ConflictLevel));
			List<int> solved = Mediation.Instance.doNotIntervene(models());
			Assert.Equal(solved, Actors.Select(a => a.ConflictSelfResolution()));
			Assert.Equal(new[] { 0, 0, 1, 0 }, solved);

			// a group of three: 1 point and 1 more for each cooperative actor, one each to actors with conflict, every way it can fall
			List<AdaptationActor> group = models();
			group.ForEach(a => a.conflictLevel = 2);
			// Actor 0 is not in the group and gets 0 in every outcome. The outcomes are compared
			// as sorted strings, so their order does not matter.
			Assert.Equal(new[] { "0 0 1 1", "0 1 0 1", "0 1 1 0" }, Mediation.Instance.talkToGroupAll(group, group.Skip(1).ToList()).Select(o => string.Join(" ", o)).OrderBy(o => o));
			// With actor 1 out of conflict, only one outcome is left.
			group[1].conflictLevel = 0;
			Assert.Equal("1 0 1 0", string.Join(" ", Mediation.Instance.talkToGroupAll(group, group.Take(3).ToList()).Single()));
		}

		[Fact]
		public void TheAdaptationCastsAsManyActorsOfAPersonalityAsTheObjectiveThatAsksMostForItAndOnlyFromThePool() {
			Start("Theater");
			Do("frames 2");
			List<ActorSetup> pool = TGM.GetComponent<TheatreRandomGenerator>()._actorsPool;
			AdaptationHandler adaptation = new AdaptationHandler(4, RoleObj_CollaborativeUndesired.NAME, MediationObj_TalkTwoCollaborative.NAME, string.Empty);
			List<ActorSetup> cast = adaptation.GenerateActors(pool, Objectives.ChosenRoleObjective, Objectives.ChosenMediationObjective, null);
			// A talk to two collaborative actors asks for two, so two collaborative actors are
			// cast.
			Assert.Equal(2, cast.Count);
			Assert.All(cast, a => Assert.Equal(NPCPERSONALITYTHEATRE.Collaborative, a.personality));
			// No setup from the pool is cast twice.
			Assert.Equal(2, cast.Distinct().Count());
			Assert.All(cast, a => Assert.Contains(a, pool));
			new AdaptationHandler(4, RoleObj_AvoidingUndesired.NAME, MediationObj_TalkGroupCooperative.NAME, FinalObj_ShieldAll.NAME);
			// Avoiding actors are taken out of the pool; the cast must still match the mediation
			// objective's personalities exactly.
			cast = adaptation.GenerateActors(pool.Where(a => a.personality != NPCPERSONALITYTHEATRE.Avoiding).ToList(), Objectives.ChosenRoleObjective, Objectives.ChosenMediationObjective, Objectives.ChosenFinalObjective);
			Assert.Equal(Objectives.ChosenMediationObjective.objectiveCondition.OrderBy(p => p), cast.Select(a => a.personality).OrderBy(p => p));
			// talking to an assertive actor asks for a collaborative or a competitive one
			Assert.Equal(2, Enumerable.Range(0, 20).Select(i => new MediationObj_TalkOneAssertive().objectiveCondition.Single()).Distinct().Count());
		}
	}
}
