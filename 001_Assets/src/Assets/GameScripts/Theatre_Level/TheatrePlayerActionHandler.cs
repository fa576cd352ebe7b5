/*
 * Runs the player's turn in a theatre level: a coroutine polls flags that IMGUI button clicks set,
 * shows guide text that matches the selection state, then passes the chosen action to the game
 * manager. Start builds three action cards and precomputes one rect per card plus a leading "none"
 * card at position 0. OnGUI draws cards only while the component is active. Clicking a card
 * records it and places Use and Cancel buttons beside it. Use reports the targets and ends the
 * loop, while Cancel clears the selection and restarts it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TheatrePlayerActionHandler : MonoBehaviour {
	
	
	protected List<PlayerAction> _playerActions;
	private bool _playerSelectedActionCard = false;
	private bool _playerSelectedActors = false;
	private bool _isComponentActive = false;
	private PlayerAction _selectedAction;
	private TheatreGameManager TGM;
	private TheatreTutorialHandler theatreTutorialHandler;
	
	//Gui Variables
	public int guiDepth = 3;
	public Vector2 groupPosition = new Vector2();
	public Vector2 cardOffset = new Vector2();
	public Vector2 cardDimensions = new Vector2();
	public Vector2 cardTooltipDimensions = new Vector2();
	public Rect cardTooltipOffset;
	public Vector2 betweenCardsOffset = new Vector2();
	public GUIStyle cardStyle;
	public GUIStyle cardButtonStyle;
	public GUIStyle cardTooltipStyle;
	public int elementHeightOffset = 0;
	public int elementWidthHeight = 0;
	public int rolesGroupWidth = 0;
	private int _selectedActionPos = 0;
	private List<Rect> cardsRects;
	private Rect confirmRect;
	private Rect cancelRect;
	public int buttonWidthOffset = 20;
	public Vector2 confirmButtonSize = new Vector2(120,40);
	private string lastTooltip = string.Empty;
	
	
	// Use this for initialization
	void Start () {
		// The list must exist before SetupCardsSimple fills it, and SetupPlayerActionCardsGUI
		// sizes its rects from the filled count, so these calls keep this order.
		playerActions = new List<PlayerAction>();
		
		// Both components are fetched from this same GameObject.
		TGM = GetComponent<TheatreGameManager>();
		theatreTutorialHandler = GetComponent<TheatreTutorialHandler>();
		_isComponentActive = false;
		
		SetupCardsSimple();
		SetupPlayerActionCardsGUI();
	}
	
	/// <summary>
	/// The outer loop repeats whenever CancelActorSelection leaves playerSubmittedAction false.
	/// </summary>
	public IEnumerator PlayerActionLoop() {
		playerSubmittedAction = false;
		
		if(theatreTutorialHandler.IsTutorial)
			StartCoroutine(theatreTutorialHandler.StartTutorialPlayerAction());
		
		//Player uses one of his 1st order actions
		while(!playerSubmittedAction) {
			
			bool oldState = false;
			//Wait for player to select one of his action cards
			yield return StartCoroutine(TGM.ShowGameGuide(Local.STR[TheatreStrings.playerUseActionGuide]));
			isComponentActive = true;
			playerSelectedActionCard = false;
			// playerSelectedActionCard is set from OnGUI by a card click through
			// RequiredActorForAction.
			while(!playerSelectedActionCard) {
				yield return null;
			}
			
			playerSelectedActors = false;
			yield return StartCoroutine(TGM.HideGameGuide());
			
			//Wait
			oldState = _selectedAction == null || _selectedAction.Targets.Count >= _selectedAction.MinTargets;
			if(!oldState) yield return StartCoroutine(TGM.ShowGameGuide(string.Format(Local.STR[TheatreStrings.playerActionTargetsGuide], _selectedAction.MinTargets)));
			else yield return StartCoroutine(TGM.ShowGameGuide(Local.STR[TheatreStrings.playerActionConfirmGuide]));
			while(!playerSelectedActors) {
				// Example: with MinTargets 2 and one target, the targets guide shows; once a
				// second target is added, selectedAll turns true and the guide switches to the
				// confirm text.
				bool selectedAll = _selectedAction == null || _selectedAction.Targets.Count >= _selectedAction.MinTargets;
				if(oldState != selectedAll) {
					oldState = selectedAll;
					yield return StartCoroutine(TGM.HideGameGuide());
					if(!selectedAll) yield return StartCoroutine(TGM.ShowGameGuide(string.Format(Local.STR[TheatreStrings.playerActionTargetsGuide], _selectedAction.MinTargets)));
					else yield return StartCoroutine(TGM.ShowGameGuide(Local.STR[TheatreStrings.playerActionConfirmGuide]));
				}
				yield return null;
			}
			yield return StartCoroutine(TGM.HideGameGuide());
		}
		
		if(theatreTutorialHandler.IsTutorial)
			yield return StartCoroutine(theatreTutorialHandler.StopTutorialMessage());
		
		// This runs with a null action if the "none" card was accepted.
		yield return StartCoroutine(TGM.ExecutePlayerAction(_selectedAction));
		if(_selectedAction!= null) {
			// The selection is reset with false here, while the cancel path through
			// ResetPlayerAction passes true.
			_selectedAction.ResetActorSelection(false);
			_selectedAction = null;
		}
		isComponentActive = false;
	}
	
	#region PlayerActionSetup
	protected void SetupCardsSimple() {	
		// Insertion order fixes card positions 1 to 3, because position 0 is reserved for the
		// "none" card.
		playerActions.Add(new TalkToAnActor(TGM, 2));
		playerActions.Add(new TalkToTwoActors(TGM, 1));
		playerActions.Add(new TalkToAGroup(TGM, 1));
	}
	
	private void RequiredActorForAction(PlayerAction pa) {
		selectedAction = pa;
		playerSelectedActionCard = true;
	}
	#endregion
	
	//Actors submitted regardless of card validity
	public void AcceptActorSelection() {
		// The "none" card sends a null target array. Setting both flags ends the inner wait and
		// the outer loop.
		TGM.Watcher.PlayerActionOnActors(selectedAction, selectedAction != null?selectedAction.Targets.ToArray():null);
		playerSelectedActors = true;
		playerSubmittedAction = true;
	}
	
	public void CancelActorSelection() {
		playerSelectedActors = true;
		// Leaving this false sends PlayerActionLoop back to the card-choice guide.
		playerSubmittedAction = false;
		ResetPlayerAction();
	}
	
	protected void ResetPlayerAction() {
		if(selectedAction != null) {
			selectedAction.ResetActorSelection(true);
			selectedAction = null;
		}
	}
	
	#region Properties
	private List<PlayerAction> playerActions {
		get { return _playerActions; }
		set { _playerActions = value; }
	}
	
	public PlayerAction selectedAction {
		get { return _selectedAction; }
		set { _selectedAction = value; }
	}
	
	
	private bool playerSubmittedAction {
		get; set;
	}
	
	public bool playerSelectedActionCard {
		get { return _playerSelectedActionCard; }
		private set { _playerSelectedActionCard = value; }
	}
	
	private bool playerSelectedActors {
		get { return _playerSelectedActors; }
		set { _playerSelectedActors = value; }
	}
	
	private bool isComponentActive {
		get { return _isComponentActive; }
		set { _isComponentActive = value; }
	}
	#endregion
	
	#region GUI
	void OnGUI() {
		GUI.depth = guiDepth;
		if(isComponentActive) {	
			DrawPlayerActionCardsGUI();
		}
	}
	private void SetupPlayerActionCardsGUI() {
		// The count is one more than the actions to make room for the "none" card. Example: 3
		// actions, width 100, offset 10 and a 1280-wide screen give a total of 440, a left edge of
		// 420, and card i at 420 + 110i.
		float totalwidth = (cardDimensions.x + cardOffset.x) * (playerActions.Count+1);
		Vector2 totaltopleft = new Vector2((Screen.width - totalwidth) / 2f, groupPosition.y);
		cardsRects = new List<Rect>();
		for (int i = 0, n = playerActions.Count + 1; i < n; i++) {
			cardsRects.Add(new Rect(totaltopleft.x + (cardDimensions.x + cardOffset.x) * i, totaltopleft.y + cardOffset.y, cardDimensions.x, cardDimensions.y));
		}
	}
	private void DrawPlayerActionCardsGUI() {
		if (!playerSelectedActionCard) {
			DrawActionCards();
		} else if (!playerSelectedActors) {
			DrawSelectedActionCard(_selectedAction, _selectedActionPos);
		}
		// GUI.tooltip is recorded only on repaint events, and the cards compare against this
		// stored value on later passes to decide whether to draw a description.
		if(Event.current.type == EventType.repaint && GUI.tooltip != lastTooltip)
			lastTooltip = GUI.tooltip;
	}
	
	void DrawActionCards() {
		//Cancel/None card
		DrawActionCard(null, 0);
		for(int i = 0; i < playerActions.Count; i++) {
			DrawActionCard(playerActions[i], (i+1));	
		}
	}
	
	void DrawActionCard(PlayerAction action, int pos) {
		// The tooltip text "Action" plus the position identifies which card lastTooltip refers to.
		string actionTooltip = "Action" + pos;
		string actionlabel = 
			Local.STR[TheatreStrings.GetActionNameString(action == null?ACTIONTYPEENUM.None:action.actionTypeEnum)];
		Rect actionrect = cardsRects[pos];
		if(lastTooltip==actionTooltip) {
			DrawCardTooltip(action == null?ACTIONTYPEENUM.None:action.actionTypeEnum, actionrect);
		}
		if(GUI.Button(actionrect, new GUIContent(actionlabel,actionTooltip), cardButtonStyle)){
			Vector2 confirmsize = confirmButtonSize;
			// Confirm goes right of the card if it fits on screen, otherwise left. Example: card x
			// 1180, width 100, button 120 on a 1280 screen gives 1400 > 1280, so x is 1060.
			float xconfirm = actionrect.x + actionrect.width + confirmsize.x <= Screen.width ? actionrect.x + actionrect.width: actionrect.x - confirmsize.x;
			// Confirm ends at the card's vertical midpoint and cancel sits directly below it, so
			// the pair is centred on that midline.
			confirmRect = new Rect(xconfirm,actionrect.y + actionrect.height / 2 - confirmsize.y,confirmsize.x,confirmsize.y);
			cancelRect = new Rect(confirmRect.x, confirmRect.y + confirmRect.height, confirmRect.width, confirmRect.height);
			// Remembered so DrawSelectedActionCard redraws the chosen card in the same slot.
			_selectedActionPos = pos;
			RequiredActorForAction(action); 							
		}
	}
	
	void DrawSelectedActionCard (PlayerAction action, int pos) {
		string actionTooltip = "Action" + pos;
		string actionlabel = 
			Local.STR[TheatreStrings.GetActionNameString(action == null?ACTIONTYPEENUM.None:action.actionTypeEnum)];
		Rect actionrect = cardsRects[pos];
		if(lastTooltip==actionTooltip) {
			DrawCardTooltip(action == null?ACTIONTYPEENUM.None:action.actionTypeEnum, actionrect);
		}
		// Drawn as a label so the chosen card can't be clicked again.
		GUI.Label(actionrect, new GUIContent(actionlabel,actionTooltip), cardButtonStyle);	
		// Use is enabled only if the action allows accepting (or is the "none" card) and, in a
		// tutorial, the choice is correct.
		GUI.enabled = (_selectedAction == null || _selectedAction.showAccept) && (!theatreTutorialHandler.IsTutorial || theatreTutorialHandler.IsActionCorrect());
		if(GUI.Button(confirmRect, Local.STR[TheatreStrings.use], TGM.buttonStyle )){
			AcceptActorSelection();
		}
		// Restored before Cancel so that Cancel is always clickable.
		GUI.enabled = true;
		if(GUI.Button(cancelRect, Local.STR[TheatreStrings.cancel], TGM.buttonStyle)){
			CancelActorSelection();
		}
	}
	
	void DrawCardTooltip(ACTIONTYPEENUM actionType, Rect cardRect)
	{
		string descString = Local.STR[TheatreStrings.GetActionDescriptionString(actionType)];
		// The height comes from wrapping the description to the card width, and the label overlays
		// the top of the card.
		float heightToolTip = cardTooltipStyle.CalcHeight(new GUIContent(descString), cardRect.width);
		Rect rectTextPos = new Rect(cardRect.x, cardRect.y, cardRect.width, heightToolTip);
		GUI.Label(rectTextPos, descString , cardTooltipStyle);
	}
	#endregion
}
