/*
 * Builds the theatre scene for the "Theater" entry. It first makes the camera rig and the stage
 * objects: curtains, a directional light, a particle system that starts inactive, a sound emitter
 * and a medal placed away from the stage. It then puts a TheatreGameManager on one object and
 * fills the handler components found on that object with layout numbers, GUI styles and assets.
 * GUI art comes from TheatreArt as textures sized to the art, and sounds come from Sound. Last, a
 * TheatrePlayer goes on the camera object, and it and the manager are linked to each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host {
	/// <summary>My Dream Theatre's scene: the stage, the curtains, the lights and the object that runs the play.</summary>
	public static partial class Scenes {
		/// <summary>
		/// Adds a single entry whose key is the spelling "Theater", which is the name the scene is
		/// listed under by Scenes.All.
		/// </summary>
		static partial void TheatreScenes(List<KeyValuePair<string, Action>> scenes) {
			scenes.Add(new KeyValuePair<string, Action>("Theater", Theater));
		}

		/// <summary>
		/// Order matters here: the stage objects and the spotlight prefab must exist before the
		/// manager's handlers take references to them, and the player comes last because it needs
		/// the manager.
		/// </summary>
		static void Theater() {
			GameObject cameraObject = CameraRig();
			// The camera sits 8 units in front of the stage and 1.5 above the actors' height
			// (1.7), so it looks slightly down at the stage centre where the actors stand.
			cameraObject.transform.position = new Vector3(0, 3.2f, 8);
			cameraObject.transform.LookAt(new Vector3(0, 1.7f, 0));
			cameraObject.GetComponent<Camera>().fieldOfView = 60;

			GameObject curtains = new GameObject("Curtains");
			curtains.tag = "Curtains";
			curtains.transform.position = new Vector3(0, 1.7f, -1);
			GameObject directionalLight = new GameObject("DirectionalLight");
			directionalLight.AddComponent<Light>().intensity = 0.8f;
			GameObject particles = new GameObject("PerformanceParticles");
			particles.AddComponent<ParticleSystem>();
			particles.SetActiveRecursively(false);
			GameObject soundEmitter = new GameObject("TheatreSoundEmitter");
			GameObject medal = new GameObject("TheatreMedal");
			// The medal sits 20 units below the origin, apart from the stage the camera looks at.
			medal.transform.position = new Vector3(0, -20, 0);
			medal.AddComponent<MeshFilter>().mesh = new Mesh { name = "medal" };
			medal.AddComponent<MeshRenderer>();
			TheatreMedal theatreMedal = medal.AddComponent<TheatreMedal>();
			// The chained assignment gives all three medal slots one and the same Material object,
			// so a change made through one slot shows in the other two.
			theatreMedal.medalOneMat = theatreMedal.medalTwoMat = theatreMedal.medalThreeMat = new Material((Shader)null) { name = "Theatre/Medal" };
			theatreMedal.inactiveMaterial = new Material((Shader)null) { name = "Theatre/MedalInactive" };
			GameObject spotLight = (GameObject)Resources.Load("Theatre/Prefabs/SpotLight");

			GameObject go = new GameObject("TheatreGameManager");
			// Every handler fetched below with GetComponent must already be on this object once
			// the manager is added; this method adds none of them itself, and a missing one would
			// make its GetComponent return null.
			TheatreGameManager tgm = go.AddComponent<TheatreGameManager>();
			tgm.noOfRoundBeforePerformance = 3;
			tgm.noOfGameLoopsBeforeDone = 3;
			tgm.spotLightPrefab = spotLight;
			tgm.scoreGoals = new List<int> { 0, 0, 0, 0, 0 };
			tgm.theatreCurtains = curtains;
			tgm.theatreCurtainsUpOffset = 4;
			tgm.theatreCurtainsSpeed = 4;
			tgm.titleStyle = Prefabs.TheatreStyle("title", null);
			tgm.mainBoxStyle = Prefabs.TheatreStyle("box", TheatreArt("Theatre/GUI/box", 256, 256));
			// The RectOffset order is left, right, top, bottom, so the box keeps a wider bottom
			// margin of 100.
			tgm.mainBoxStyle.padding = new RectOffset(60, 60, 60, 100);
			tgm.gameStateStyle = Prefabs.TheatreStyle("gamestate", TheatreArt("Theatre/GUI/gameState", 256, 40));
			tgm.gameStateStyle.padding = new RectOffset(10, 10, 10, 10);
			tgm.buttonStyle = Prefabs.TheatreStyle("button", TheatreArt("Theatre/GUI/button", 120, 40));
			tgm.cancelStyle = Prefabs.TheatreStyle("cancel", TheatreArt("Theatre/GUI/cancel", 31, 31));
			tgm.guiBoxRect = new Rect(0, 200, 400, 240);
			// The text rect starts at the box's 60 padding and is 280 wide, so 60 + 280 + 60 = 400
			// matches the 400-wide guiBoxRect.
			tgm.guiTextRect = new Rect(60, 60, 280, 80);
			tgm.guiQuitBackgroundStyle = Prefabs.TheatreStyle("quitBackground", TheatreArt("Theatre/GUI/quitBackground", 150, 70));
			tgm.guiScoreBackgroundStyle = Prefabs.TheatreStyle("scoreBackground", TheatreArt("Theatre/GUI/scoreBackground", 256, 70));
			tgm.guiTooltipStyle = Prefabs.TheatreStyle("tooltip", TheatreArt("Theatre/GUI/tooltip", 64, 64));
			tgm.guiTooltipOffset = new Vector2(10, 10);
			tgm.guiFadeTexture = TheatreArt("Theatre/GUI/fade", 8, 8);
			tgm.guideScrollSpeed = 300;
			tgm.guiQuitSize = new Vector2(150, 70);
			tgm.guiStatsButtonWidth = 60;
			tgm.guiScoreSize = new Vector2(40, 70);
			tgm.guiHistoryWidth = 500;
			tgm.scoreGoalAchievedStyle = Prefabs.TheatreStyle("scoreGoal", TheatreArt("Theatre/GUI/star", 24, 24));
			tgm.guiLoadingRect = new Rect(0, 300, 300, 160);
			tgm.loadingTextStyle = Prefabs.TheatreStyle("loading", null);
			// The right edge is at 824 + 160 = 984. The centred rects in this method share x 512:
			// mode 262 + 500/2, XML loader 212 + 600/2, and next 452 + 120/2.
			tgm.guiStateMarkersRect = new Rect(824, 80, 160, 20);
			tgm.guiStateTooltipWidth = 250;
			tgm.guiStateMarkerStyle = Prefabs.TheatreStyle("stateMarker", TheatreArt("Theatre/GUI/stateMarker", 23, 13));
			tgm.guiStateBackgroundStyle = Prefabs.TheatreStyle("stateBackground", TheatreArt("Theatre/GUI/stateBackground", 29, 19));
			tgm.guiWaitForNextBlinkRange = new Vector2(0.5f, 1);
			tgm.guiWaitForNextBlinkSpeed = 1;
			// A composite format whose {0} takes a date-time written as year, month, day, then
			// hour, minute and second, so saves made at different seconds get different file
			// names.
			tgm.savedGamePath = "data/theatre/saved/theatre-{0:yyyyMMdd-HHmmss}.xml";

			TheatreSetupHandler setup = go.GetComponent<TheatreSetupHandler>();
			setup.xmlFileScript1 = "data/theatre/theatre-script1.xml";
			setup.xmlFileScript2 = "data/theatre/theatre-script2.xml";
			setup.editableObjectives = true;
			setup.guiTitleStyle = Prefabs.TheatreStyle("title", null);
			setup.guiSetupTitleStyle = Prefabs.TheatreStyle("title", null);
			setup.guiModeButtonBackground = TheatreArt("Theatre/GUI/modeBackground", 300, 80);
			setup.guiModeButtonStyle = Prefabs.TheatreStyle("mode", TheatreArt("Theatre/GUI/modeButton", 260, 60));
			setup.guiModeRect = new Rect(262, 80, 500, 520);
			setup.guiModeYOffset = 120;
			setup.guiModeButtonOffset = new Vector2(20, 10);
			setup.guiSetupOptionStyle = Prefabs.TheatreStyle("option", null);
			setup.guiSetupActiveOptionStyle = Prefabs.TheatreStyle("activeOption", null);
			setup.guiErrorWidth = 460;
			setup.guiObjectiveWindowPos = new Vector2(60, 40);
			setup.guiPlayerStatsWindowPos = new Vector2(700, 40);
			setup.guiPlayerStatsProtoTexture = TheatreArt("Theatre/GUI/playerStats", 260, 400);
			setup.guiAdaptationPrototypeTexture = TheatreArt("Theatre/GUI/adaptationPrototype", 260, 400);
			setup.guiXMLLoaderRect = new Rect(212, 200, 600, 300);
			setup.guiXMLTextAreaStyle = Prefabs.TheatreStyle("textarea", null);
			setup.guiCheckboxInactiveStyle = Prefabs.TheatreStyle("checkbox", TheatreArt("Theatre/GUI/checkbox", 24, 24));
			setup.guiCheckboxActiveStyle = Prefabs.TheatreStyle("checkboxActive", TheatreArt("Theatre/GUI/checkboxActive", 24, 24));

			TheatreActorHandler actors = go.GetComponent<TheatreActorHandler>();
			actors.listOfActorsAvailable = new List<ActorSetup>();
			// Four actors are required, matching the four initial positions and the four actors in
			// the random pool.
			actors.numberOfActorsRequiredForGame = 4;
			actors.maleActorPrefab = (GameObject)Resources.Load("Theatre/Prefabs/MaleActor");
			actors.femaleActorPrefab = (GameObject)Resources.Load("Theatre/Prefabs/FemaleActor");
			// The slots are 2 units apart and symmetric about x 0, at the same height (1.7) the
			// camera looks at; the curtains at z -1 stand behind them as seen from the camera at z
			// 8.
			actors.initialPositions = new List<Vector3> { new Vector3(3, 1.7f, 0), new Vector3(1, 1.7f, 0), new Vector3(-1, 1.7f, 0), new Vector3(-3, 1.7f, 0) };
			// Below the floor and behind the camera (z 20 is past the camera's z 8), so actors
			// moved here are off stage.
			actors.outOfTheatrePos = new Vector3(0, -10, 20);
			actors._maleActorSkins = new List<SkinContainer>();
			actors._femaleActorSkins = new List<SkinContainer>();
			actors._maleActorClothes = new List<ClothesContainer>();
			actors._femaleActorClothes = new List<ClothesContainer>();
			// Each sex gets one skin per SKINCOLORS value and one clothes texture per
			// CLOTHESCOLORS value, in Enum.GetValues order. The path joins the sex and the enum
			// value's name: for a skin value named X, a male actor gets
			// "Theatre/Actors/MaleSkinX".
			foreach (string sex in new[] { "Male", "Female" }) {
				foreach (SKINCOLORS skin in Enum.GetValues(typeof(SKINCOLORS)))
					(sex == "Male" ? actors._maleActorSkins : actors._femaleActorSkins).Add(new SkinContainer { skin = skin, skinTexture = Art("Theatre/Actors/" + sex + "Skin" + skin) });
				foreach (CLOTHESCOLORS clothes in Enum.GetValues(typeof(CLOTHESCOLORS)))
					(sex == "Male" ? actors._maleActorClothes : actors._femaleActorClothes).Add(new ClothesContainer { clothes = clothes, clothesTexture = Art("Theatre/Actors/" + sex + "Clothes" + clothes) });
			}

			TheatreRandomGenerator random = go.GetComponent<TheatreRandomGenerator>();
			// Each pooled actor gets a single role through TheatreActorSetup; two of the four are
			// heroes.
			random._actorsPool = new List<ActorSetup> {
				TheatreActorSetup("Anna", GENDER.Female, NPCPERSONALITYTHEATRE.Collaborative, ROLETYPETHEATRE.Hero),
				TheatreActorSetup("Peter", GENDER.Male, NPCPERSONALITYTHEATRE.Competitive, ROLETYPETHEATRE.Villain),
				TheatreActorSetup("Maria", GENDER.Female, NPCPERSONALITYTHEATRE.Acommodation, ROLETYPETHEATRE.Victim),
				TheatreActorSetup("Jonas", GENDER.Male, NPCPERSONALITYTHEATRE.Avoiding, ROLETYPETHEATRE.Hero),
			};
			random._availableSkinClothes = new List<ActorSkinClothes>();
			random._externalEventsPool = new List<ExternalEventSetup> {
				new ExternalEventSetup(1, new List<int> { 0 }), new ExternalEventSetup(2, new List<int> { 2 }),
				new ExternalEventSetup(4, new List<int> { 1, 3 }), new ExternalEventSetup(5, new List<int> { 0, 2 }),
			};

			TheatreAdaptationHandler adaptation = go.GetComponent<TheatreAdaptationHandler>();
			// Ascending thresholds, five of them, as many as the manager's scoreGoals.
			adaptation._starsGoals = new List<int> { 4, 8, 12, 16, 22 };
			adaptation.guiDepth = 2;
			adaptation.guiObjectivesRect = new Rect(830, 110, 180, 60);
			adaptation.guiObjectiveSize = new Vector2(60, 60);
			// These objective textures are all 60 by 60, matching guiObjectiveSize; the small done
			// and not-done ones are half that.
			adaptation.guiRoleObjectiveTexture = TheatreArt("Theatre/GUI/objective", 60, 60);
			adaptation.guiMediationObjectiveTexture = TheatreArt("Theatre/GUI/objectiveMediation", 60, 60);
			adaptation.guiFinalObjectiveTexture = TheatreArt("Theatre/GUI/objectiveFinal", 60, 60);
			adaptation.guiObjectiveDoneTextureSmall = TheatreArt("Theatre/GUI/objectiveDone", 30, 30);
			adaptation.guiObjectiveNotDoneTextureSmall = TheatreArt("Theatre/GUI/objectiveNotDone", 30, 30);
			adaptation.guiObjectiveDoneTextureBig = TheatreArt("Theatre/GUI/objectiveDoneBig", 60, 60);
			adaptation.guiObjectiveNotDoneTextureBig = TheatreArt("Theatre/GUI/objectiveNotDoneBig", 60, 60);
			adaptation.guiObjectiveTooltipWidth = 300;
			adaptation.guiObjectiveCheckStyle = Prefabs.TheatreStyle("objectiveCheck", null);

			TheatreRoleHandler roles = go.GetComponent<TheatreRoleHandler>();
			roles.roleBackGround = TheatreArt("Theatre/GUI/roleBackground", 100, 120);
			roles.roleOffsetInBackground = new Vector2(18, 28);
			roles.grpRectXY = new Vector2(0, 110);
			roles.guiNextRect = new Rect(452, 250, 120, 40);
			roles.nextStyle = Prefabs.TheatreStyle("next", TheatreArt("Theatre/GUI/next", 120, 40));
			roles.guiRoleTooltipSize = new Vector2(160, 0);
			roles.roleTitleStyle = Prefabs.TheatreStyle("roleTitle", null);

			TheatrePlayerActionHandler playerActions = go.GetComponent<TheatrePlayerActionHandler>();
			playerActions.groupPosition = new Vector2(0, 110);
			playerActions.cardOffset = new Vector2(20, 0);
			playerActions.cardDimensions = new Vector2(150, 190);
			playerActions.cardStyle = Prefabs.TheatreStyle("card", null);
			playerActions.cardButtonStyle = Prefabs.TheatreStyle("card", TheatreArt("Theatre/GUI/card", 150, 190));
			playerActions.cardTooltipStyle = Prefabs.TheatreStyle("cardTooltip", null);

			TheatreAudioHandler audio = go.GetComponent<TheatreAudioHandler>();
			audio.theatreSoundEmitter = soundEmitter;
			audio.rehearsalStart = Sound("rehearsalStart");
			audio.performanceStart = Sound("performanceStart");
			audio.performanceCancelledAmbience = Sound("performanceCancelledAmbience");
			audio.performanceAudienceAmbience = Sound("performanceAudienceAmbience");
			audio.achievementUnlocked = Sound("achievementUnlocked");

			TheatreExternalEventHandler externalEvents = go.GetComponent<TheatreExternalEventHandler>();
			externalEvents.minAffectActors = 1;
			externalEvents.maxAffectedActors = 2;

			TheatrePerformanceHandler performance = go.GetComponent<TheatrePerformanceHandler>();
			// effectsHandler must already be set on the performance handler, because its fields
			// are written through it here.
			performance.effectsHandler._spotLightPrefab = spotLight;
			performance.effectsHandler._directionalLight = directionalLight.GetComponent<Light>();
			performance.effectsHandler._particlesSystem = particles.GetComponent<ParticleSystem>();
			performance.effectsHandler._spotLightPointSequentialTime = new[] { 0.3f, 0.8f };
			performance.guiScoreTitleStyle = Prefabs.TheatreStyle("scoreTitle", null);
			performance.guiScoreValueStyle = Prefabs.TheatreStyle("scoreValue", null);
			performance.guiScoreWindowsY = 200;
			performance.guiBigStarsSize = new Vector2(60, 60);
			performance.guiSmallStarSize = new Vector2(30, 30);
			performance.scoreFillSpeed = 10;
			performance.guiStarRotationSpeed = 90;
			performance.guiGameDoneRectOffset = new Rect(0, 180, 500, 0);

			TheatreBadgeHandler badges = go.GetComponent<TheatreBadgeHandler>();
			badges.guiAchievementTopStyle = Prefabs.TheatreStyle("achievementTop", TheatreArt("Theatre/GUI/gameState", 256, 40));
			badges.guiAchievementMessageStyle = Prefabs.TheatreStyle("achievementMessage", TheatreArt("Theatre/GUI/box", 256, 256));
			// 128 by 128, the same size as guiMedalOffset, so the medal image fills its GUI rect
			// without scaling.
			badges.medalRenderTexture = new RenderTexture(128, 128, 16) { name = "Theatre/MedalRenderTexture" };
			badges.guiMedalOffset = new Rect(20, 0, 128, 128);
			badges.theatreMedal = theatreMedal;

			TheatreConflictSpreadingHandler spreading = go.GetComponent<TheatreConflictSpreadingHandler>();
			spreading._linePrefab = (GameObject)Resources.Load("Theatre/Prefabs/ConflictLine");
			spreading._linesToPreInstantiate = 3;

			// These watchers and the suggestion system are added with no fields set here.
			go.AddComponent<TheatreWatcher>();
			go.AddComponent<LoggerTheatreWatcher>();
			go.AddComponent<MicroObjectiveWatcher>();
			go.AddComponent<SuggestionSystemPlayerManager>();
			go.AddComponent<SuggestionSystemWatcher>();
			go.AddComponent<DataCollectorTheatreWatcher>();

			TheatrePlayer player = cameraObject.AddComponent<TheatrePlayer>();
			player.actorTag = "Actor";
			player.TGM = tgm;
			tgm.playerController = player;
		}

		static ActorSetup TheatreActorSetup(string name, GENDER gender, NPCPERSONALITYTHEATRE personality, ROLETYPETHEATRE role) {
			// The id and the display name are the same string. Every pooled actor starts happy
			// with its single role, with a conflict ceiling of 5.
			return new ActorSetup { id = name, name = name, gender = gender, personality = personality, actorRoles = new List<ROLETYPETHEATRE> { role }, maxConflictLevel = 5, happyWithRole = true };
		}

		static AudioClip Sound(string name) {
			// The as cast gives null instead of throwing when the loaded asset is not an
			// AudioClip.
			return Resources.Load("Theatre/Sounds/" + name, typeof(AudioClip)) as AudioClip;
		}

		/// <summary>A blank texture named after the art's path, of the art's size.</summary>
		public static Texture2D TheatreArt(string path, int width, int height) {
			Texture2D texture = Art(path);
			texture.width = width;
			texture.height = height;
			return texture;
		}
	}
}
