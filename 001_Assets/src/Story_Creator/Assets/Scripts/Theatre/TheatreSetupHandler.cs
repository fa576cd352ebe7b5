/*
 * Runs the pre-game setup screens for the theatre game and then hands control to the game manager.
 * Start collects the sibling handlers and copies the three objective lists. It precomputes every
 * GUI rect and loads the actor pool, then makes the mode menu the first screen. OnGUI draws
 * whichever screen the guiMenuToDraw delegate holds, plus an overlay from guiSubMenuToDraw while
 * showSubMenuGUI is set, and button handlers move between screens by swapping these delegates.
 * Every mode except the tutorial ends in FinishSetup, which chooses the role and external-event
 * generators from modeSelected, starts actor setup, sets setupComplete and starts the game loop.
 * The cast is shared state: theatreActorHandler.listOfActorsAvailable is replaced or edited by
 * random generation, XML loading, adaptation and the edit/cancel snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 0414

/// <summary>
/// These attributes make Unity add the three listed components alongside this one; the other
/// handlers fetched in Start are only looked up, not added.
/// </summary>
[RequireComponent( typeof( TheatreRandomGenerator ) )]
[RequireComponent( typeof( TheatreXMLHandler ) )]
[RequireComponent( typeof( TheatreAdaptationHandler ) )]
public class TheatreSetupHandler : MonoBehaviour
{
	/// <summary>
	/// When true, the adaptation button opens the objective picker already showing the suggested
	/// objectives; when false, the suggestions are used as they are and the game starts at once.
	/// </summary>
	public bool editableObjectives;
	/// <summary>
	/// Five thresholds, matching the five zeros that ReturnToMainMenu writes; the tutorial uses
	/// them, and LoadFullXML assigns them before the scripted branches overwrite them.
	/// </summary>
	public List<int> defaultScoreGoals = new List<int>() { 4, 8, 12, 16, 20 };
	// XML Tutorial full script
	public string xmlFileTutorial = "data/theatre/theatre-tutorial.xml";
	// XML Actors' pool
	public string xmlFileActorsPool = "data/theatre/theatre-actorspool.xml";
	// XML complete scripted game
	public string xmlFileToLoad = "data/theatre/theatre-config.xml";
	// XML complete scripted game to save
	public string xmlFileToSave = "data/theatre/theatre-config-1.xml";
	// XML first part of 2 situations scripted (script 1)
	public string xmlFileScript1 = string.Empty;
	// XML second part of 2 situations scripted (script 2)
	public string xmlFileScript2 = string.Empty;

	// <SUGGESTION SYSTEM>
	// List of objectives (character goals) to be chosen
	private List<MicroObjective> roleObjectives, mediationObjectives, finalObjectives;
	/// <summary>
	/// Chosen objective for each category, filled by SuggestAdaptationObjectives and changed by
	/// clicks in DrawAdaptationGUI; FinishSetup passes a null choice on as an empty name.
	/// </summary>
	private MicroObjective roleObjectiveSelected, mediationObjectiveSelected, finalObjectiveSelected;
	// </SUGGESTION_SYSTEM>
	private TheatreActorHandler theatreActorHandler;
	private TheatreRoleHandler theatreRoleHandler;
	private TheatreExternalEventHandler theatreExternalEventHandler;
	
	private TheatreRandomGenerator theatreRandomGenerator;
	private TheatreXMLHandler theatreXMLHandler;
	private TheatreTutorialHandler theatreTutorialHandler;
	private TheatreAdaptationHandler theatreAdaptationHandler;
	private TheatreGameManager theatreGameManager;

	/// <summary>
	/// While false, OnGUI keeps drawing the current menu screen; FinishSetup and StartTutorial set
	/// it, after which only an open overlay is still drawn.
	/// </summary>
	private bool setupComplete;
	/// <summary>
	/// Read from the male actor prefab; used for its background texture sizes in layout and passed
	/// to ActorSetup.GUIsetup.
	/// </summary>
	private Actor actorPrefab;

	/// <summary>
	/// FinishSetup branches on this value, and any value it does not match, None included, falls
	/// through to the random generator.
	/// </summary>
	private enum THEATREMODESELECTED { None, Normal, Scripted, Scripted1, Scripted2, Adaptation };
	private THEATREMODESELECTED modeSelected;

	// <GUI Setup>
	// How deep in the drawing order the GUI will be
	public int guiDepth = 1;
	public GUIStyle guiTitleStyle;
	public Texture2D guiModeButtonBackground;
	public GUIStyle guiModeButtonStyle;
	public GUIStyle guiSetupTitleStyle;
	/// <summary>
	/// Group rect for the mode menu; the mode backgrounds are centred horizontally inside its
	/// width.
	/// </summary>
	public Rect guiModeRect;
	/// <summary>
	/// Top of the first mode background inside the group; the title label is drawn 60 px above it.
	/// </summary>
	public float guiModeYOffset;
	// Vertical distribution of mode buttons
	public Vector2 guiModeButtonOffset;
	// Scenario options
	public GUIStyle guiSetupOptionStyle;
	public GUIStyle guiSetupActiveOptionStyle;
	
	// </GUI Setup>

	// Methods to draw GUI
	private delegate void DrawMenuGUI( Vector2 mousePos );
	/// <summary>
	/// guiMenuToDraw is the current full screen and guiSubMenuToDraw is the overlay drawn over it
	/// while showSubMenuGUI is true.
	/// </summary>
	private DrawMenuGUI guiMenuToDraw, guiSubMenuToDraw;

	// Style of all buttons
	private GUIStyle buttonStyle;
	// Style of the main box where this GUI is drawn in
	private GUIStyle mainBoxStyle;

	/// <summary>
	/// Set by SetupGuiStyle together with mainBoxStyle and buttonStyle, and used for the titles of
	/// the XML dialogs.
	/// </summary>
	private GUIStyle stringStyle;

	// Rects for drawing modes GUI
	private List<Rect> guiModeButtonsRects;
	/// <summary>
	/// Four entries each, one per mode button, in the order tutorial, script 1, script 2,
	/// adaptation.
	/// </summary>
	private List<Rect> guiModeBackgroundRects;

	// Error message box
	public float guiErrorWidth;
	/// <summary>
	/// Recomputed for each message in ShowErrorMessage, because the box height depends on the text.
	/// </summary>
	private Rect guiErrorRect;
	private Rect guiErrorButtonRect;
	private string errorMessage;

	// Determines whether the sub GUI should be drawn or not
	private bool showSubMenuGUI;

	// Style for Adaptation Objectives menu
	public Vector2 guiPlayerStatsWindowPos;
	public Vector2 guiObjectiveWindowPos;
	public Texture2D guiPlayerStatsProtoTexture;
	private Rect guiObjectiveWindowRect;
	private Rect guiAdaptationTitleRect;
	private Rect guiAdaptationNextRect;
	private Rect guiAdaptationCancelRect;
	/// <summary>
	/// Three rects in the order role, mediation, final, stacked vertically inside the objective
	/// window.
	/// </summary>
	private List<Rect> guiObjectivesGroupsRects;
	private Rect guiObjectiveTitleRect;
	/// <summary>
	/// Row rects in group-local coordinates that all three groups share; there are as many rows as
	/// the longest objective list has entries.
	/// </summary>
	private List<Rect> guiObjectivesChecksRects;
	/// <summary>
	/// Sized to guiPlayerStatsProtoTexture, which is drawn as its background.
	/// </summary>
	private Rect guiPlayerStatsWindowRect;
	public Texture2D guiAdaptationPrototypeTexture;
	private Rect guiAdaptationProtoGroupRect;
	private Rect guiAdaptationProtoTexRect;
	private Rect guiAdaptationProtoCancel;
	private Rect guiAdaptationProtoOk;

	// Global Variables for XMLFullLoader GUI
	// The GUI box has the same size of the XML loader box
	public Rect guiXMLLoaderRect;
	public GUIStyle guiXMLTextAreaStyle;

	// Style for actors GUI setup
	public Rect guiActorSetupRect;
	/// <summary>
	/// Strip holding one actor card per required actor plus the checkbox row beneath; the confirm
	/// screen reuses its height.
	/// </summary>
	private Rect guiActorSetupInfoRect;
	public int guiActorInfoOffset;
	public GUIStyle guiActorLeftStyle, guiActorRightStyle;
	public GUIStyle guiCheckboxInactiveStyle, guiCheckboxActiveStyle;
	/// <summary>
	/// Copy of the cast taken when the editor opens, so that Cancel there can restore it; null
	/// means there is nothing to restore.
	/// </summary>
	private List<ActorSetup> previousActorSetup;
	private Rect guiActorsTitleRect;
	/// <summary>
	/// Two rects: generate random actors, and load actors from a script.
	/// </summary>
	private List<Rect> actorsSetupOptionsRects;
	private Rect guiActorsNextRect, guiActorsCancelRect;

	/// <summary>
	/// One RoleContainer per ROLETYPETHEATRE value, built in InitializeActorSetupGUI.
	/// </summary>
	private Dictionary<ROLETYPETHEATRE, RoleContainer> _rolesContainers;

	// Variables to control which actors are randomized or not 
	private List<bool> actorsToRandomize;
	/// <summary>
	/// Parallel to guiActorsToRandomizeRects: one flag per required actor, all starting true,
	/// marking which slots "generate random" replaces.
	/// </summary>
	private List<Rect> guiActorsToRandomizeRects;

	// GUI Box to confirm actors
	public Rect guiConfirmRect;
	/// <summary>
	/// Laid out in InitializeConfirmGUI relative to guiConfirmRect; guiConfirmEditActorRect shares
	/// the start button's row.
	/// </summary>
	private Rect guiConfirmActorsRect, guiConfirmTitleRect, guiConfirmButtonRect, guiConfirmCancelRect;
	private Rect guiConfirmEditActorRect;

	/// <summary>
	/// Order matters here: the handlers must be fetched and actorPrefab and the objective lists set
	/// before any Initialize call reads them, and InitializeActorSetupGUI must run before
	/// InitializeConfirmGUI because the latter reuses guiActorSetupInfoRect.height.
	/// </summary>
	private void Start()
	{
		setupComplete = false;
		showSubMenuGUI = false;

		// Clear previous actors
		previousActorSetup = null;

		modeSelected = THEATREMODESELECTED.None;

		// Get everything we need from the actor GameObject
		theatreGameManager = GetComponent<TheatreGameManager>();
		theatreActorHandler = GetComponent<TheatreActorHandler>();
		theatreRoleHandler = GetComponent<TheatreRoleHandler>();
		theatreExternalEventHandler = GetComponent<TheatreExternalEventHandler>();
		theatreRandomGenerator = GetComponent<TheatreRandomGenerator>();
		theatreXMLHandler = GetComponent<TheatreXMLHandler>();

		theatreTutorialHandler = GetComponent<TheatreTutorialHandler>();
		theatreAdaptationHandler = GetComponent<TheatreAdaptationHandler>();

		// Needed before InitializeActorSetupGUI, which sizes the actor strip from this prefab's
		// background texture.
		actorPrefab = theatreActorHandler.maleActorPrefab.GetComponent<Actor>();

		// <SUGGESTION SYSTEM> Get objectives to sample
		roleObjectives = new List<MicroObjective>( MicroObjectiveHandler.instance.RoleObjectives.Values );
		// The dictionary values are copied into lists so each objective keeps a fixed index that
		// matches its row rect between frames.
		mediationObjectives = new List<MicroObjective>( MicroObjectiveHandler.instance.MediationObjectives.Values );
		finalObjectives = new List<MicroObjective>( MicroObjectiveHandler.instance.FinalObjectives.Values );
		// </SUGGESTION SYSTEM>

		InitializeGeneralGUI();
		InitializeActorSetupGUI();
		InitializeAdaptationGUI();
		InitializeActorGUI();
		InitializeConfirmGUI();

		// The mode menu is the first screen; later screens are reached by replacing this delegate.
		guiMenuToDraw = new DrawMenuGUI( DrawGeneralGUI );

		// <ACTORPOOL> Get the actors for pool
		try
		{
			// If loading throws, SetActorsPool is skipped and the generator keeps whatever pool it
			// already has.
			List<ActorSetup> actorPool = theatreXMLHandler.LoadActorsPool( xmlFileActorsPool );
			theatreRandomGenerator.SetActorsPool( actorPool );
		}
		// <ACTORPOOL> In case there was an error loading the pool
		catch( TheatreXMLHandlerException ex )
		{
			// Opens the error overlay, which greys out the mode menu until OK is pressed.
			ShowErrorMessage( string.Format( Local.STR[TheatreStrings.actorsPoolXmlError], xmlFileActorsPool ) );
			Debug.Log( "Could not open Actors' pool file. Using default actors instead. Reason:" );
			Debug.Log( ex.Message );
		}
		// </ACTORPOOL>
	}

	/// <summary>
	/// Receives the styles used for the main boxes, plain text and buttons on every screen drawn
	/// here.
	/// </summary>
	public void SetupGuiStyle( GUIStyle bgStyle, GUIStyle ss, GUIStyle buttonstyle )
	{

		buttonStyle = buttonstyle;
		mainBoxStyle = bgStyle;
		stringStyle = ss;
	}

	/// <summary>
	/// Single exit for non-tutorial modes, and modeSelected must be set before it is called; each
	/// branch sets RoleGen and ExternalEventGen to the same source so that roles and events come
	/// from one generator. theatreActorHandler.StartSetup then builds from listOfActorsAvailable as
	/// each branch left it.
	/// </summary>
	private void FinishSetup()
	{
		// MANUAL MODE
		if( modeSelected == THEATREMODESELECTED.Adaptation )
		{
			// Adaptation replaces the score goals with the adaptation handler's star goals.
			theatreGameManager.scoreGoals = theatreAdaptationHandler._starsGoals;
			// Setups adaptation
			theatreAdaptationHandler.SetupAdaptation( roleObjectiveSelected != null ? roleObjectiveSelected.objectiveName : string.Empty,
													 mediationObjectiveSelected != null ? mediationObjectiveSelected.objectiveName : string.Empty,
													 finalObjectiveSelected != null ? finalObjectiveSelected.objectiveName : string.Empty );
			// Builds the cast from the selected objectives and tops it up with random actors; see
			// GenerateActorsFromAdaptation.
			GenerateActorsFromAdaptation();
			theatreRoleHandler.RoleGen = theatreAdaptationHandler;
			theatreExternalEventHandler.ExternalEventGen = theatreAdaptationHandler;
		}
		// XML MODE
		else if( modeSelected == THEATREMODESELECTED.Scripted )
		{
			theatreRoleHandler.RoleGen = theatreXMLHandler;
			theatreExternalEventHandler.ExternalEventGen = theatreXMLHandler;
		}
		// XML MODE - FIRST SCRIPT
		else if( modeSelected == THEATREMODESELECTED.Scripted1 )
		{
			// We load it and treat it as adaptation
			LoadFullXML( xmlFileScript1 );
			// LoadFullXML has just assigned defaultScoreGoals, so this line must come after it for
			// the adaptation goals to win.
			theatreGameManager.scoreGoals = theatreAdaptationHandler._starsGoals;
			// Script 1 fixes two objectives by name and leaves the final one empty.
			theatreAdaptationHandler.SetupAdaptation( MediationObj_Help3Actors.NAME,
													 MediationObj_HelpFurious.NAME,
													 string.Empty );
			// Roles and events come from the loaded script, while the adaptation handler holds
			// only the objectives set above.
			theatreRoleHandler.RoleGen = theatreXMLHandler;
			theatreExternalEventHandler.ExternalEventGen = theatreXMLHandler;
		}
		// XML MODE - SECOND SCRIPT
		else if( modeSelected == THEATREMODESELECTED.Scripted2 )
		{
			// We load it and treat it as adaptation
			LoadFullXML( xmlFileScript2 );
			// This also overrides the default goals that LoadFullXML assigned.
			theatreGameManager.scoreGoals = theatreAdaptationHandler._starsGoals;
			// Script 2 has no role objective and fixes the mediation and final ones.
			theatreAdaptationHandler.SetupAdaptation( string.Empty,
													 MediationObj_DontInterveneAll.NAME,
													 FinalObj_ShieldAll.NAME );
			theatreRoleHandler.RoleGen = theatreXMLHandler;
			theatreExternalEventHandler.ExternalEventGen = theatreXMLHandler;
		}
		// RANDOM MODE
		else
		{
			
			// Reached for every mode not matched above; both generators use random content.
			theatreRoleHandler.RoleGen = theatreRandomGenerator;
			theatreExternalEventHandler.ExternalEventGen = theatreRandomGenerator;
		}
		// Runs after every branch has settled listOfActorsAvailable, so setup uses the final cast.
		theatreActorHandler.StartSetup();
		setupComplete = true;
		// Begin the game
		theatreGameManager.StartGameLoop();
	}

	/// <summary>
	/// Bypasses FinishSetup and modeSelected: the cast is picked from the pool and StartSetup runs
	/// first, so theatreActorHandler.Actors is read afterwards for the role setup. The tutorial
	/// handler then drives roles and events.
	/// </summary>
	private void StartTutorial()
	{
		theatreGameManager.scoreGoals = defaultScoreGoals;
		// Create actors
		theatreActorHandler.listOfActorsAvailable = theatreTutorialHandler.GetActorsForTutorial( theatreRandomGenerator._actorsPool );
		theatreActorHandler.StartSetup();
		// Setups roles and their parameters
		theatreTutorialHandler.SetupActorsForTutorial( theatreActorHandler.Actors );
		theatreRoleHandler.RoleGen = theatreTutorialHandler;
		theatreExternalEventHandler.ExternalEventGen = theatreTutorialHandler;
		setupComplete = true;
		// Start the game
		theatreGameManager.StartTutorialLoop();
	}

	/// <summary>
	/// Replaces the whole cast with numberOfActorsRequiredForGame newly generated actors.
	/// </summary>
	private void RandomizeActors()
	{
		// Create random actors according to the amount needed
		List<ActorSetup> actors = theatreRandomGenerator.GenerateActors( theatreActorHandler.numberOfActorsRequiredForGame );
		theatreActorHandler.listOfActorsAvailable = actors;
	}

	// Overloaded method to randomize only a few actors given their positions in the list of actors
	private void RandomizeActors( List<int> positions )
	{
		// Create random actors according to the amount needed
		List<ActorSetup> actors = theatreRandomGenerator.GenerateActors( positions.Count, theatreActorHandler.listOfActorsAvailable );
		// The i-th new actor goes to slot positions[i]; for example, positions {0, 2} generates
		// two actors for slots 0 and 2 and leaves slot 1 unchanged. An empty list generates none
		// and changes nothing.
		for( int i = 0, count = positions.Count; i < count; ++i )
		{
			theatreActorHandler.listOfActorsAvailable[positions[i]] = actors[i];
		}
	}

	/// <summary>
	/// Suggests the adaptation objectives.
	/// </summary>
	public void SuggestAdaptationObjectives()
	{
		// The component is looked up on each call; GiveSuggestions writes all three selections
		// through out parameters.
		SuggestionSystemPlayerManager suggestionSystemPlayerManager = GetComponent<SuggestionSystemPlayerManager>();

		// Asks for the suggestion and gets all three objectives: ROLE, MEDIATION and FINAL.
		suggestionSystemPlayerManager.GiveSuggestions( out roleObjectiveSelected, out mediationObjectiveSelected, out finalObjectiveSelected );
	}

	/// <summary>
	/// Adaptation actors come first and random ones fill the rest: with 5 required actors and 2
	/// returned for the objectives, 3 random actors are generated, with the current adaptation
	/// actors passed as the second argument.
	/// </summary>
	private void GenerateActorsFromAdaptation()
	{
		// Get actors of each objective
		List<ActorSetup> adaptationActors = theatreAdaptationHandler.GetActorsFromAdaptation( theatreRandomGenerator._actorsPool,
																							 roleObjectiveSelected,
																							 mediationObjectiveSelected,
																							 finalObjectiveSelected );

		// Complete with random actors
		List<ActorSetup> randomActors = theatreRandomGenerator.GenerateActors( theatreActorHandler.numberOfActorsRequiredForGame - adaptationActors.Count, adaptationActors );

		// We need all actors chosen, so let's put them in a list
		List<ActorSetup> chosenActors = new List<ActorSetup>();
		chosenActors.AddRange( adaptationActors );
		chosenActors.AddRange( randomActors );

		// The adaptation handler gets the full cast before it becomes the actor handler's list.
		theatreAdaptationHandler.InitializeAdaptationActors( chosenActors );
		// Update actors setup
		theatreActorHandler.listOfActorsAvailable = chosenActors;
	}

	/// <summary>
	/// Restores the cast saved by SavePreviousActors, rebuilds the card GUI for it, and clears the
	/// snapshot so that a second cancel does nothing.
	/// </summary>
	private void ResetActors()
	{
		if( previousActorSetup != null )
		{
			theatreActorHandler.listOfActorsAvailable.Clear();
			theatreActorHandler.listOfActorsAvailable = previousActorSetup;
			InitializeActorGUI();
			previousActorSetup = null;
		}
	}

	/// <summary>
	/// Copies each actor with ActorSetup.Clone into a new list, which ResetActors puts back if
	/// editing is cancelled.
	/// </summary>
	private void SavePreviousActors()
	{
		previousActorSetup = new List<ActorSetup>();
		foreach( ActorSetup actor in theatreActorHandler.listOfActorsAvailable )
		{
			previousActorSetup.Add( ActorSetup.Clone( actor ) );
		}
	}

	/// <summary>
	/// Zeroes the five score goals and shows the mode menu again; modeSelected and the objective
	/// selections are left as they were.
	/// </summary>
	private void ReturnToMainMenu()
	{
		theatreGameManager.scoreGoals = new List<int>() { 0, 0, 0, 0, 0 };
		guiMenuToDraw = new DrawMenuGUI( DrawGeneralGUI );
	}

	#region XML HANDLER METHODS
	/// <summary>
	/// Exceptions from theatreXMLHandler.LoadFullXML propagate to the caller; on success the cast
	/// becomes a new list built from the handler's actors, and the score goals are reset to the
	/// defaults.
	/// </summary>
	private void LoadFullXML( string configpath )
	{
		theatreXMLHandler.LoadFullXML( configpath );
		theatreActorHandler.listOfActorsAvailable = new List<ActorSetup>( theatreXMLHandler.Actors.ToArray() );
		theatreGameManager.scoreGoals = defaultScoreGoals;
	}

	private void LoadXMLActors( string configpath )
	{
		theatreXMLHandler.LoadXMLActors( configpath );
		// Unlike LoadFullXML, this assigns the handler's own Actors list rather than a new list.
		theatreActorHandler.listOfActorsAvailable = theatreXMLHandler.Actors;
	}

	/// <summary>
	/// Writes actors, then the external-event history, then the role history, between StartWriter
	/// and CloseWriter.
	/// </summary>
	public void SaveFullXML( string configpath )
	{
		TheatreXMLWriter xmlwriter = new TheatreXMLWriter( configpath );
		
		xmlwriter.StartWriter();
		xmlwriter.WriteActors( theatreActorHandler.listOfActorsAvailable );
		xmlwriter.WriteExternalEvents( theatreExternalEventHandler.ExternalEventHistory );
		xmlwriter.WriteRolesForAssignment( theatreRoleHandler.RolesHistory );
		xmlwriter.CloseWriter();
	}

	private void SaveXMLActors( string configpath )
	{
		TheatreXMLWriter xmlwriter = new TheatreXMLWriter( configpath );

		xmlwriter.StartWriter();
		xmlwriter.WriteActors( theatreActorHandler.listOfActorsAvailable );
		xmlwriter.CloseWriter();
	}

	/// <summary>
	/// Opens the save dialog as an overlay and yields once per frame until something clears
	/// showSubMenuGUI, whether saving, cancelling or dismissing an error.
	/// </summary>
	public IEnumerator ShowSaveFullXML()
	{
		guiSubMenuToDraw = new DrawMenuGUI( DrawXMLFullSaverGUI );
		showSubMenuGUI = true;
		while( showSubMenuGUI )
		{
			yield return null;
		}
	}

	#endregion

	#region GUI
	/// <summary>
	/// While an overlay is open, the menu beneath is drawn with GUI.enabled false, so it is visible
	/// but ignores input; the overlay itself is drawn enabled.
	/// </summary>
	private void OnGUI()
	{
		Vector2 mousePos = Event.current.mousePosition;
		// Sets this script's depth in Unity's GUI draw order from the inspector value.
		GUI.depth = guiDepth;
		if( !setupComplete )
		{
			// Don't need the main menu GUI anymore if we are showing any sub menu
			GUI.enabled = !showSubMenuGUI;
			guiMenuToDraw( mousePos );
		}
		if( showSubMenuGUI )
		{
			GUI.enabled = true;
			guiSubMenuToDraw( mousePos );
			GUI.enabled = false;
		}
	}
	#endregion

	#region General GUI
	/// <summary>
	/// Builds four stacked mode backgrounds and a button rect inside each one.
	/// </summary>
	private void InitializeGeneralGUI()
	{
		guiModeBackgroundRects = new List<Rect>();
		guiModeButtonsRects = new List<Rect>();

		// The first background is centred in guiModeRect; the texture width is halved in integer
		// division, so with a group width of 800 and a 301 px texture, x = 400 - 150 = 250.
		Rect initialModeRect = new Rect( ( guiModeRect.width / 2f ) - ( guiModeButtonBackground.width / 2 ),
										guiModeYOffset,
										guiModeButtonBackground.width,
										guiModeButtonBackground.height );

		for( int i = 0; i < 4; ++i )
		{
			// Each background sits one texture height below the previous one: y = guiModeYOffset +
			// height * i.
			guiModeBackgroundRects.Add( new Rect( initialModeRect.x, initialModeRect.y + ( initialModeRect.height * i ), initialModeRect.width, initialModeRect.height ) );
			// The button is offset inside its background by guiModeButtonOffset and sized to the
			// button style's normal texture.
			guiModeButtonsRects.Add( new Rect( guiModeBackgroundRects[i].x + guiModeButtonOffset.x,
											  guiModeBackgroundRects[i].y + guiModeButtonOffset.y,
											  guiModeButtonStyle.normal.background.width,
											  guiModeButtonStyle.normal.background.height ) );
		}
	}

	/// <summary>
	/// Draws the mode menu; a click acts in the same OnGUI pass, either starting a mode or
	/// switching to the objective picker.
	/// </summary>
	private void DrawGeneralGUI( Vector2 mousePos )
	{
		GUI.BeginGroup( guiModeRect, mainBoxStyle );
		// Start Game screen
		GUI.Label( new Rect( 0, guiModeBackgroundRects[0].y - 60, guiModeRect.width, 60f ), Local.STR[TheatreStrings.title], guiTitleStyle );

		// Modes GUI
		for( int i = 0, count = 4; i < count; ++i )
		{
			// The backgrounds are drawn before the buttons so the buttons render on top.
			GUI.DrawTexture( guiModeBackgroundRects[i], guiModeButtonBackground );
		}
		// Tutorial (First button)
		if( GUI.Button( guiModeButtonsRects[0], Local.STR[TheatreStrings.tutorialMode], guiModeButtonStyle ) )
		{
			StartTutorial();
		}

		// Scripted GUI 1 (second button)
		if( GUI.Button( guiModeButtonsRects[1], Local.STR["mdt-script1"], guiModeButtonStyle ) )
		{
			modeSelected = THEATREMODESELECTED.Scripted1;
			// modeSelected is set first because FinishSetup branches on it.
			FinishSetup();
		}

		// Scripted GUI 2 (Third button)
		if( GUI.Button( guiModeButtonsRects[2], Local.STR["mdt-script2"], guiModeButtonStyle ) )
		{
			modeSelected = THEATREMODESELECTED.Scripted2;
			FinishSetup();
		}

		// Adaptation model (Fourth button)
		if( GUI.Button( guiModeButtonsRects[3], Local.STR[TheatreStrings.adaptationMode], guiModeButtonStyle ) )
		{
			modeSelected = THEATREMODESELECTED.Adaptation;
			// Suggestions are filled in before both paths, so the picker opens with them
			// highlighted and the direct path uses them.
			SuggestAdaptationObjectives();
			// Editable objectives
			if( editableObjectives )
				guiMenuToDraw = new DrawMenuGUI( DrawAdaptationGUI );
			else
				FinishSetup();
		
		}
		GUI.EndGroup();
	}
	#endregion

	#region SUB GUI SETUP
	/// <summary>
	/// Measures the text height for the fixed width and centres the box on screen; the 90x30 OK
	/// button is centred horizontally, its bottom edge 60 px above the box's bottom. Any open
	/// overlay is replaced.
	/// </summary>
	private void ShowErrorMessage( string message )
	{
		float msgWidth = guiErrorWidth;
		float msgHeight = theatreGameManager.mainBoxStyle.CalcHeight( new GUIContent( message ), msgWidth );
		Vector2 buttonSize = new Vector2( 90f, 30f );

		// Prepare rect
		guiErrorRect = new Rect( ( Screen.width - msgWidth ) / 2, ( Screen.height - msgHeight ) / 2, msgWidth, msgHeight );
		guiErrorButtonRect = new Rect( guiErrorRect.x + ( ( guiErrorRect.width - buttonSize.x ) / 2 ),
									  guiErrorRect.y + guiErrorRect.height - buttonSize.y - 60,
									  buttonSize.x,
									  buttonSize.y );
		errorMessage = message;
		guiSubMenuToDraw = new DrawMenuGUI( DrawErrorMessage );
		showSubMenuGUI = true;
	}

	/// <summary>
	/// Pressing OK only hides the overlay; the screen underneath is unchanged.
	/// </summary>
	private void DrawErrorMessage( Vector2 mousePos )
	{
		GUI.Label( guiErrorRect, errorMessage, theatreGameManager.mainBoxStyle );
		if( GUI.Button( guiErrorButtonRect, Local.STR[TheatreStrings.ok], theatreGameManager.buttonStyle ) )
		{
			showSubMenuGUI = false;
		}
	}
	#endregion

	#region ADAPTATION MODE GUI
	/// <summary>
	/// Box width is 400 + 200 = 600, and each group sits at x = 100 with height 30 + 30 × count.
	/// For example, with 3 role objectives, group 0 starts at y = 120 with height 120, so group 1
	/// starts at 260. The Next button sits 10 px below the third group, and the window is 50 px
	/// taller than that button's bottom edge.
	/// </summary>
	private void InitializeAdaptationGUI()
	{
		float btnSizeX = 180f;
		float btnSizeY = 40f;
		Vector2 choiceBox = new Vector2( 400f, 30f );
		float boxHeight = 0f;

		// Width of the complete box
		float boxWidth = choiceBox.x + 200;

		// Title box
		guiAdaptationTitleRect = new Rect( 0f, 60f, boxWidth, 60f );

		// Title box for choices
		guiObjectiveTitleRect = new Rect( 0, 0, choiceBox.x, 30f );

		// Role objectives
		guiObjectivesChecksRects = new List<Rect>();
		// Sizing the rows to the longest list lets every group index rows 0 to count - 1.
		for( int i = 0, count = Mathf.Max(roleObjectives.Count, mediationObjectives.Count, finalObjectives.Count); i < count; ++i )
		{
			Rect tempChoiceRect = new Rect( 0,
										   guiObjectiveTitleRect.height + ( i * choiceBox.y ),
										   choiceBox.x,
										   choiceBox.y );
			guiObjectivesChecksRects.Add( tempChoiceRect );
		}

		guiObjectivesGroupsRects = new List<Rect>();
		guiObjectivesGroupsRects.Add( new Rect( 100,
											   guiAdaptationTitleRect.y + guiAdaptationTitleRect.height,
											   choiceBox.x,
											   guiObjectiveTitleRect.height + ( choiceBox.y * roleObjectives.Count ) ) );

		guiObjectivesGroupsRects.Add( new Rect( 100,
											   guiObjectivesGroupsRects[0].y + guiObjectivesGroupsRects[0].height + 20,
											   choiceBox.x,
											   guiObjectiveTitleRect.height + ( choiceBox.y * mediationObjectives.Count ) ) );

		guiObjectivesGroupsRects.Add( new Rect( 100,
											   guiObjectivesGroupsRects[1].y + guiObjectivesGroupsRects[1].height + 20,
											   choiceBox.x,
											   guiObjectiveTitleRect.height + ( choiceBox.y * finalObjectives.Count ) ) );

		// Next button
		guiAdaptationNextRect = new Rect(
		(boxWidth - btnSizeX ) / 2,
		guiObjectivesGroupsRects[2].y + guiObjectivesGroupsRects[2].height + 10,
		btnSizeX,
		btnSizeY );

		// Desired box height
		boxHeight = guiAdaptationNextRect.y + guiAdaptationNextRect.height + 50;

		// Rects of windows
		guiObjectiveWindowRect = new Rect( guiObjectiveWindowPos.x, guiObjectiveWindowPos.y, boxWidth, boxHeight );

		// Cancel button relative to window
		Texture2D cancelTexture = theatreGameManager.cancelStyle.normal.background;
		// The cancel button is placed 60 px in from the window's right edge and 60 px down, using
		// the cancel texture's size.
		guiAdaptationCancelRect = new Rect( guiObjectiveWindowRect.width - cancelTexture.width - 60,
										   60,
										   cancelTexture.width,
										   cancelTexture.height );

		guiPlayerStatsWindowRect = new Rect( guiPlayerStatsWindowPos.x,
											guiPlayerStatsWindowPos.y,
											guiPlayerStatsProtoTexture.width,
											guiPlayerStatsProtoTexture.height );
	}

	/// <summary>
	/// Each group's rows are in local coordinates, so the mouse is shifted by the window and group
	/// offsets before Rect.Contains. Clicking a row makes it the only selection in its category,
	/// and no row can be deselected; the last hovered row becomes the tooltip.
	/// </summary>
	private void DrawAdaptationGUI( Vector2 mousePos )
	{
		Vector2 localPos;
		MicroObjective tooltipObjective = null;

		GUI.BeginGroup( guiObjectiveWindowRect, mainBoxStyle );
		GUI.Label( guiAdaptationTitleRect, Local.STR[TheatreStrings.adaptationMenuTitle], guiSetupTitleStyle );
		//   DRAW ROLE STUFF
		localPos = new Vector2( mousePos.x - guiObjectivesGroupsRects[0].x - guiObjectiveWindowRect.x, mousePos.y - guiObjectivesGroupsRects[0].y - guiObjectiveWindowRect.y );
		GUI.BeginGroup( guiObjectivesGroupsRects[0] );
		GUI.Label( guiObjectiveTitleRect, Local.STR[TheatreStrings.adaptationRoleObjectivesTitle], guiTitleStyle );
		for( int i = 0, count = roleObjectives.Count; i < count; ++i )
		{
			string rectName = Local.STR[TheatreStrings.GetObjectiveName( roleObjectives[i] )];
			// The active style is chosen by reference comparison with the current selection.
			if( GUI.Button( guiObjectivesChecksRects[i], rectName, (roleObjectiveSelected == roleObjectives[i] ? guiSetupActiveOptionStyle : guiSetupOptionStyle) ) )
			{
				roleObjectiveSelected = roleObjectives[i];
			}
			if( guiObjectivesChecksRects[i].Contains( localPos ) )
			{
				tooltipObjective = roleObjectives[i];
			}
		}
		GUI.EndGroup();
		//   /DRAW ROLE STUFF
		//   DRAW MEDIATION STUFF
		localPos = new Vector2( mousePos.x - guiObjectivesGroupsRects[1].x - guiObjectiveWindowRect.x, mousePos.y - guiObjectivesGroupsRects[1].y - guiObjectiveWindowRect.y );
		GUI.BeginGroup( guiObjectivesGroupsRects[1] );
		GUI.Label( guiObjectiveTitleRect, Local.STR[TheatreStrings.adaptationMediationObjectivesTitle], guiTitleStyle );
		for( int i = 0, count = mediationObjectives.Count; i < count; ++i )
		{
			string rectName = Local.STR[TheatreStrings.GetObjectiveName( mediationObjectives[i] )];
			if( GUI.Button( guiObjectivesChecksRects[i], rectName, (mediationObjectiveSelected == mediationObjectives[i] ? guiSetupActiveOptionStyle : guiSetupOptionStyle) ) )
			{
				mediationObjectiveSelected = mediationObjectives[i];
			}
			if( guiObjectivesChecksRects[i].Contains( localPos ) )
			{
				tooltipObjective = mediationObjectives[i];
			}
		}
		GUI.EndGroup();
		//   /DRAW MEDIATION STUFF
		//   DRAW FINAL STUFF
		localPos = new Vector2( mousePos.x - guiObjectivesGroupsRects[2].x - guiObjectiveWindowRect.x, mousePos.y - guiObjectivesGroupsRects[2].y - guiObjectiveWindowRect.y );
		GUI.BeginGroup( guiObjectivesGroupsRects[2] );
		GUI.Label( guiObjectiveTitleRect, Local.STR[TheatreStrings.adaptationFinalObjectivesTitle], guiTitleStyle );
		for( int i = 0, count = finalObjectives.Count; i < count; ++i )
		{
			string rectName = Local.STR[TheatreStrings.GetObjectiveName( finalObjectives[i] )];
			if( GUI.Button( guiObjectivesChecksRects[i], rectName, (finalObjectiveSelected == finalObjectives[i] ? guiSetupActiveOptionStyle : guiSetupOptionStyle) ) )
			{
				finalObjectiveSelected = finalObjectives[i];
			}
			if( guiObjectivesChecksRects[i].Contains( localPos ) )
			{
				tooltipObjective = finalObjectives[i];
			}
		}
		GUI.EndGroup();
		//   /DRAW FINAL STUFF

		// Allows the player back to choose a mode
		if( GUI.Button( guiAdaptationCancelRect, string.Empty, theatreGameManager.cancelStyle ) )
		{
			// Returns to the mode menu; the selections stay for the next visit.
			ReturnToMainMenu();
		}

		// NEXT button
		if( GUI.Button( guiAdaptationNextRect, Local.STR[TheatreStrings.use], buttonStyle ) )
		{
			// Starts adaptation mode with whatever is currently selected in each category.
			FinishSetup();
		}
		GUI.EndGroup();

		// Draw player stats
		GUI.BeginGroup( guiPlayerStatsWindowRect, guiPlayerStatsProtoTexture );
		GUI.EndGroup();

		// Tooltip drawing
		if( tooltipObjective != null )
		{
			// The tooltip is drawn after all groups have closed, in screen coordinates, so it
			// appears above the window.
			DrawObjectiveTooltip( tooltipObjective, mousePos);
		}
	}

	/// <summary>
	/// The localized description is formatted with timesAchieved and timesGoal as its two
	/// arguments; its height is measured at a fixed width of 200, and the game manager positions
	/// the rect.
	/// </summary>
	private void DrawObjectiveTooltip( MicroObjective objective, Vector2 pos )
	{
		GUIContent message = new GUIContent( string.Format( Local.STR[TheatreStrings.GetObjectiveDescription( objective )], objective.timesAchieved, objective.timesGoal ) );
		float height = theatreGameManager.guiTooltipStyle.CalcHeight( message, 200f );
		Rect tooltipRect = theatreGameManager.CreateTooltipRect( pos.x, pos.y, 200f, height );
		GUI.Label( tooltipRect, message, theatreGameManager.guiTooltipStyle );
	}
	#endregion

	#region XML FULL LOADER GUI
	/// <summary>
	/// The text area edits the load path on each frame. On a successful load, the card GUI is
	/// rebuilt, the main screen switches to confirm, and the overlay closes. On failure,
	/// ShowErrorMessage replaces this overlay with the error box.
	/// </summary>
	private void DrawXMLFullLoaderGUI( Vector2 mousePos )
	{
		GUI.BeginGroup( guiXMLLoaderRect, mainBoxStyle );
		GUI.Label( new Rect( 60, 65, guiXMLLoaderRect.width - 120, 20 ), Local.STR[TheatreStrings.scriptLoadTitle], stringStyle );

		string xmlText = xmlFileToLoad;
		string xmlText2 = GUI.TextArea( new Rect( 60, 96, guiXMLLoaderRect.width - 120, guiXMLLoaderRect.height - 190 ), xmlText, guiXMLTextAreaStyle );
		// The path is written back only when the text area returned a different string.
		if( xmlText2 != xmlText )
		{
			xmlFileToLoad = xmlText2;
		}

		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 170, guiXMLLoaderRect.height - 90, 110, 40 ), Local.STR[TheatreStrings.scriptLoad], buttonStyle ) )
		{
			try
			{
				LoadFullXML( xmlFileToLoad );
				InitializeActorGUI();
				guiMenuToDraw = new DrawMenuGUI( DrawConfirmGUI );
				showSubMenuGUI = false;
			}
			catch( TheatreXMLHandlerException ex )
			{
				ShowErrorMessage( ex.Message );
			}
		}
		// Closing only hides the overlay; the path stays as edited.
		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 90, 60, 31, 31 ), string.Empty, theatreGameManager.cancelStyle ) )
		{
			showSubMenuGUI = false;
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Same dialog as the full loader, but it loads only actors and leaves the main screen where it
	/// was, which is the actor editor when opened from there.
	/// </summary>
	private void DrawXMLActorsLoaderGUI( Vector2 mousePos )
	{
		GUI.BeginGroup( guiXMLLoaderRect, mainBoxStyle );
		GUI.Label( new Rect( 60, 65, guiXMLLoaderRect.width - 120, 20 ), Local.STR[TheatreStrings.scriptLoadTitle], stringStyle );

		string xmlText = xmlFileToLoad;
		string xmlText2 = GUI.TextArea( new Rect( 60, 96, guiXMLLoaderRect.width - 120, guiXMLLoaderRect.height - 190 ), xmlText, guiXMLTextAreaStyle );
		if( xmlText2 != xmlText )
		{
			xmlFileToLoad = xmlText2;
		}

		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 170, guiXMLLoaderRect.height - 90, 110, 40 ), Local.STR[TheatreStrings.scriptLoad], buttonStyle ) )
		{
			try
			{
				LoadXMLActors( xmlFileToLoad );
				InitializeActorGUI();
				showSubMenuGUI = false;
			}
			catch( TheatreXMLHandlerException ex )
			{
				ShowErrorMessage( ex.Message );
			}
		}
		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 90, 60, 31, 31 ), string.Empty, theatreGameManager.cancelStyle ) )
		{
			showSubMenuGUI = false;
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Saves only the cast to xmlFileToSave and then closes; there is no error handling around the
	/// write.
	/// </summary>
	private void DrawXMLActorsSaverGUI( Vector2 mousePos )
	{
		GUI.BeginGroup( guiXMLLoaderRect, mainBoxStyle );
		GUI.Label( new Rect( 60, 65, guiXMLLoaderRect.width - 120, 20 ), Local.STR[TheatreStrings.scriptSaveTitle], stringStyle );

		string xmlText = xmlFileToSave;
		string xmlText2 = GUI.TextArea( new Rect( 60, 96, guiXMLLoaderRect.width - 120, guiXMLLoaderRect.height - 190 ), xmlText, guiXMLTextAreaStyle );
		if( xmlText2 != xmlText )
		{
			xmlFileToSave = xmlText2;
		}

		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 170, guiXMLLoaderRect.height - 90, 110, 40 ), Local.STR[TheatreStrings.scriptSave], buttonStyle ) )
		{
			SaveXMLActors( xmlFileToSave );
			showSubMenuGUI = false;
		}
		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 90, 60, 31, 31 ), string.Empty, theatreGameManager.cancelStyle ) )
		{
			showSubMenuGUI = false;
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Saves the cast plus the event and role histories through SaveFullXML, which ShowSaveFullXML
	/// waits on.
	/// </summary>
	private void DrawXMLFullSaverGUI( Vector2 mousePos )
	{
		GUI.BeginGroup( guiXMLLoaderRect, mainBoxStyle );
		GUI.Label( new Rect( 60, 65, guiXMLLoaderRect.width - 120, 20 ), Local.STR[TheatreStrings.scriptSaveTitle], stringStyle );

		string xmlText = xmlFileToSave;
		string xmlText2 = GUI.TextArea( new Rect( 60, 96, guiXMLLoaderRect.width - 120, guiXMLLoaderRect.height - 190 ), xmlText, guiXMLTextAreaStyle );
		if( xmlText2 != xmlText )
		{
			xmlFileToSave = xmlText2;
		}

		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 170, guiXMLLoaderRect.height - 90, 110, 40 ), Local.STR[TheatreStrings.scriptSave], buttonStyle ) )
		{
			SaveFullXML( xmlFileToSave );
			showSubMenuGUI = false;
		}
		if( GUI.Button( new Rect( guiXMLLoaderRect.width - 90, 60, 31, 31 ), string.Empty, theatreGameManager.cancelStyle ) )
		{
			showSubMenuGUI = false;
		}
		GUI.EndGroup();
	}
	#endregion

	#region ACTOR CUSTOMIZATION GUI
	/// <summary>
	/// Strip width is the required actor count times the card width; the box is the wider of that
	/// plus 100 and three buttons plus 120. With 5 cards of 120 px, max(700, 660) gives 700. The
	/// two option buttons are centred as a pair, and the window is centred on screen at y = 60.
	/// </summary>
	private void InitializeActorSetupGUI()
	{
		float btnSizeX = 180f;
		float btnSizeY = 40f;
		// Cancel button relative to window (object might change, but texture dimensions are the same)
		Texture2D cancelTexture = theatreGameManager.cancelStyle.normal.background;

		Texture2D actorSetupBg = actorPrefab.actorBackgroundActiveStyle.normal.background;
		Rect actorSetupRect;

		float actorSetupWidth = theatreActorHandler.numberOfActorsRequiredForGame * actorPrefab.actorBackgroundActiveStyle.normal.background.width;

		// Width of the complete actor setup box, which is the width of the actors + 100 or at least the width of 3 buttons + 120
		float boxWidth = Mathf.Max( actorSetupWidth + 100, (btnSizeX * 3) + 120 );

		// Pre set User Roles
		_rolesContainers = new Dictionary<ROLETYPETHEATRE, RoleContainer>();
		// Every value of the enum is enumerated, so there is one container per role type.
		List<ROLETYPETHEATRE> rolesToUse = new List<ROLETYPETHEATRE>( (ROLETYPETHEATRE[])System.Enum.GetValues( typeof( ROLETYPETHEATRE ) ) );
		foreach( ROLETYPETHEATRE rolEnum in rolesToUse )
		{
			_rolesContainers.Add( rolEnum, new RoleContainer( rolEnum ) );
		}

		// Title box for setup options
		guiActorsTitleRect = new Rect( 0f, 60f, boxWidth, 60f );
		guiActorsCancelRect = new Rect( boxWidth - cancelTexture.width - 60, 60, cancelTexture.width, cancelTexture.height );

		// Buttons
		actorsSetupOptionsRects = new List<Rect>();
		// The first option button starts at (700 - 360) / 2 = 170 in that example, and the second
		// sits directly to its right.
		actorSetupRect = new Rect(
			(boxWidth - ( btnSizeX * 2 ) ) / 2,
			guiActorsTitleRect.y + guiActorsTitleRect.height,
			btnSizeX,
			btnSizeY );
		actorsSetupOptionsRects.Add( actorSetupRect );
		// Use XML Actors
		actorSetupRect = new Rect( actorSetupRect.x + actorSetupRect.width, actorSetupRect.y, actorSetupRect.width, actorSetupRect.height );
		actorsSetupOptionsRects.Add( actorSetupRect );

		// Window with infos about Actors
		guiActorSetupInfoRect = new Rect(
			( boxWidth - actorSetupWidth ) / 2,
			actorSetupRect.y + actorSetupRect.height,
			actorSetupWidth,
			(actorPrefab.actorBackgroundActiveStyle.normal.background.height ) // Add height of checkbox
            + (guiCheckboxInactiveStyle.normal.background.height ) );

		// Checkboxes
		actorsToRandomize = new List<bool>();
		guiActorsToRandomizeRects = new List<Rect>();
		for( int i = 0; i < theatreActorHandler.numberOfActorsRequiredForGame; ++i )
		{
			actorsToRandomize.Add( true );
			// Each checkbox is centred under its card: with 120 px cards and a 20 px checkbox,
			// slot 2 gets x = 240 + 50 = 290, at y equal to the card height.
			guiActorsToRandomizeRects.Add( new Rect(
				actorSetupBg.width * i + ( actorSetupBg.width - guiCheckboxInactiveStyle.normal.background.width ) / 2,
				actorSetupBg.height,
				guiCheckboxInactiveStyle.normal.background.width,
				guiCheckboxInactiveStyle.normal.background.height ) );
		}

		// Next button (set its rect for the actor set up
		guiActorsNextRect = new Rect(
		(boxWidth - btnSizeX) / 2,
		guiActorSetupInfoRect.y + guiActorSetupInfoRect.height,
		btnSizeX,
		btnSizeY );

		// Window size with all components
		guiActorSetupRect = new Rect(
			( Screen.width - boxWidth ) / 2,
			60,
			boxWidth,
			guiActorsNextRect.y + guiActorsNextRect.height + 60 
			);

		// Prepares the card GUI for the current cast once layout exists.
		InitializeActorGUI();
	}

	/// <summary>
	/// Calls GUIsetup on each actor in the current cast; it must run again whenever the cast is
	/// replaced or edited.
	/// </summary>
	private void InitializeActorGUI()
	{
		List<ActorSetup> actorSetups = theatreActorHandler.listOfActorsAvailable;
		for( int i = 0, count = actorSetups.Count; i < count; ++i )
		{
			actorSetups[i].GUIsetup( actorPrefab );
		}
	}

	/// <summary>
	/// Draws the cast editor: option buttons, one card per actor with a randomize checkbox, and
	/// Cancel and Use. Both Cancel and Use go to the confirm screen; only Cancel restores the
	/// snapshot.
	/// </summary>
	private void DrawActorsSetupGUI( Vector2 mousePos )
	{
		// Setting up the tooltip the player can receive when hovering the mouse over an actor setup
		ActorSetup.ActorSetupTooltip setupToDraw = null;

		GUI.BeginGroup( guiActorSetupRect, mainBoxStyle );
		// Draw title
		GUI.Label( guiActorsTitleRect, Local.STR[TheatreStrings.actorEditorTitle], guiSetupTitleStyle );
		// Create Random actors button
		if( GUI.Button( actorsSetupOptionsRects[0], Local.STR[TheatreStrings.actorEditorGenerateRandom], buttonStyle ) )
		{
			// Only randomize the ones where the user has decided to use a random actor
			List<int> actorIndex = new List<int>();
			// Collects the checked slot indices, so only those slots are regenerated.
			for( int i = 0, count = actorsToRandomize.Count; i < count; ++i )
			{
				if( actorsToRandomize[i] )
				{
					actorIndex.Add( i );
				}
			}
			RandomizeActors( actorIndex );
			// We are always going to draw the actors -not the checkboxes- every time one of the options button are clicked
			// Draw the actors
			InitializeActorGUI();
		}
		// Use actors from XML Full Script
		if( GUI.Button( actorsSetupOptionsRects[1], Local.STR[TheatreStrings.actorEditorLoadScript], buttonStyle ) )
		{
			guiSubMenuToDraw = new DrawMenuGUI( DrawXMLActorsLoaderGUI );
			showSubMenuGUI = true;
		}
		// Allows the player back to choose a mode
		if( GUI.Button( guiActorsCancelRect, string.Empty, theatreGameManager.cancelStyle ) )
		{
			// Restores the saved cast; the outer group is closed before returning so that Begin
			// and End stay balanced in this pass.
			ResetActors();
			guiMenuToDraw = new DrawMenuGUI( DrawConfirmGUI );
			GUI.EndGroup();
			return;
		}
		// Use these actors button
		if( GUI.Button( guiActorsNextRect, Local.STR[TheatreStrings.use], buttonStyle ) )
		{
			// Keeps the edited cast and also closes the group before returning early.
			guiMenuToDraw = new DrawMenuGUI( DrawConfirmGUI );
			GUI.EndGroup();
			return;
		}

		/* Draw actors */
		List<ActorSetup> actorSetups = theatreActorHandler.listOfActorsAvailable;

		// We'll add the checkboxes in the same group so we don't need to relocate them
		GUI.BeginGroup( guiActorSetupInfoRect );
		// Cards are laid out side by side, card width × i, inside the strip.
		for( int i = 0, count = actorSetups.Count; i < count; ++i )
		{
			// Draw each actor and GUI components in its correct place
			ActorSetup.ActorSetupTooltip retVal = actorSetups[i].DrawActorGUI(new Vector2( actorPrefab.actorBackgroundActiveStyle.normal.background.width * i, 0 ) );
			
			// Checkboxes need to have swapped styles whether they are active or not
			if( GUI.Button( guiActorsToRandomizeRects[i], string.Empty, ( actorsToRandomize[i] ? guiCheckboxInactiveStyle : guiCheckboxActiveStyle ) ) )
			{
				// A slot marked for randomizing is drawn with guiCheckboxInactiveStyle, and a kept
				// slot with guiCheckboxActiveStyle.
				actorsToRandomize[i] = !actorsToRandomize[i];
			}

			if( retVal != null )
			{
				// When several cards report a tooltip, the last one in the loop is drawn.
				setupToDraw = retVal;
			}
		}
		GUI.EndGroup();
		/* /Draw actors */

		GUI.EndGroup();	

		// Draw actors tooltip if available
		if( setupToDraw != null )
		{
			// Draw the tooltip last so it doesn't overlap with other GUIs
			setupToDraw( mousePos );
		}
	}
	#endregion

	#region CONFIRM GUI
	/// <summary>
	/// Width is the actor strip plus 140, centred on screen; height is 60 + 120 + strip height + 40
	/// + 60. It reads guiActorSetupInfoRect, so InitializeActorSetupGUI must have run first.
	/// </summary>
	private void InitializeConfirmGUI()
	{
		float actorSetupWidth = theatreActorHandler.numberOfActorsRequiredForGame * actorPrefab.actorBackgroundActiveStyle.normal.background.width;
		float btnSizeX = 180f;
		float btnSizeY = 40f;
		float distanceFromMode = 120f;

		guiConfirmRect = new Rect( ( Screen.width - actorSetupWidth - 140 ) / 2f, 
								  60,
								  actorSetupWidth + 140,
								  60 + //Roughly the same height of mode titles
								  distanceFromMode +
								  guiActorSetupInfoRect.height +
								  btnSizeY +
								  60
								  );

		guiConfirmTitleRect = new Rect( 0, 60, guiConfirmRect.width, distanceFromMode );
		guiConfirmActorsRect = new Rect( ( guiConfirmRect.width - actorSetupWidth ) / 2, guiConfirmTitleRect.y + guiConfirmTitleRect.height, actorSetupWidth, guiActorSetupInfoRect.height );

		// The start button is right-aligned under the actors, and the edit button at 985 shares
		// its row on the left.
		guiConfirmButtonRect = new Rect( guiConfirmActorsRect.x + guiConfirmActorsRect.width - btnSizeX,
										guiConfirmActorsRect.y + guiConfirmActorsRect.height,
										btnSizeX,
										btnSizeY );
		// Cancel button relative to window (object might change, but texture dimensions are the same)
		Texture2D cancelTexture = theatreGameManager.cancelStyle.normal.background;
		// The cancel button is placed 60 px in from the right edge of the title rect and 60 px
		// down.
		guiConfirmCancelRect = new Rect( guiConfirmTitleRect.width - cancelTexture.width - 60, 60, cancelTexture.width, cancelTexture.height );

		guiConfirmEditActorRect = new Rect( guiConfirmActorsRect.x, guiConfirmButtonRect.y, 180, 40 );
	}

	/// <summary>
	/// Shows the cast read-only with the mode title; Start, Edit and Cancel lead to FinishSetup,
	/// the editor and the mode menu respectively.
	/// </summary>
	private void DrawConfirmGUI( Vector2 mousePos )
	{
		ActorSetup.ActorSetupTooltip setupToDraw = null;

		GUI.BeginGroup( guiConfirmRect, mainBoxStyle );
		// Get actual actor setup
		List<ActorSetup> actorSetupToConfirm = theatreActorHandler.listOfActorsAvailable;

		// Draw actors
		GUI.BeginGroup( guiConfirmActorsRect );
		// The loop runs numberOfActorsRequiredForGame times and indexes the cast directly, so the
		// list must hold at least that many actors.
		for( int i = 0, count = theatreActorHandler.numberOfActorsRequiredForGame; i < count; ++i )
		{
			// Draw each actor and GUI components in its correct place
			ActorSetup.ActorSetupTooltip retVal = actorSetupToConfirm[i].DrawActorGUI( new Vector2( actorPrefab.actorBackgroundActiveStyle.normal.background.width * i, 0 ) );
			if( retVal != null )
			{
				setupToDraw = retVal;
			}
		}
		GUI.EndGroup();

		// Draw the mode chosen and other title parts
		string descriptionStr = Local.STR[TheatreStrings.modetitle] + ": ";
		if( modeSelected == THEATREMODESELECTED.Normal )
		{
			descriptionStr += Local.STR[TheatreStrings.normalMode];
		}
		else if( modeSelected == THEATREMODESELECTED.Scripted )
		{
			descriptionStr += Local.STR[TheatreStrings.scriptedMode];
		}
		else if( modeSelected == THEATREMODESELECTED.Adaptation )
		{
		}
		// The mode line is followed by a blank line and then the cast title.
		descriptionStr = descriptionStr + "\n\n" + Local.STR[TheatreStrings.confirmCastTitle];
		GUI.Label( guiConfirmTitleRect, descriptionStr, guiSetupTitleStyle );
		// Allows the player back to choose a mode
		if( GUI.Button( guiConfirmCancelRect, string.Empty, theatreGameManager.cancelStyle ) )
		{
			ReturnToMainMenu();
		}
		// Use these actors button
		if( GUI.Button( guiConfirmButtonRect, Local.STR[TheatreStrings.confirmStartGame], buttonStyle ) )
		{
			FinishSetup();
		}
		// Edit actors button
		if( GUI.Button( guiConfirmEditActorRect, Local.STR[TheatreStrings.confirmEditCast], buttonStyle ) )
		{
			// The cast is copied before opening the editor, so that the editor's Cancel can
			// restore it.
			SavePreviousActors();
			guiMenuToDraw = new DrawMenuGUI( DrawActorsSetupGUI );
		}
		GUI.EndGroup();

		// Draw actors tooltip if available
		if( setupToDraw != null )
		{
			// Draw the tooltip last so it doesn't overlap with other GUIs
			setupToDraw( mousePos );
		}
	}
	#endregion
}
