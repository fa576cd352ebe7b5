/*
 * Runs a Unity theatre game from its opening screen to its return to the hub. It drives a
 * coroutine game loop in which each performance comes after a set number of rehearsal rounds. Each
 * step of a round is handed to sibling handler components that Start looks up. The step's
 * coroutine is yielded on, so the next step waits for it to finish. Shared counters (roundNo,
 * noOfGameLoops) and GUI flags are read by OnGUI and by waiting coroutines. Buttons clear those
 * flags to let a waiting step go on. Start must run before StartGameLoop or StartTutorialLoop,
 * because every loop step uses the cached handlers and Watcher.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TheatrePlayerActionHandler))]
[RequireComponent(typeof(TheatreAudioHandler))]
[RequireComponent(typeof(TheatreActorStateHandler))]
[RequireComponent(typeof(TheatreTutorialHandler))]
[RequireComponent(typeof(TheatreXMLHandler))]
[RequireComponent(typeof(TheatreSetupHandler))]
[RequireComponent(typeof(TheatreBadgeHandler))]
[RequireComponent(typeof(TheatreRoleHandler))]
[RequireComponent(typeof(TheatreExternalEventHandler))]
[RequireComponent(typeof(TheatrePerformanceHandler))]
[RequireComponent(typeof(TheatreActorHandler))]
public class TheatreGameManager : MonoBehaviour {	
	//for the AI to use -- getters.
    public ITheatreWatcher Watcher { get; private set; }
	
	/// <summary>
	/// Number of rehearsal rounds played before each performance; RehearsalLoop runs roundNo from 1
	/// up to this value inclusive.
	/// </summary>
	public int noOfRoundBeforePerformance;
	/// <summary>
	/// Number of rehearsal-plus-performance cycles in a game; GameLoop runs noOfGameLoops from 1 up
	/// to this value inclusive.
	/// </summary>
	public int noOfGameLoopsBeforeDone;
	
	/// <summary>
	/// Both counters are 1-based; after RehearsalLoop ends roundNo is left at
	/// noOfRoundBeforePerformance + 1, which is why every round marker stays lit during the
	/// performance.
	/// </summary>
	private int roundNo;
	private int noOfGameLoops;
	public int NoOfGameLoops {get{return noOfGameLoops;}}
    public int RoundNo { get { return roundNo; } }
	
	
	//edit spotlight offset in the prefab only, to see in scene
	public Vector3 spotLightOffset;
	public GameObject spotLightPrefab;

    private TheatreActorHandler theatreActorHandler;
    private TheatreRoleHandler theatreRoleHandler;
    private TheatrePlayerActionHandler theatrePlayerActionHandler;
    private TheatreExternalEventHandler theatreExternalEventHandler;
	private TheatreActorStateHandler theatreActorStateHandler;
	private TheatrePerformanceHandler theatrePerformanceHandler;
	private TheatreSetupHandler theatreSetupHandler;
	private TheatreAudioHandler theatreAudioHandler;
	private TheatreTutorialHandler theatreTutorialHandler;
    private TheatreAdaptationHandler theatreAdaptationHandler;
    private TheatreBadgeHandler theatreBadgeHandler;
	
	
	public TheatrePlayer playerController;
	
	//for the GUI
	private bool gameLoopStarted = false;
	
	public bool DebugMode;
	private List<Light> _spotLights;

    /// <summary>
    /// Role container currently being dragged; set by StartDragAssignRoleElement and cleared after
    /// every drop, unset or auto-assignment.
    /// </summary>
    public RoleContainer _selectedRC { get; private set; }

	public List<int> scoreGoals;
	public GameObject theatreCurtains;
	public float theatreCurtainsUpOffset;
	public float theatreCurtainsSpeed;
	/// <summary>
	/// Curtain direction: 1 moving up, -1 moving down, 0 still; Update moves the curtains only
	/// while it is non-zero.
	/// </summary>
	private int theatreCurtainsMoving;
	/// <summary>
	/// Resting position captured at Start; the curtains move up to this y plus
	/// theatreCurtainsUpOffset and snap back here when lowered.
	/// </summary>
	private Vector3 theatreCurtainsInitialPos;
	
	#region Initialization

	/// <summary>
	/// Caches every handler before any loop can start, so StartGameLoop and StartTutorialLoop
	/// depend on Start having run.
	/// </summary>
	private void Start(){
		theatreActorHandler = GetComponent<TheatreActorHandler>();
		theatreRoleHandler = GetComponent<TheatreRoleHandler>();
		theatrePlayerActionHandler = GetComponent<TheatrePlayerActionHandler>();
		theatreExternalEventHandler = GetComponent<TheatreExternalEventHandler>();
		theatreActorStateHandler = GetComponent<TheatreActorStateHandler>();
		theatrePerformanceHandler = GetComponent<TheatrePerformanceHandler>();
		theatreSetupHandler = GetComponent<TheatreSetupHandler>();
		theatreAudioHandler = GetComponent<TheatreAudioHandler>();
		theatreTutorialHandler = GetComponent<TheatreTutorialHandler>();
        theatreAdaptationHandler = GetComponent<TheatreAdaptationHandler>();
        theatreBadgeHandler = GetComponent<TheatreBadgeHandler>();

        // Hands the inspector-set styles to the performance and setup handlers so their popups
        // match this component's boxes and buttons.
        theatrePerformanceHandler.SetupGuiStyle(mainBoxStyle, titleStyle, buttonStyle);
        theatreSetupHandler.SetupGuiStyle(mainBoxStyle, titleStyle, buttonStyle);

        Watcher = GetComponent<TheatreWatcher>();
		
		gameLoopStarted = false;
		roundNo = 1;
		noOfGameLoops = 1;
		fadeIn = true;
		fadeOut = false;
		waitForNextPressed = false;
		
		_spotLights = new List<Light>();
		theatreCurtainsMoving = 0;
		// With no curtains object assigned the stored position falls back to the origin.
		theatreCurtainsInitialPos = (theatreCurtains != null ? theatreCurtains.transform.position : Vector3.zero);
		// InitializeGUI lays out rects from the screen size at this moment and hides the actor
		// GUI, which GameLoop later toggles back on.
		InitializeGUI();
	}
	
	/// <summary>
	/// Advances the curtain and fade animations each frame; coroutines elsewhere only set the flags
	/// and wait for these to settle.
	/// </summary>
	private void Update(){
		if(theatreCurtainsMoving != 0){
			UpdateCurtainsMoving(Time.deltaTime);
		}
		
		// fadeIn takes priority, so if both flags were true the screen would keep darkening.
		if(fadeIn){
			UpdateFade(Time.deltaTime, 1.0f);
		} else if(fadeOut){
			UpdateFade(Time.deltaTime, -1.0f);
		}
		
		//mute button
		if(Input.GetKeyDown(KeyCode.M)){
			// The M key toggles mute at any time, inside or outside the game loop.
			theatreAudioHandler.Muted = !theatreAudioHandler.Muted;
		}
	}
	
	#endregion
	
	private void OnApplicationQuit(){
	}
	
	#region Game loop
	
	/// <summary>
	/// Resets both counters before handing control to the tutorial's own loop coroutine.
	/// </summary>
	public void StartTutorialLoop(){
		roundNo = 1;
		noOfGameLoops = 1;
		
		StartCoroutine(theatreTutorialHandler.TutorialLoop());
	}
	
	/// <summary>
	/// Resets both counters so a restarted loop counts rounds and performances from 1 again.
	/// </summary>
	public void StartGameLoop(){
		roundNo = 1;
		noOfGameLoops = 1;
		
		StartCoroutine(GameLoop());
	}
	
	public IEnumerator GameLoop(){
		// gameLoopStarted gates most of OnGUI, the stats button and the quit target, so it is set
		// before anything is drawn.
		gameLoopStarted = true;
		
		// showActorGUI starts false from InitializeGUI, so this toggle turns the actor GUI on for
		// the game.
		ShowHideGui();
		
		Watcher.CharactersGenerated(theatreActorHandler.Actors);
		Watcher.GameLoaded();

        // One rehearsal block then one performance per pass; with noOfGameLoopsBeforeDone = 3 this
        // runs three rehearsal blocks and three performances.
        while (noOfGameLoops <= noOfGameLoopsBeforeDone){
            Watcher.BeginRound(noOfGameLoops);
			
            #region RehearsalLoop
            yield return StartCoroutine(RehearsalLoop());
            Debug.Log("round loop done");
            #endregion
			
            yield return StartCoroutine(PerformanceLoop());
            Debug.Log("performance loop done");
			
			noOfGameLoops++;
			
			//if it's the last performance, no need to fade in (performanceHandler handles the transition to main menu)
			if(noOfGameLoops <= noOfGameLoopsBeforeDone){
				yield return StartCoroutine(FadeIn());
			}
		}

        // Reports the performance handler's best score to the watcher as the game's result.
        Watcher.GameEnd(theatrePerformanceHandler.GetBestScore());

        // The tutorial ending is started without being awaited, so it runs alongside GameDone
        // rather than before it.
        if (theatreTutorialHandler.IsTutorial) {
			StartCoroutine(theatreTutorialHandler.StartTutorialEnd());
		}

        yield return StartCoroutine(GameDone());

        if (theatreTutorialHandler.IsTutorial) {
			StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
		}

        gameLoopStarted = false;
	}
	
	/// <summary>
	/// Plays noOfRoundBeforePerformance rehearsal rounds; each round goes through story, entrance,
	/// optional external event, role assignment, player action and XP. Achievement popups are
	/// checked for between steps.
	/// </summary>
	private IEnumerator RehearsalLoop(){
		SetGameLoopMode(GAMELOOPTYPE.Rehearsal);
		
		roundNo = 1;
		
		//repeat for each round in a performance (rehearsals)
		while(roundNo <= noOfRoundBeforePerformance){
			// Cleared each round; only StartRehearsalWeekHistory sets it again, and only from the
			// second round of a block in a later performance cycle.
			externalEvent = null;

            Watcher.BeginRehearsal();
			
			// Roles and actor round state are reset before actors receive NewRound, so each round
			// starts with no assignments.
			ResetActorRoles();		
			
			foreach (Actor actor in theatreActorHandler.Actors) {
                actor.NewRound(GAMELOOPTYPE.Rehearsal);
			}
			
			// The story popup is shown while the screen is still black from the previous fade,
			// then FadeOut reveals the stage.
			yield return StartCoroutine(StartRehearsalWeekHistory());

            // Flipped-out actors are only given a chance to return at the first rehearsal of each
            // block.
            if (roundNo == 1) {
                yield return StartCoroutine(ReturnFlippedOutActors());

                Debug.Log("return flipped out actors done");

				//tutorial introduction to theatre involving external events, roles and role scorings
                if (noOfGameLoops == 1 && theatreAdaptationHandler.IsUsingAdaptation) {
                    yield return StartCoroutine(theatreTutorialHandler.AdaptationGUIIntroduction(theatreAdaptationHandler.GetObjectivesDescription()));
                }
				if(noOfGameLoops == 1 && theatreTutorialHandler.IsTutorial){
					yield return StartCoroutine(theatreTutorialHandler.TutorialTheatreIntroduction());
				}
			}
			
			//actors appearing
			yield return StartCoroutine(ActorsEntrance(GAMELOOPTYPE.Rehearsal));

            if (theatreBadgeHandler.AreThereAchievementsWaiting()) {
                yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
            }

            // In the tutorial, a round with no event after the first cycle shows an explanation
            // instead of nothing.
            if (externalEvent != null) {
                yield return StartCoroutine(TriggerExternalEvent(externalEvent));
                Debug.Log("external event done");
            }
            else if (theatreTutorialHandler.IsTutorial && noOfGameLoops > 1) {
				yield return StartCoroutine(theatreTutorialHandler.TutorialNoExternalEvent());
			}

            if (theatreTutorialHandler.IsTutorial) {
                // The group introduction appears once, in the very first round; the single-actor
                // introduction appears every tutorial round.
                if (noOfGameLoops == 1 && roundNo == 1) {
                    yield return StartCoroutine(theatreTutorialHandler.TutorialActorsIntroduction());
                }
                yield return StartCoroutine(theatreTutorialHandler.TutorialActorIntroduction());
            }

            if (theatreBadgeHandler.AreThereAchievementsWaiting()) {
                yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
            }

            yield return StartCoroutine(StartRoleAssignmentLoop());

            Debug.Log("Role assignment done");
			
			if(theatreBadgeHandler.AreThereAchievementsWaiting()){
				yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
			}
			
			yield return StartCoroutine(StartPlayerActionLoop());
			
			Debug.Log("player action done");
			
			if(theatreBadgeHandler.AreThereAchievementsWaiting()){
				yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
			}
			
			yield return StartCoroutine(CalculateXPOnActors());
			
			if(theatreBadgeHandler.AreThereAchievementsWaiting()){
				yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
			}
			
			// Global rehearsal number: with 3 rounds per performance, cycle 2 round 1 logs (2 - 1)
			// * 3 + 1 = 4.
			Debug.Log("Rehearsal #" + ((noOfGameLoops - 1) * noOfRoundBeforePerformance + roundNo) + " done");
			
			// Fades to black between rounds; the next round's story popup is drawn above this
			// black overlay.
			yield return StartCoroutine(FadeIn());
			
			//increment number of round
			roundNo++;
		}
	}
	
	/// <summary>
	/// Stages one performance. It picks the actors able to take part and tells their story. Then it
	/// plays the entrance, the favourite-actor choice and the bow with score. The actor GUI is
	/// hidden for the duration and restored afterwards.
	/// </summary>
	private IEnumerator PerformanceLoop(){
        // Remembers whether the actor GUI was shown so the final check puts it back only if this
        // method changed it.
        bool oldShowActorGUI = showActorGUI;
        if (showActorGUI) {
            ShowHideGui();
        }

		SetGameLoopMode(GAMELOOPTYPE.Performance);
		
		ResetActorRoles();
		
        Watcher.BeginPerformance();

		foreach (Actor actor in theatreActorHandler.Actors) {
            actor.NewRound(GAMELOOPTYPE.Performance);
		}

        List<Actor> actorsInPerformance = new List<Actor>();
        foreach (Actor actor in theatreActorHandler.Actors) {
            // Short-circuit means CheckReturnFromFlipOut is only asked of actors who are currently
            // flipped out; the list is built before ReturnFlippedOutActors runs.
            if (!actor.FlippedOut || actor.CheckReturnFromFlipOut()) {
                actorsInPerformance.Add(actor);
            }
        }
		
		yield return StartCoroutine(StartPerformanceWeekHistory(actorsInPerformance));
		//just after week history guide to avoid "No external event message"
        yield return StartCoroutine(ReturnFlippedOutActors());
		
		if(theatreTutorialHandler.IsTutorial){
			yield return StartCoroutine(theatreTutorialHandler.TutorialPerformanceIntroduction());
		}
		
		//appear on stage
		StartCoroutine(theatreAudioHandler.PlayPerformanceStart());
        yield return StartCoroutine(ActorsEntrance(GAMELOOPTYPE.Performance));

		if(theatreBadgeHandler.AreThereAchievementsWaiting()){
			yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
		}

        // With nobody on stage there is no favourite to choose, so that step is skipped.
        if (actorsInPerformance.Count > 0) {
            yield return StartCoroutine(StartFavouriteActor(actorsInPerformance));
        }

        if (theatreBadgeHandler.AreThereAchievementsWaiting()) {
            yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
        }
		
		// The score is taken once here and the same value goes to the watcher and the bow.
		int performanceScore = GetScore();
        Watcher.PerformanceEnd(performanceScore);
		//call theatrePerformanceHandler to check if it's the last performance and send message
		yield return StartCoroutine(StartPerformanceBow(actorsInPerformance, performanceScore));
		
		if(theatreBadgeHandler.AreThereAchievementsWaiting()){
			yield return StartCoroutine(theatreBadgeHandler.ShowWaitingAchievement());
		}

		yield return StartCoroutine(theatreAudioHandler.StopLoopAudio());

        // The top-left score goals are compared against this value, so they reflect the best score
        // so far rather than only this performance.
        guiScore = theatrePerformanceHandler.GetBestScore();
		yield return StartCoroutine(HideGameGuide());

        if (showActorGUI != oldShowActorGUI) {
            ShowHideGui();
        }
	}

	#endregion

    #region GUI

    //control variables
    private bool showBoxGui = false;
    /// <summary>
    /// Visibility flags read by OnGUI; the coroutines that set them wait until an OK button clears
    /// them.
    /// </summary>
    private bool showWeekHistory = false;
    private bool showLoadingNextTurn = false;
    /// <summary>
    /// Mirrors the actor handler's GUI visibility; only ShowHideGui should change it so the two
    /// stay in step.
    /// </summary>
    private bool showActorGUI = true;
	
	//styles for the GUI
	public GUIStyle titleStyle;
	public GUIStyle mainBoxStyle;
	public GUIStyle gameStateStyle;
	public GUIStyle buttonStyle;
    public GUIStyle cancelStyle;
	
	//variables for the GUI
	public Rect guiShowStatusRect;
	public Rect guiBoxRect;
	public Rect guiTextRect;
	public GUIStyle guiQuitBackgroundStyle;
    public GUIStyle guiScoreBackgroundStyle;
    public GUIStyle guiTooltipStyle;
    public Vector2 guiTooltipOffset; // offset for the tooltip (from mouse position) to the top left corner

    public Rect guiActorSetupRect;
    public Rect guiRoleSetupRect;
    public Rect guiExternalEventSetupRect;

	public Texture guiFadeTexture;
	/// <summary>
	/// Screen fade state: the overlay's alpha climbs toward opaque black while fadeIn is set and
	/// falls while fadeOut is set.
	/// </summary>
	private bool fadeIn = true;
	private bool fadeOut = false;
	/// <summary>
	/// Starts fully opaque, so the first FadeOut of a game reveals the scene from black.
	/// </summary>
	private float fadeAlpha = 1.0f;
	/// <summary>
	/// With fadeTime = 1.5 the alpha changes by 1 / 1.5 per second, taking 1.5 s to cross the whole
	/// 0 to 1 range.
	/// </summary>
	public float fadeTime = 1.5f; //how long it takes to fade
	public float blackTime = 1.0f; //how long it stays black
	
	/// <summary>
	/// Pixels per second at which the top guide bar slides in and out.
	/// </summary>
	public float guideScrollSpeed; //vertical-only speed
	
	//Game State guide (bar on top)
	private string stateGuideString = string.Empty;
	#pragma warning disable 0219
	public Vector2 guiQuitSize;
	public float guiStatsButtonWidth;
	private Rect guiGameStateRect;
	private Rect guiQuitBackgroundRect;
	private Rect guiQuitRect;
	private Rect guiStatsRect;
	private int guiScore;
	private Rect guiScoreBackgroundRect;
	private Rect guiScoreRect; // rect left to right of the other rects below to show the texts
    public Vector2 guiScoreSize;
	private Rect guiBoxGroupRect;
	private Rect guiBoxButtonRect;
	
	//Week history main menu
	private string weekStory = string.Empty;
	public float guiHistoryWidth;
	private Rect guiHistoryRect;
	private Rect guiHistoryButtonRect;
	
	//Round guide (popup in the middle, height auto adjusts to text)
	private string roundGuideString = string.Empty;
	//Purely GUIStyle
	public GUIStyle scoreGoalAchievedStyle;
	#pragma warning restore 0219
	
	//Loading GUI
	private Rect guiLoadingGroupRect;
	private Rect guiLoadingTextRect;
	private string loadingEffect;
	public Rect guiLoadingRect;
	public GUIStyle loadingTextStyle;
	
	//Game state visualization
	public Rect guiStateMarkersRect;
    public float guiStateTooltipWidth;
	public GUIStyle guiStateMarkerStyle;
	public GUIStyle guiStateBackgroundStyle;
	
	public int guiDepth = 2;
	public int stateStringFontSize = 14;
    
    /// <summary>
    /// Lays out the fixed overlay rects once, from the screen size at the time Start runs.
    /// </summary>
    private void InitializeGUI() {
        guiScore = 0;
        showLoadingNextTurn = false;
        showWeekHistory = false;
        showBoxGui = false;
        showActorGUI = false;

        // Quit box sits 5 px from the top-right corner; the quit and stats buttons are placed
        // relative to this box because they are drawn inside its group.
        guiQuitBackgroundRect = new Rect(Screen.width - guiQuitSize.x - 5, 5, guiQuitSize.x, guiQuitSize.y);
        guiQuitRect = new Rect(guiQuitSize.x - 22 - 31, 19, 31, 31);
        guiStatsRect = new Rect(36, 19, guiStatsButtonWidth, 31);
        
	    // Label width is 9 px per character of the localized word, so a 5-character label gets 45
	    // px.
	    guiScoreRect = new Rect(32, 28, Local.STR[TheatreStrings.score].Length * 9, 31);
        // Adds 24 px per score goal plus guiScoreSize.x; for a 45 px label, 3 goals and
        // guiScoreSize.x = 20 the box is 137 px wide.
        guiScoreBackgroundRect = new Rect(5, 5, guiScoreRect.width + scoreGoals.Count * 24 + guiScoreSize.x, guiScoreSize.y);

        // Centres the box horizontally, then shifts it by guiBoxRect.x; the 60 x 30 OK button is
        // centred and placed 80 px above the box's bottom.
        guiBoxGroupRect = new Rect((Screen.width - guiBoxRect.width) / 2 + guiBoxRect.x, guiBoxRect.y, guiBoxRect.width, guiBoxRect.height);
        guiBoxButtonRect = new Rect((guiBoxRect.width - 60) / 2, guiBoxRect.height - 80, 60, 30);

        // Fills the gap between score box and quit box with 5 px margins. On a 1024 px screen with
        // a 100 px quit box (x = 919) and a score box ending at 142, this gives x = 147 and width
        // 767. Height stays 0 until ShowGameGuide sizes it.
        guiGameStateRect = new Rect(guiScoreBackgroundRect.x + guiScoreBackgroundRect.width + 5, 0, guiQuitBackgroundRect.x - guiScoreBackgroundRect.x - guiScoreBackgroundRect.width - 10, 0);

		// Loading panel is centred the same way, with its text inset 60 px on every side.
		guiLoadingGroupRect = new Rect((Screen.width - guiLoadingRect.width) / 2 + guiLoadingRect.x, guiLoadingRect.y, guiLoadingRect.width, guiLoadingRect.height);
		guiLoadingTextRect = new Rect(60, 60, guiLoadingGroupRect.width - 120, guiLoadingGroupRect.height - 120);
		loadingEffect = ".";
    }
	
	/// <summary>
	/// Draw order matters: the fade overlay comes after the guide bar and OK box, so those are
	/// darkened. Loading, history, quit and score are drawn later and stay visible over black.
	/// </summary>
	private void OnGUI(){
		if(gameLoopStarted){
            // Game state at the top of the screen, also handles button status for continuing to next round
			if(stateGuideString != string.Empty){
                // While waitForNextPressed is set the bar becomes a blinking button, and clicking
                // it releases the WaitForNextPressed coroutine.
                if (waitForNextPressed) {
                    // GUI.color is global to the IMGUI pass, so it is restored right after the bar
                    // to keep the tint off later controls.
                    Color tempColor = GUI.color;
					
					GUI.color = guiWaitForNextFadeColor;
                    if (GUI.Button(guiGameStateRect, stateGuideString, gameStateStyle)) {
                        waitForNextPressed = false;
                    }
                    GUI.color = tempColor;
                } else {
                    GUI.Label(guiGameStateRect, stateGuideString, gameStateStyle);
                }
			}
			
			//Show text and ok button
			if(showBoxGui){
				GUI.BeginGroup(guiBoxGroupRect, mainBoxStyle);
				GUI.Label(guiTextRect, roundGuideString, titleStyle);
				if(GUI.Button(guiBoxButtonRect, Local.STR[TheatreStrings.ok], buttonStyle)){
					//remove guide/popup and continue theatre loop to next state
					showBoxGui = !showBoxGui;
				}
				GUI.EndGroup();
			}
			//Draw fading black copyrect
			if(fadeIn || fadeOut){
				Color c = GUI.color;
				GUI.color = new Color(0,0,0,fadeAlpha);
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), guiFadeTexture);
				GUI.color = c;	
			}
			//Loading GUI
			if(showLoadingNextTurn){
				DrawLoadingTurn();
			}
			//Rehearsal summary
			if(showWeekHistory){
				DrawHistoryGUI();
			}
		}
		DrawGeneralGUI();
        DrawScore();
		if(gameLoopStarted){
			DrawGameStateGUI();
		}
	}

	/// <summary>
	/// fadeDir is +1 to darken and -1 to lighten; the clamp keeps alpha between 0 and 1 however
	/// long the flag stays set.
	/// </summary>
	private void UpdateFade(float deltaTime, float fadeDir){
		fadeAlpha += fadeDir * (1 / fadeTime) * deltaTime;
		fadeAlpha = Mathf.Clamp01(fadeAlpha);
	}
    
    /// <summary>
    /// The quit button reloads the Theater scene during a game and goes to the Hub otherwise.
    /// </summary>
    private void DrawGeneralGUI(){
        GUI.BeginGroup(guiQuitBackgroundRect, guiQuitBackgroundStyle);
        if (GUI.Button(guiQuitRect, string.Empty, cancelStyle)) {
            if (gameLoopStarted) {
                Application.LoadLevel("Theater");
            } else {
                Application.LoadLevel("Hub");
            }
        }

        // The stats toggle works only during a game and while no fade flag is set.
        GUI.enabled = gameLoopStarted && !fadeIn && !fadeOut;
        if (GUI.Button(guiStatsRect, Local.STR[TheatreStrings.stats], buttonStyle)) {
            ShowHideGui();
        }
        GUI.enabled = true;

        GUI.EndGroup();
    }
	
	/// <summary>
	/// Draws one marker per rehearsal round plus a wider performance marker, filling those already
	/// reached.
	/// </summary>
	private void DrawGameStateGUI(){
		// Read before BeginGroup shifts coordinates, so it stays in screen space for the Contains
		// test below.
		Vector2 mousePos = Event.current.mousePosition; // mouse position to display tooltip properties

        Vector2 markerSize = new Vector2(29, 19);
        Rect innerMarkerRect = new Rect(3, 3, markerSize.x - 6, markerSize.y - 6);
		// Markers are 29 px wide with a 2 px gap; with 3 rounds they start at x 0, 31 and 62 and
		// the 45 px performance marker at 93.
		Rect performanceMarkerRect = new Rect((markerSize.x + 2) * noOfRoundBeforePerformance, 0, markerSize.x+16, markerSize.y);
		
		//first group for markers & performance box
		GUI.BeginGroup(guiStateMarkersRect);
		
			//markers for rounds
			for(int i = 0; i < noOfRoundBeforePerformance; i++){
				GUI.BeginGroup(new Rect((markerSize.x + 2) * i, 0, markerSize.x, markerSize.y), guiStateBackgroundStyle);
                // Rounds below roundNo are filled, so round 2 shows the first two markers lit.
                if (i < roundNo && gameLoopStarted) {
                    GUI.Label(innerMarkerRect, string.Empty, guiStateMarkerStyle);
                }
				GUI.EndGroup();
			}
			
			//marker for next performance
			GUI.BeginGroup(performanceMarkerRect, guiStateBackgroundStyle);
			if(theatreActorStateHandler.gameLoopType == GAMELOOPTYPE.Performance && gameLoopStarted){
				GUI.Label(new Rect(3, 3, performanceMarkerRect.width-6, performanceMarkerRect.height-6), string.Empty, guiStateMarkerStyle);
            }
			GUI.EndGroup();
			
		GUI.EndGroup();
        if (guiStateMarkersRect.Contains(mousePos) && gameLoopStarted) {
            DrawGameStateTooltip(mousePos);
        }
	}

    /// <summary>
    /// Draws the score label and one 24 px box per goal, greyed out until guiScore reaches that
    /// goal.
    /// </summary>
    private void DrawScore(){
        GUI.BeginGroup(guiScoreBackgroundRect, guiScoreBackgroundStyle);
        GUI.Label(guiScoreRect, Local.STR[TheatreStrings.score], titleStyle);

        // show score goals
        for (int i = 0; i < scoreGoals.Count; i++) {
            GUI.enabled = guiScore >= scoreGoals[i];
            GUI.BeginGroup(new Rect(guiScoreRect.x + guiScoreRect.width + 24 * i, 26, 24, 24));
            // A goal of zero or less is shown as a question mark instead of its number.
            GUI.Label(new Rect(0, 0, 24, 24), (scoreGoals[i] > 0 ? scoreGoals[i].ToString() : "?"), scoreGoalAchievedStyle);
            GUI.EndGroup();
            GUI.enabled = true;
        }

        GUI.enabled = true;
        GUI.EndGroup();
    }

    /// <summary>
    /// Builds the tooltip from localized templates. During rehearsal it adds the rounds still left:
    /// with 3 rounds at round 1 that count is 2, and at round 3 the no-remaining message is used
    /// instead.
    /// </summary>
    private void DrawGameStateTooltip(Vector2 pos) {
        string text;
        if (theatreActorStateHandler.gameLoopType == GAMELOOPTYPE.Performance) {
            text = string.Format(Local.STR[TheatreStrings.tooltipGameStatePerformance], noOfGameLoops);
        } else {
            text = string.Format(Local.STR[TheatreStrings.tooltipGameStateRehearsal], roundNo);
            if (roundNo >= noOfRoundBeforePerformance) {
                text += string.Format(Local.STR[TheatreStrings.tooltipGameStateNotRemaining], noOfGameLoops);
            } else {
                text += string.Format(Local.STR[TheatreStrings.tooltipGameStateRemaining], noOfRoundBeforePerformance - roundNo, noOfGameLoops);
            }
        }

        // Height comes from the tooltip style wrapping the text at the fixed tooltip width.
        Rect rect = CreateTooltipRect(pos.x, pos.y, guiStateTooltipWidth, guiTooltipStyle.CalcHeight(new GUIContent(text), guiStateTooltipWidth));
        GUI.Label(rect, text, guiTooltipStyle);
    }

    /// <summary>
    /// Places the box at the cursor plus guiTooltipOffset. On an axis where it would run past the
    /// screen edge, it flips to the other side of the cursor. Example: x = 700, offset 10, width
    /// 200 on an 800 px screen gives 910, which is past the edge, so relX = 700 - 10 - 200 = 490.
    /// </summary>
    public Rect CreateTooltipRect(float x, float y, float width, float height) {
        float relX = x + guiTooltipOffset.x + width < Screen.width ? x + guiTooltipOffset.x : x - guiTooltipOffset.x - width;
        float relY = y + guiTooltipOffset.y + height < Screen.height ? y + guiTooltipOffset.y : y - guiTooltipOffset.y - height;

        return new Rect(relX, relY, width, height);
    }
	
	private void DrawHistoryGUI(){
		GUI.Label(guiHistoryRect, weekStory, mainBoxStyle);
		if(GUI.Button(guiHistoryButtonRect, Local.STR[TheatreStrings.ok], buttonStyle)){
			showWeekHistory = !showWeekHistory;
		}
	}
	
	private void TurnOnLoadingGUI(){
		showLoadingNextTurn = true;
		// The dot animation coroutine ends by itself once TurnOffLoadingGUI clears the flag.
		StartCoroutine(LoadingEffect());
	}
	
	private void TurnOffLoadingGUI(){
		showLoadingNextTurn = false;
	}
	
	private void DrawLoadingTurn(){
		GUI.BeginGroup(guiLoadingGroupRect, mainBoxStyle);
		GUI.Label(guiLoadingTextRect, Local.STR[TheatreStrings.loadingRehearsalString]+"\n\n"+loadingEffect, loadingTextStyle);
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Adds a dot roughly every 0.2 s plus a frame, wrapping back to one dot once the string passes
	/// 10 characters.
	/// </summary>
	private IEnumerator LoadingEffect(){
		loadingEffect = ".";
		
		while(showLoadingNextTurn){
			yield return new WaitForSeconds(0.2f);
			loadingEffect += ".";
			if(loadingEffect.Length > 10){
				loadingEffect = ".";
			}
		    yield return null;
		}
	}

	/// <summary>
	/// Shows the central OK box with the given text and returns only after the player presses OK.
	/// </summary>
	private IEnumerator ShowGUIBoxWithOK(string roundString){
		showBoxGui = true;
		
		roundGuideString = roundString;
		
		while(showBoxGui){
			yield return null;
		}
	}
	
	/// <summary>
	/// Sizes the story box to the text's wrapped height at guiHistoryWidth and centres it on
	/// screen, then waits for OK. The 90 x 30 button sits centred with its bottom 60 px above the
	/// box's bottom edge.
	/// </summary>
	private IEnumerator ShowGUIWeekHistory(string story){
        Vector2 buttonSize = new Vector2(90, 30);
        float historyHeight = mainBoxStyle.CalcHeight(new GUIContent(story), guiHistoryWidth);
        guiHistoryRect = new Rect((Screen.width - guiHistoryWidth) / 2, (Screen.height - historyHeight) / 2, guiHistoryWidth, historyHeight);
        guiHistoryButtonRect = new Rect(guiHistoryRect.x + (guiHistoryRect.width - buttonSize.x) / 2, guiHistoryRect.y + guiHistoryRect.height - buttonSize.y - 60, buttonSize.x, buttonSize.y);

		weekStory = story;
		showWeekHistory = true;
		
		while(showWeekHistory){
			yield return null;
		}
		
	}
	
	// used during transition from performance to rehearsal loop to ensure actors returned from hiding before allowing user to continue
	bool waitForNextPressed = false;
    public Vector2 guiWaitForNextBlinkRange;
    public float guiWaitForNextBlinkSpeed;
	/// <summary>
	/// Grey level of the blinking bar; r, g and b are always set to the same value.
	/// </summary>
	Color guiWaitForNextFadeColor;
	/// <summary>
	/// Shows msg in the top bar and blinks it until the player clicks it, then slides it away.
	/// </summary>
	public IEnumerator WaitForNextPressed(string msg) {
		// Local blink direction, separate from the screen-fade field of the same name.
		bool fadeIn = false;
		
		guiWaitForNextFadeColor = Color.white;
		waitForNextPressed = true;
		yield return StartCoroutine(ShowGameGuide(msg));

		// The grey level starts at white and moves at guiWaitForNextBlinkSpeed per second between
		// the two range values. With range (0.5, 1) and speed 1, each half of the blink takes 0.5
		// s.
		while (waitForNextPressed) {
			float delta = guiWaitForNextBlinkSpeed * Time.deltaTime;
			if (fadeIn) {
				if (guiWaitForNextFadeColor.r < guiWaitForNextBlinkRange[1]) {
					guiWaitForNextFadeColor.r = guiWaitForNextFadeColor.g = guiWaitForNextFadeColor.b = Mathf.MoveTowards(guiWaitForNextFadeColor.r, guiWaitForNextBlinkRange[1], delta);
				} else {
					fadeIn = false;
				}
			} else {
				if (guiWaitForNextFadeColor.r > guiWaitForNextBlinkRange[0]) {
					guiWaitForNextFadeColor.r = guiWaitForNextFadeColor.g = guiWaitForNextFadeColor.b = Mathf.MoveTowards(guiWaitForNextFadeColor.r, guiWaitForNextBlinkRange[0], delta);
				} else {
					fadeIn = true;
				}
			}
			yield return null;
		}
		yield return StartCoroutine(HideGameGuide());
	}

	/// <summary>
	/// Sizes the top bar to the wrapped message height, starts it just above the screen and slides
	/// it down to y = 0. Every guide shares this one rect, so only one guide can show at a time.
	/// </summary>
	public IEnumerator ShowGameGuide(string msg){
		//scroll from top
		float height = gameStateStyle.CalcHeight(new GUIContent(msg), guiGameStateRect.width);
		guiGameStateRect = new Rect(guiGameStateRect.x, -height, guiGameStateRect.width, height);
		stateGuideString = msg;
		
		while(guiGameStateRect.y < 0){
			guiGameStateRect.y = Mathf.MoveTowards(guiGameStateRect.y, 0, guideScrollSpeed * Time.deltaTime);
			yield return null;
		}
		yield return null;
	}
	
	/// <summary>
	/// Slides the bar back up until it is fully off screen, then clears the text so OnGUI stops
	/// drawing it.
	/// </summary>
	public IEnumerator HideGameGuide(){
		while(guiGameStateRect.y > -guiGameStateRect.height){
			guiGameStateRect.y = Mathf.MoveTowards(guiGameStateRect.y, -guiGameStateRect.height, guideScrollSpeed * Time.deltaTime);
			yield return null;
		}
		stateGuideString = string.Empty;
		
		yield return null;
	}

    public Rect GUIGameStateRect {
        get { return guiGameStateRect; }
    }

    #region quit & restart
    #pragma warning disable 0219
    public string savedGamePath;
    #pragma warning restore 0219
	
	/// <summary>
	/// Ends a game: outside the tutorial it saves the game to savedGamePath formatted with the
	/// current time. It then shows the end guide and summary, fades to black and loads the Hub
	/// scene.
	/// </summary>
	protected IEnumerator GameDone(){
        if (!theatreTutorialHandler.IsTutorial) {
            theatreSetupHandler.SaveFullXML(string.Format(savedGamePath, DateTime.Now));
        }
		yield return StartCoroutine(ShowGameGuide(Local.STR[TheatreStrings.gameEndGuide]));
        yield return StartCoroutine(theatrePerformanceHandler.ShowGameDone(!theatreTutorialHandler.IsTutorial));
		yield return StartCoroutine(FadeIn());
        Application.LoadLevel("Hub");
    }

    public IEnumerator ShowSaveGame() {
        yield return StartCoroutine(theatreSetupHandler.ShowSaveFullXML());
    }
    #endregion

    #endregion
    
    #region Wait between steps
	
    /// <summary>
    /// Shows the loading panel while polling every half second plus a frame. External events are
    /// checked except in the very first round, then roles are checked. The panel is hidden once
    /// both are ready.
    /// </summary>
    private IEnumerator CheckIfAllLoaded(){
    	TurnOnLoadingGUI();
    	if(noOfGameLoops == 1 && roundNo == 1){
			Debug.Log("First round! dont check External events preloading");
		}	else {
			Debug.Log("Checking external events preloading...");
			while(!theatreExternalEventHandler.IsExternalEventPreloaded()){
				yield return new WaitForSeconds(0.5f);
		        yield return null;
			}
			Debug.Log("External Events preloading checked!");
		}
    	Debug.Log("Checking roles for rehearsal preloading...");
		while(!theatreRoleHandler.AreRolesPreloaded()){
			yield return new WaitForSeconds(0.5f);
	        yield return null;
		}
		Debug.Log("Roles for assignment preloading checked!");
		
		TurnOffLoadingGUI();
    }
    
    #endregion
	
	/// <summary>
	/// Raises the curtains and waits for them. Every actor still present then starts walking at
	/// once, forward for a performance and back for a rehearsal. Awaiting them one after another
	/// means the wait lasts about as long as the slowest walk.
	/// </summary>
	private IEnumerator ActorsEntrance(GAMELOOPTYPE roundType){
		
		yield return StartCoroutine(StartMovingCurtainsUp());
		
		foreach (Actor actor in theatreActorHandler.Actors) {
			if (!actor.FlippedOut) {
				if (roundType == GAMELOOPTYPE.Performance) {
					StartCoroutine(actor.WalkForward());
				} else {
					StartCoroutine(actor.WalkBack());
				}
			}
		}

		foreach (Actor actor in theatreActorHandler.Actors) {
			if (!actor.FlippedOut) {
				if (roundType == GAMELOOPTYPE.Performance) {
					yield return StartCoroutine(actor.WaitUntilForward());
				} else {
					yield return StartCoroutine(actor.WaitUntilBack());
				}
			}
		}

		// Lowering the curtains is not awaited, so the next step begins while they come down.
		StartCoroutine(StartMovingCurtainsDown());
	}
	
	/// <summary>
	/// Sets the darkening flag and waits fadeTime + blackTime; with 1.5 and 1.0 that is 2.5 s, the
	/// last second fully black. The flag stays set until FadeOut clears it.
	/// </summary>
	public IEnumerator FadeIn(){
		fadeIn = true;
		yield return new WaitForSeconds(fadeTime + blackTime);
	}
	
	/// <summary>
	/// Clears darkening and lightens for fadeTime; once fadeOut is cleared OnGUI no longer draws
	/// the overlay at all.
	/// </summary>
	public IEnumerator FadeOut(){
		fadeIn = false;
		fadeOut = true;
		yield return new WaitForSeconds(fadeTime);
		fadeOut = false;
	}
	
	#region Spotlights
	
	/// <summary>
	/// A null actor is turned into a null list, which switches every spotlight off.
	/// </summary>
	public void ChangeSpotLightLookAt(Actor target) {
        ChangeSpotLightLookAt(target == null ? null : new List<Actor> { target });
	}

    /// <summary>
    /// Points one pooled spotlight at each target and selects each target's GUI; spare lights are
    /// switched off.
    /// </summary>
    public void ChangeSpotLightLookAt(List<Actor> targets) {
		if(targets == null){
			TurnSpotLightOff();
			return;
		}

        int noOfActors = targets.Count;
        int noOfLights = _spotLights.Count;
        
        // if we have less spotlights than needed then create more
        if (noOfActors > noOfLights) {
            for (int i = 0, needed = noOfActors - noOfLights; i < needed; i++) {
                CreateNewLight();
            }
        }

        // unselect any already selected actors as we always unselect all selected after
        theatreActorHandler.UnselectActors();

        // point at the specified targets
        for (int i = 0; i < noOfActors; i++) {
            Light light = _spotLights[i];
            // set look at position of the spotlight
            light.transform.LookAt(targets[i].transform);
            // The prefab's offset rotation is applied on top of the look-at direction.
            light.transform.Rotate(spotLightOffset);
            // turn on the light
            light.GetComponent<Light>().enabled = true;
            // select the specified actor GUI
            theatreActorHandler.SelectActors(targets[i]);
        }

        // turn off the rest of the lights
        for (int i = noOfActors; i < noOfLights; i++) {
            _spotLights[i].GetComponent<Light>().enabled = false;
        }
	}
	
	public void TurnSpotLightOff(){
		theatreActorHandler.UnselectActors();
        // turn off all the lights
        foreach (Light light in _spotLights) {
            light.enabled = false;
        }
	}

    // creates light using the preset in the prefab
    private Light CreateNewLight() {
        GameObject light = Instantiate(spotLightPrefab) as GameObject;
        light.name = "SpotLight" + _spotLights.Count;
        _spotLights.Add(light.GetComponent<Light>());

        return light.GetComponent<Light>();
    }

	#endregion
    
    private IEnumerator ReturnFlippedOutActors() {
        yield return StartCoroutine(theatreActorStateHandler.ExecuteReturnFlippedOutActors());
    }
    
    #region Actor related methods
	
	/// <summary>
	/// The state handler's loop type is also read by the game-state markers and tooltip.
	/// </summary>
	protected void SetGameLoopMode(GAMELOOPTYPE gameLoopType){
		theatreActorStateHandler.gameLoopType = gameLoopType;
        theatreActorHandler.SetActorsGameState(gameLoopType);
	}

    /// <summary>
    /// Performance score is the actors' player score plus the adaptation objectives' points when
    /// adaptation is in use, otherwise plus 0.
    /// </summary>
    private int GetScore(){
        int scoreOfAdaptation = theatreAdaptationHandler.IsUsingAdaptation ? theatreAdaptationHandler.GetObjectivesAchievedPoints() : 0;
        int finalScore = theatreActorHandler.GetPlayerScore() + scoreOfAdaptation;

        return finalScore;
    }

    private void ResetActorRoles() {
        theatreRoleHandler.ResetRoles();
        theatreActorHandler.ResetActorsForNewRound();
    }
    
    /// <summary>
    /// Flips the local flag and the actor handler's GUI together so PerformanceLoop can restore the
    /// earlier state.
    /// </summary>
    private void ShowHideGui() {
        showActorGUI = !showActorGUI;
        theatreActorHandler.ShowHideActorGUI();
    }
    
    #region XP
	//After performance check xp for each actor that was on stage
    protected IEnumerator CalculateXPOnActors(){
		// The player is switched to passive so no input is taken while XP is worked out.
		playerController.playerGS = THEATREGAMESTATE.passive;
		yield return StartCoroutine(theatreActorStateHandler.ExecuteCheckActorsXPGain(theatreActorHandler.Actors));
	}

    public IEnumerator StartActorsConflictResolution() {
        playerController.playerGS = THEATREGAMESTATE.actorsconflicresolution;
        yield return StartCoroutine(theatreActorStateHandler.ExecuteActorsConflictResolution(theatreActorHandler.Actors));
    }
    
    #endregion
	
	#endregion
	
	#region Start roles
	
	#region Role Assignment Loop
	
	//Start on role assigning

    private IEnumerator StartRoleAssignmentLoop() {
        // wait for all roles to be preloaded from the external events triggered, precaution!
        yield return StartCoroutine(theatreRoleHandler.PreloadRolesForRound(theatreActorHandler.Actors));
        // reset the actors for new round
        theatreActorHandler.ResetActorsForNewRound();
        // iterate through active actors, give preloaded rehearsalsroles to active actors who have not taken roles
        // give new roles if no rehearsal role is avaiable!
        // --- creates list -> if it is a tutorial then provide role types sent from TheatreTutorialHandler ---
        theatreRoleHandler.SetupRolesForRound();
        
        playerController.playerGS = THEATREGAMESTATE.roleAssignment;

        List<ROLETYPETHEATRE> rolesForRound = new List<ROLETYPETHEATRE>();
        foreach (RoleContainer rc in theatreRoleHandler.roleObjects) {
            rolesForRound.Add(rc.roleType);
        }

        Watcher.RolesGenerated(rolesForRound.ToArray());


        yield return StartCoroutine(theatreRoleHandler.RoleAssignmentLoop());
    }
    
    #region role drag & drop & assignment
    
    /// <summary>
    /// Stores the dragged container both here and on the player controller, which both take part in
    /// the drop.
    /// </summary>
    public void StartDragAssignRoleElement(RoleContainer rge) {
		_selectedRC = rge;
		playerController.selectedRGE = rge;
	}
	
	/// <summary>
	/// Tries the actor whose GUI is under the mouse first, then whatever the player controller's
	/// drop returns. A flipped-out actor is rejected. On failure the drag selection is cleared and
	/// false is returned.
	/// </summary>
	public bool DropAssignRoleElement(){
		// assign role element here!
		Actor actor = theatreActorHandler.CheckMouseOnActorGUI();
		if(actor != null && !actor.FlippedOut){
			SetActorOnSelectedRoleContainer(actor);
			return true;
		}
		else{
			actor = playerController.DropRole();
			if(actor != null && !actor.FlippedOut){
				SetActorOnSelectedRoleContainer(actor);
				return true;
			}
			else{
				_selectedRC = null;
				playerController.selectedRGE = null;
				
				return false;
			}
		}
	}

	// assigns temporary role to actor
    private void SetActorOnSelectedRoleContainer(Actor actor) {
		if(actor != null){
			actor.TemporaryAssignRole(_selectedRC);
            theatreRoleHandler.SetRoleContainer(_selectedRC, actor);
		} else {
            // reset the role container (sorty of unset)
			_selectedRC.ResetRC();
		}
		_selectedRC = null;
		playerController.selectedRGE = null;
		TurnSpotLightOff();
	}
	
	// called from OnMouseCuts of rolegui when it's clicked
	public void UnsetActorFromRole(RoleContainer role) {
        if (role == _selectedRC) {
            playerController.selectedRGE = null;
            _selectedRC = null;
            TurnSpotLightOff();
        }
		
		theatreRoleHandler.UnsetRoleContainer(role);
	}
	
	// called when continue is pressed on role assignment
	//Organize the role assignment to state machine
    public IEnumerator SendRoleListToStateHandler(List<RoleContainer> rcList) {
        Watcher.PlayerRolesAttribution(rcList.ToArray());

        yield return StartCoroutine(theatreActorStateHandler.ExecuteRoleAssignment(new List<RoleContainer>(rcList)));
    }
    
    #region tutorial specific
    
    /// <summary>
    /// Gives free actors (present and without a temporary role) to unassigned containers in list
    /// order. Already assigned containers are skipped without using an actor. Example: 2 free
    /// actors and 3 unassigned containers fill the first two, and the method returns at the third.
    /// </summary>
    public void AssignAutoRoles(List<RoleContainer> rcList){
		List<Actor> freeActors = new List<Actor>();
		foreach (Actor actor in theatreActorHandler.Actors) {
			if (!actor.FlippedOut) {
				if (actor.TemporaryAssignedRole == null) {
					freeActors.Add(actor);
				}
			}
		}
		
		for(int i = 0; i < rcList.Count; i++){
			if(freeActors.Count > 0){
				if(!rcList[i].hasBeenAssigned){
					StartDragAssignRoleElement(rcList[i]);
					SetActorOnSelectedRoleContainer(freeActors[0]);
					playerController.selectedRGE = null;
					
					freeActors.RemoveAt(0);
				}
			} else {
				return;
			}
		}
	}
	
	/// <summary>
	/// Assigns the container to the first free actor in the actor list; if none is free nothing
	/// changes.
	/// </summary>
	public void AssignRoleElementToAnyActor(RoleContainer rge){
		foreach (Actor actor in theatreActorHandler.Actors) {
			if (!actor.FlippedOut) {
				if (actor.TemporaryAssignedRole == null) {
					StartDragAssignRoleElement(rge);
					SetActorOnSelectedRoleContainer(actor);
					playerController.selectedRGE = null;
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// True when every actor not flipped out has a temporary role, including when there are no such
	/// actors.
	/// </summary>
	public bool AllCharactersWithRoles(){
		foreach (Actor actor in theatreActorHandler.Actors) {
			if (!actor.FlippedOut) {
				if (actor.TemporaryAssignedRole == null) {
					return false;
				}
			}
		}
		
		return true;
	}
	
	#endregion
	
	#endregion
	
	#endregion
	
	#endregion
	
	#region Player action
	
	private IEnumerator StartPlayerActionLoop(){
		// The player state switches to action mode before the handler's loop starts taking
		// choices.
		playerController.playerGS = THEATREGAMESTATE.playerAction;
		yield return StartCoroutine(theatrePlayerActionHandler.PlayerActionLoop());
	}
	
	public void SetActorAsActionTarget(Actor actor){
		StartCoroutine(actor.WalkForward());
	}
	
	public void ResetActorAsActionTarget(Actor actor){
		StartCoroutine(actor.WalkBack());
	}
	
	public bool HasPlayerSelectedAction(){
		return theatrePlayerActionHandler.playerSelectedActionCard;
	}
	
	public PlayerAction GetPlayerSelectedAction(){
		return theatrePlayerActionHandler.selectedAction;
	}
	
	public Actor GetActorGUIOnMouse() {
		return theatreActorHandler.CheckMouseOnActorGUI();
	}
	
	/// <summary>
	/// A null action skips straight to resolving conflicts between actors.
	/// </summary>
	public IEnumerator ExecutePlayerAction(PlayerAction action){
		playerController.playerGS = THEATREGAMESTATE.passive;

		if(action != null){
			yield return StartCoroutine(theatreActorStateHandler.ExecutePlayerAction(action));
		} else {
			yield return StartCoroutine(StartActorsConflictResolution());
		}
	}
	
	#endregion
	
	#region External Events
    
    #pragma warning disable 0219
	/// <summary>
	/// Set by StartRehearsalWeekHistory and read by RehearsalLoop to decide whether to trigger an
	/// event that round.
	/// </summary>
	private ExternalEvent externalEvent; //carrying variable used by Rehearsal and Performance Loop to pass to display and functionality
    #pragma warning restore 0219
	
	/// <summary>
	/// Gives every target a weight of 1 for the state handler; a target listed twice would make
	/// Dictionary.Add throw.
	/// </summary>
	private IEnumerator TriggerExternalEvent(ExternalEvent externalEvent){
		playerController.playerGS = THEATREGAMESTATE.externalEvent;
		
		List<Actor> actorsBeingTargetOfExternalEvent = externalEvent.Targets;
        Dictionary<Actor, int> affectedActorsDict = new Dictionary<Actor, int>();

        foreach (Actor actor in actorsBeingTargetOfExternalEvent) {
            affectedActorsDict.Add(actor, 1);
        }

        Watcher.ExternalEvent(actorsBeingTargetOfExternalEvent.ToArray());
		
		yield return StartCoroutine(theatreActorStateHandler.ExecuteExternalEvent(affectedActorsDict));
	}
	#endregion
	
	#region Difficulty Ranking
	
	/// <summary>
	/// Builds and shows the rehearsal story and fades the stage in. The first round of the game
	/// gets the opening text. The first round of a later cycle notes that no event happened, and
	/// the final cycle also gets the last-performance notice. From round 2 an external event is
	/// loaded and its story added.
	/// </summary>
	private IEnumerator StartRehearsalWeekHistory(){
		string story = string.Format(Local.STR[TheatreStrings.newRound], roundNo);
		
		if(noOfGameLoops == 1 & roundNo == 1){
			story += string.Format(Local.STR[TheatreStrings.firstMessageString], noOfGameLoopsBeforeDone, noOfRoundBeforePerformance);
		}
		else{
			List<Actor> returningActors = theatreActorStateHandler.GetActorsReturnFromFlipOut();
			List<Actor> flippedOutActors = theatreActorStateHandler.GetActorsSkipFromFlipOut();
			
			story += Local.STR[TheatreStrings.turnMessagePrefix];
			
			if(roundNo == 1){
				story += Local.STR[TheatreStrings.noExternalEventMessage];
				if(noOfGameLoops == noOfGameLoopsBeforeDone){
					story += Local.STR[TheatreStrings.lastPerformanceMessage];
				}
			}else{
				yield return StartCoroutine(theatreExternalEventHandler.PreloadExternalEvent(theatreActorHandler.Actors));
				externalEvent = theatreExternalEventHandler.GetExternalEvent();
				// The event text gets the rounds left including this one: with 3 rounds at round 2
				// it receives 2.
				story += string.Format(externalEvent.EventStory, noOfRoundBeforePerformance - roundNo + 1);
			}
			
			//Check for actors skipping rehearsal
			if(flippedOutActors.Count > 0){
				story += string.Format(Local.STR[TheatreStrings.rehearsalFlipOutActorsMessage], Actor.EnumerateActors(flippedOutActors));
			}
			
			//Check for actors returning from hiding
			if(returningActors.Count > 0){
				story += string.Format(Local.STR[TheatreStrings.rehearsalReturningActorsMessage], Actor.EnumerateActors(returningActors));
			}
			
			story += string.Format(Local.STR[TheatreStrings.rehearsalMessageSufix], noOfRoundBeforePerformance - roundNo + 1);
		}
		
		yield return StartCoroutine(ShowGUIWeekHistory(story));
		
		yield return StartCoroutine(FadeOut());
	}
	
	/// <summary>
	/// Tells the performance story: all actors present, some present by name, or cancelled when
	/// none are. It starts the matching audience loop, then fades the stage in.
	/// </summary>
	private IEnumerator StartPerformanceWeekHistory(List<Actor> actorsInPerformance){
		string story = string.Format(Local.STR[TheatreStrings.newPerformance], noOfGameLoops);
        List<Actor> returningActors = theatreActorStateHandler.GetActorsReturnFromFlipOut();
        List<Actor> flippedOutActors = theatreActorStateHandler.GetActorsSkipFromFlipOut();

		//make audience alive
        if (actorsInPerformance.Count == theatreActorHandler.Actors.Count) {
			story += Local.STR[TheatreStrings.performanceAllActorsInPlay];
			StartCoroutine(theatreAudioHandler.PlayLoopPerformanceAudience());
		}else if(actorsInPerformance.Count > 0){
			story += string.Format(Local.STR[TheatreStrings.performanceSomeActorsInPlay], Actor.EnumerateActors(actorsInPerformance));
			StartCoroutine(theatreAudioHandler.PlayLoopPerformanceAudience());
		}else{
			story += Local.STR[TheatreStrings.performanceCancelled];
			StartCoroutine(theatreAudioHandler.PlayLoopPerformanceCancelled());
		}
		
		//Check for actors skipping rehearsal
		if(flippedOutActors.Count > 0){
			story += string.Format(Local.STR[TheatreStrings.performanceFlipOutActorsMessage], Actor.EnumerateActors(flippedOutActors));
		}
		
		//Check for actors returning from hiding
		if(returningActors.Count > 0){
			story += string.Format(Local.STR[TheatreStrings.performanceReturningActorsMessage], Actor.EnumerateActors(returningActors));
		}
		
		story += Local.STR[TheatreStrings.performanceMessageSufix];
		
		yield return StartCoroutine(ShowGUIWeekHistory(story));
		
		yield return StartCoroutine(FadeOut());
	}
	
	/// <summary>
	/// The tutorial supplies both the favourite and the role it gets; otherwise the performance
	/// handler picks the most valuable actor present. The default role is passed on only in the
	/// tutorial path.
	/// </summary>
	private IEnumerator StartFavouriteActor(List<Actor> actorsInPerformance) {
        ROLETYPETHEATRE favouriteNewRole = ROLETYPETHEATRE.Figurant;
        Actor favourite;
		if(theatreTutorialHandler.IsTutorial){
			KeyValuePair<Actor, ROLETYPETHEATRE> favouritePair = theatreTutorialHandler.GetFavouriteActor();
			favourite = favouritePair.Key;
			favouriteNewRole = favouritePair.Value;
		}else{
            favourite = theatrePerformanceHandler.GetMostValuableActor(actorsInPerformance);
		}
        

		yield return StartCoroutine(ShowGameGuide(Local.STR[TheatreStrings.favouriteSelectionGuide]));
        yield return StartCoroutine(theatrePerformanceHandler.ShowFavourite(actorsInPerformance, favourite));
		yield return StartCoroutine(HideGameGuide());
		
		if(theatreTutorialHandler.IsTutorial){
			yield return StartCoroutine(theatreTutorialHandler.StartTutorialPerformanceResult(favourite, favouriteNewRole));
            yield return StartCoroutine(theatreActorStateHandler.ExecuteFavouriteActor(favourite, favouriteNewRole));
		}else{
			yield return StartCoroutine(theatreActorStateHandler.ExecuteFavouriteActor(favourite));
		}
		
		if(theatreTutorialHandler.IsTutorial){
			yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
		}
	}
	
	/// <summary>
	/// Wraps the performance handler's bow in the tutorial's score message when in the tutorial.
	/// </summary>
	private IEnumerator StartPerformanceBow(List<Actor> actorsInPerformance, int perfomanceScore){
		if(theatreTutorialHandler.IsTutorial){
			yield return StartCoroutine(theatreTutorialHandler.StartTutorialPerformanceScore());
		}
		
		yield return StartCoroutine(theatrePerformanceHandler.StartPerformanceBow(actorsInPerformance, perfomanceScore));
		
		if(theatreTutorialHandler.IsTutorial){
			yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
		}
	}
	#endregion
	
	#region Curtains
	/// <summary>
	/// Moves the curtains along y by direction times speed. Going up it stops once past the raised
	/// height, without snapping; going down it snaps exactly back to the resting position.
	/// </summary>
	private void UpdateCurtainsMoving(float deltaTime){
				theatreCurtains.transform.position += new Vector3(0, theatreCurtainsMoving * theatreCurtainsSpeed * deltaTime, 0);
			if(theatreCurtainsMoving == 1){
				if(theatreCurtains.transform.position.y >= theatreCurtainsInitialPos.y + theatreCurtainsUpOffset){
					theatreCurtainsMoving = 0;
				}
			}
			if(theatreCurtainsMoving == -1){
				if(theatreCurtains.transform.position.y <= theatreCurtainsInitialPos.y){
					theatreCurtains.transform.position = theatreCurtainsInitialPos;
					theatreCurtainsMoving = 0;
				}
			}
	}
	
	/// <summary>
	/// Starts raising the curtains and waits until Update reports they have stopped.
	/// </summary>
	public IEnumerator StartMovingCurtainsUp(){
		theatreCurtainsMoving = 1;
		yield return StartCoroutine(WaitForCurtainsMove());
	}
	
	public IEnumerator StartMovingCurtainsDown(){
		theatreCurtainsMoving = -1;
		yield return StartCoroutine(WaitForCurtainsMove());
	}
	
	/// <summary>
	/// Polls each frame until UpdateCurtainsMoving sets the direction back to 0.
	/// </summary>
	private IEnumerator WaitForCurtainsMove(){
		while(theatreCurtainsMoving != 0){
			yield return null;
		}
	}
	
	#endregion
}
