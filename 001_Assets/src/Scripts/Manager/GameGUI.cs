using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameGUI: InGameGUI
{
	/// <summary>
	/// Draw routine for the house popup's contents, chosen by SetClickedHouseGuiType and invoked
	/// inside the popup group by DrawClickedHouseGUI.
	/// </summary>
	protected Action clickedHouseGuiMethod;
	/// <summary>
	/// Non-null while the house popup is open; ShowClickedHouseGUI ignores calls while it is set,
	/// and isMouseOverGUIElement tests clickedOnHouseGroupRect only in that case.
	/// </summary>
	public GUIController.GUIBlock clickedHouseBlock;
	/// <summary>
	/// Size of the house popup group; DrawStealDestroyHouseGUI right-aligns the destroy button
	/// against its x value.
	/// </summary>
	protected Vector2 clickedOnHouseGroupDimensions = new Vector2(100, 100);
	protected Rect clickedOnHouseGroupRect;
	/// <summary>
	/// House ID captured when the popup opens and passed on to the steal, destroy and repair
	/// components; reset to -1 when the popup hides.
	/// </summary>
	private int clickedHouseID;
	/// <summary>
	/// Snapshot of the house's destroyed flag taken when the popup opens; it decides which buttons
	/// are enabled and is not refreshed while the popup stays open.
	/// </summary>
	private bool isHouseDestroyed;
	
	public GUIStyle stealStyle;
	public GUIStyle destroyStyle;
	public GUIStyle repairStyle;

	protected Player player;

	/// <summary>
	/// Reference resolution: most window and HUD rects are laid out in these 1024x768 coordinates,
	/// and isMouseOverGUIElement flips the mouse y against nativeScreenHeight so it can compare
	/// against them.
	/// </summary>
	protected int nativeScreenWidth = 1024;
	protected int nativeScreenHeight = 768;

	#region generic gui stuff
	public GUISkin villageGuiSkin;
	public GUIStyle windowBGStyle;
	public GUIStyle quitButtonStyle;
	public GUIStyle windowTitleStyle;
	public GUIStyle windowTitleShadeStyle;
	public GUIStyle okButtonStyle;
	public GUIStyle buttonInactiveStyle;
	public GUIStyle numbersStyle;
	public GUIStyle numbersShadeStyle;
	public GUIStyle popUpTextStyle;
	public GUIStyle textSmallStyle;
	public GUIStyle textMediumStyle;
	public GUIStyle textLargeStyle;
	public GUIStyle textSmallStyleShade;
	public GUIStyle strechableTextfieldStyle;
	public GUIStyle mapStyle;
	public GUIStyle tradeStyle;
	public GUIStyle inventoryStyle; 
	public GUIStyle questStyle;
	public GUIStyle mailStyle;
	public GUIStyle expandStyle;
	public GUIStyle rumourStyle;

	public Texture2D tradeDefaultTex;
	public Texture2D inventoryDefaultTex;
	public Texture2D questDefaultTex;
	public Texture2D mailDefaultTex;
	public Texture2D rumourDefaultTex;

	public Texture2D mapActiveTex;
	public Texture2D tradeActiveTex;
	public Texture2D inventoryActiveTex;
	public Texture2D questActiveTex;
	public Texture2D mailActiveTex;
	public Texture2D expandActiveTex;
	public Texture2D rumourActiveTex;

	public Texture2D tradeEffectTex;
	public Texture2D inventoryEffectTex;
	public Texture2D questEffectTex;
	public Texture2D mailEffectTex;
	public Texture2D rumourEffectTex;
	
	public Texture2D mapBG;
	public Texture2D inventoryBG;
	public Texture2D questBG;
	public Texture2D mailBG;
	public Texture2D expandBG;
	public Texture2D rumorBG;


	/// <summary>
	/// Left border of windowBGStyle, read in Init; every window adds it twice to its content width
	/// to get its total width.
	/// </summary>
	private int widthBorder;
	private int topHeightBorder;
	/// <summary>
	/// Set to a fixed 50 by Init and added below every window's content height.
	/// </summary>
	private int bottomHeightBorder;

	/// <summary>
	/// Offset of each window's quit button from the window's top-right corner: 55 px in from the
	/// right edge and 60 px down.
	/// </summary>
	private Vector2 quitButtonOffset = new Vector2(55, 60);

	private int titleRectHeightOffset = 3;

	/// <summary>
	/// Centred on the real screen width in Init and used for the trade declined and busy
	/// notifications.
	/// </summary>
	private Rect fadingNotificationRect;
	private Vector2 fadingNotificationRectDimensions = new Vector2(400, 150);
	#endregion

	#region badge message

	public Rect badgeRect;

	#endregion

	#region inventory stuff
	public GUIController.GUIBlock inventoryGuiBlock;
	public GUIStyle verticalScrollbarStyle;
	public GUISkin sliderSkin;
	public Texture2D inventoryBackground;

	private Rect inventoryWindowGroupRect;
	private Rect inventoryWindowBGRect;
	private Rect scrollviewInsideRect;
	private Rect scrollviewOutsideRect;
	private Rect windowBackgroundGroupRect;
	private Rect inventoryMainOutsideGroupRect;
	
	private Rect inventoryTitleRect;
	private Rect inventoryQuitRect;
	
	private Rect windowBackgroundRect;
	private string inventoryWindowTitleString = "windowInventoryTitle";
	
	private Vector2 inventoryMainWindowDimensions = new Vector2(200, 160);
	private Vector2 inventoryMainWindowPos = new Vector2(100, 180);

	private Vector2 inventoryOffset = new Vector2(3, 3);
	private Vector2 scrollPosition = Vector2.zero;
	
	/// <summary>
	/// The grid is itemsPerRow columns by itemsPerColoum rows; SetupInventory multiplies them into
	/// the 40 slots DrawInventoryObjects iterates over.
	/// </summary>
	private int itemsPerColoum = 8;
	private int itemsPerRow = 5;
	private int elementsInInventory;
	
	/// <summary>
	/// Size of one inventory slot, taken from the emptySlot texture in SetupInventory.
	/// </summary>
	private float width;
	private float height;
	#endregion
	
	#region mail
	protected GUIController.GUIBlock mailGuiBlock;
	public GUIStyle toTextFieldStyle;
	public GUIStyle toTextFieldButtonStyle;
	public GUIStyle toTextFieldListButtonStyle;
	public GUIStyle subjectTextfieldStyle;
	public GUIStyle mailTextStyle;
	
	private GUIStyle smallStringStyle;
	private GUIStyle topTexStyle;
	
	private Rect mailMainOutsideGroupRect;
	private Rect mailTitleRect;
	private Rect mailQuitRect;
	private string mailMainTitleString = "windowMailTitle";
	
	private Rect topGroupRect;
	private Rect topInboxRect;
	private Rect topSendMailRect;
	private Vector2 topGroupOffset = new Vector2(42, 60);
	public Texture2D topGrpTexOne;
	public Texture2D topGrpTexTwo;
	
	private Rect mailMainInsideGroupRect;
	
	private Rect toGroupRect;
	private Rect subjectGroupRect;
	private Rect mailTextRect;
	private Rect toButtonRect;
	public Texture2D subjectTex;
	private Vector2 toAndSubjectDimension;
	/// <summary>
	/// Only y is used: the To row sits at 2*y (40) and the subject row at 3*y+10 (70).
	/// </summary>
	private Vector2 toAndSubjectPosition = new Vector2(0, 20);
	/// <summary>
	/// Height of the To group, tall enough to contain the opened player drop-down list, since a GUI
	/// group clips whatever is drawn outside it.
	/// </summary>
	private int toDropDownHeight = 210;

	private Rect sendItemsGroupRect;
	private Vector2 mailMainWindowDimensions = new Vector2(224, 400);
	private Vector2 mailMainWindowPos = new Vector2(550, 110);

	/// <summary>
	/// Current mail tab renderer, ScreenInbox or ScreenSend, switched by the tab buttons in
	/// DrawMailTopWindow.
	/// </summary>
	private Action MailOnGUIMethod;	

	/// <summary>
	/// True while the recipient drop-down list is open; Popup.List toggles it through ref, and
	/// DrawWriteMail disables the text area while it is set.
	/// </summary>
	private bool showMailPopup;
	/// <summary>
	/// Index into playerNameElements shared by the mail recipient and rumour target drop-downs; the
	/// mappingId of that entry is the player ID actually sent.
	/// </summary>
	private int selectedPlayer;
	public Texture2D arrowTex;

	private string subjectTextfield = string.Empty;
	private string mailTextField = string.Empty;
	#endregion	

	#region mailInventory
	public Texture2D emptySlot;
	private Rect itemRect;
	#endregion

	#region MoodGui

	private GUIController.GUIBlock moodGuiBlock;
	public GUIStyle angryStyle;
	public GUIStyle sadStyle;
	public GUIStyle neutralStyle;
	public GUIStyle happyStyle;
	private GUIStyle moodTextStyle;
	private GUIStyle moodNameStyle;

	public Texture2D moodButtonBase;

	private Rect moodMainOutsideRect;
	private Vector2 moodMainWindowDimensions = new Vector2(200, 80); //background texture size - 2*border widht/height
	private int moodMainWindowHeight = 130;
	private int moodWidthElementOffset = 10;
	
	#endregion

	#region player gui

	public Texture2D basicCursor;
	public Texture2D writeCursor;
	public Texture2D harvestTakeCursor;
	public Texture2D craftCursor;
	public Texture2D tradeCursor;
	public Texture2D destroyCursor;
	public Texture2D consumeCursor;

	public GUIController.GUIBlock mouseCursorBlock;
	public GUIController.GUIBlock mainPlayerGuiBlock;

	#region bottom top bar
	public Texture2D backgroundBar;
	private Rect bottomBarRect;
	private Rect topBarRect;
	#endregion
	
	#region player profile
	public Texture2D avatarBG;
	public Texture2D avatarColor;
	public Texture2D dayTimerBG;
	public Texture2D numbersBG;
	public Texture2D numbersNewBG;

	public GUIStyle avatarBarBlue;
	public GUIStyle avatarBarGreen;
	public GUIStyle dayTimerBar;
	public GUIStyle avatarBGStyle;

	private Rect avatarGroupRect;
	private Rect avatarBarBlueRect;
	private Rect avatarBarGreenRect;
	private Rect dayTimerGroupRect;
	private Rect dayTimerRect;
	private Rect dayTimerBarRect;
	private Rect avatarBgRect;
	
	public Vector2 playerNamePos;
	
	public GUIStyle currentDayTimerStyle;
	#endregion

	#region numbers
	private Rect numbersGroupRect;
	private Rect numbersNewGroupRect;
	private Rect numbersBGRect;
	private Rect leftBoxRect;
	private Rect rightBoxRect;
	private Rect mainGameQuitButtonRect;

	private string leftBoxString = "42";
	private string rightBoxString = "16";
	#endregion

	#region pop up

	private Rect popUpGroupRect;
	private Rect popUpInnerRect;
	private Rect quitButtonRect;
	private Rect okButtonRect;

	/// <summary>
	/// Pop-up size; SetupPopUp centres it on the native layout.
	/// </summary>
	private Vector2 popUpGroupDimensions = new Vector2(350, 400);
	private Vector2 popUpInnerDimensions = new Vector2(250, 200);
	private Vector2 okButtonOffset = new Vector2(55, 60);
	
	/// <summary>
	/// Set by UpdatePopUpBox and SetShowOnPopUp and read by DrawPlayerGui every frame; ClosePopUp
	/// clears it.
	/// </summary>
	private bool showPopUp;
	private string _popUpString;
	/// <summary>
	/// Optional image drawn under the pop-up text; ClosePopUp clears it so a later message without
	/// a texture shows none.
	/// </summary>
	private Texture2D popUpResourceTexture;  
	#endregion

	#region buttons
	
	private Rect mapGroupRect;
	private Rect mapBGRect;
	private Rect mapInnerRect;
	
	private Rect inventoryGroupRect;
	private Rect inventoryBGRect;
	private Rect inventoryInnerRect;

	private Rect questGroupRect;
	private Rect mailGroupRect;
	private Rect expandGroupRect;
	private Rect rumorGroupRect;
	private Rect smallButtonBGRect;
	private Rect smallButtonInnerRect;

	/// <summary>
	/// Identifies the HUD button pressed; PressedBottomGUIButton maps TRADE, QUEST, MAIL, RUMOUR,
	/// INVENTORY and SOCIALSTANDING to window toggles and logs an error for MAP and EXPAND.
	/// </summary>
	protected enum windowGuiType
	{
		MAP,
		TRADE,
		QUEST,
		MAIL,
		EXPAND,
		RUMOUR,
		INVENTORY,
		SOCIALSTANDING
	};
	
	#endregion
	#endregion

	#region quest stuff
	public GUIController.GUIBlock questGuiBlock;

	private GUIStyle _questTextStyle;

	private GUIStyle _questStatusTopGuiStyle;

	private GUIStyle _questListButtonStyle;
	public GUIStyle questListButtonStyle;
	
	private Rect questGRPRect;
	private Rect questTitleRect;
	private Rect questShortDescRect;
	
	private Rect questMainTitleRect;
	private Rect questMainOutsideGroupRect;
	private Rect questQuitRect;
	
	private int rectHeightOffset = 15;
	private int shortDescriptionHeight = 220;
	/// <summary>
	/// Width given to each quest list entry and label, computed in SetupQuestRects so the text
	/// leaves room for the vertical scrollbar.
	/// </summary>
	private int questScrollviewWidth;
	
	private string questMainTitleString = "windowQuestTitle";
	
	private int elementHeightOffset = 20;

	private Vector2 questMainWindowPos = new Vector2(575, 110);
	private Vector2 questMainWindowDimensions = new Vector2(200, 325);

	/// <summary>
	/// Inset of the inventory and quest content groups from their window's top-left corner;
	/// SetupQuestRects also uses x as the right margin.
	/// </summary>
	private Vector2 rectPos = new Vector2(65, 90);
	
	/// <summary>
	/// Lookup of item textures for the HUD quest status bar; DrawCurrentQuestStatus finds one entry
	/// by item type for each dictionary key.
	/// </summary>
	public List<MainGUIQuestElement> mainGuiQuestElements = new List<MainGUIQuestElement>();
	/// <summary>
	/// Copy of the quest list shown in the quest window; replaced as a whole by SetPlayerQuests.
	/// </summary>
	protected List<QuestContainer> playerQuests = new List<QuestContainer>();
	/// <summary>
	/// Index into playerQuests of the quest highlighted in the list and shown in the detail view.
	/// </summary>
	private int selectedQuestIndex;
	private Vector2 questListScrollVector;
	private Vector2 selectedQuestScrollVector;

	/// <summary>
	/// Item type to display string for the HUD quest status bar; while it is empty nothing is drawn
	/// there.
	/// </summary>
	private Dictionary<itemTypeEnum, string> mainGuiQuestDictionary = new Dictionary<itemTypeEnum, string>();
	private Vector2 currentQuestStatusElementDimensions = new Vector2(43, 45);
	
	/// <summary>
	/// Set by QuestTurnOnGlowEffect and cleared when the quest window opens; while set, the quest
	/// button blinks once per second.
	/// </summary>
	private bool showQuestGlowEffect;
	#endregion

	#region role GUI

	/// <summary>
	/// One entry per role; drives the role window, the trade partner buttons and, through rge, the
	/// avatar portrait.
	/// </summary>
	public List<RoleGuiElement> roleGuiElements = new List<RoleGuiElement>();

	protected GUIController.GUIBlock roleGuiBlock;
	
	/// <summary>
	/// Entry of roleGuiElements matching the local player's role, found by SetupRoleGui and read by
	/// the avatar and role window draws.
	/// </summary>
	private RoleGuiElement rge;

	public GUIStyle roleBackgroundStyle;

	private Rect roleMainOutsideGroupRect;
	private Rect roleTitleRect;
	private Rect roleQuitRect;
	private Rect roleMainInsideGroupRect;
	
	private Rect thisRoleMainRect;
	private Rect otherRolesMainRect;
	private Rect otherRolesElementMainRect;
	private Vector2 thisRoleMainDimensions = new Vector2(190, 360);
	private Vector2 otherRoleElementMainDimensions = new Vector2(190, 120);
	private Vector2 roleMainWindowDimensions = new Vector2(380, 360);
	private Vector2 roleMainWindowPos = new Vector2(250, 110);
	
	private Vector2 resourceProduceDimensions = new Vector2(40, 40);
	private Vector2 resourceProduceOffset = new Vector2(7,7);

	private GUIStyle roleHeadLineStyle;
	private GUIStyle roleResourceAmountStyle;

	public GUIStyle maleRoleStyle;
	public GUIStyle femaleRoleStyle;
	
	private int roleTitleHeight = 23;
	
	private string roleMainTitleString = "windowRoleTitle";

	#endregion
	
	#region rumour GUI
	/// <summary>
	/// Rumours received from the server; DrawRumourList walks the list from its end so the last
	/// entry appears in the top row.
	/// </summary>
	private List<RumourClass> rumoursInGame = new List<RumourClass>();

	/// <summary>
	/// Content renderer for the rumour window, DrawMakeRumourWindow or DrawWatchRumoursWindow, set
	/// by ShowRumourGui.
	/// </summary>
	private Action RumourOnGUIMethod;

	public GUIController.GUIBlock rumourGuiBlock;
	public GUIStyle postiveRumourStyle;
	public GUIStyle negativeRumourStyle;
	public GUIStyle rumourOptionPositiveStyle;
	public GUIStyle rumourOptionNegativeStyle;
	public Texture2D rumourButtonBase;
	public Texture2D positiveActiveTex;
	public Texture2D positiveDefaultTex;
	public Texture2D negativeActiveTex;
	public Texture2D negativeDefaultTex;
	public Texture2D rumourOptionSelectedPositiveTexure;
	public Texture2D rumourOptionSelectedNegativeTexture;
	public Texture2D rumourOptionDefaultTexture;
	public Texture2D seperatorTexture;

	/// <summary>
	/// Localization keys of the selectable rumour texts; the buttons show their translation, while
	/// the chosen key itself is handed to SendRumour.
	/// </summary>
	public List<string> positiveRumours;
	public List<string> negativeRumours;
	
	private Rect rumourMainOutsideGroupRect;
	private Rect rumourMainInsideGroupRect;
	private Rect rumourTitleRect;
	private Rect rumourQuitRect;
	
	private Rect startRumourTitleRect;
	private Rect personRumourGroupRect;
	private Rect moodButtonsGroupRect;
	private Rect positiveButtonRect;
	private Rect negativeButtonRect;
	private Rect rumourTextRect;

	private Rect selectableRumoursGroupRect;

	private Rect rumourListScrollviewRect;
	private Rect insideRumourScrollRect;
	private Rect selectedRumourGroupRect;

	private Vector2 rumourMainWindowDimensions = new Vector2(250, 380);
	private Vector2 rumourMainWindowPos = new Vector2(550, 110);
	/// <summary>
	/// x is used as the y offset of the start-rumour title and y as its height.
	/// </summary>
	private Vector2 rumourTitleRectHeight = new Vector2(20, 30);
	private Vector2 insideRumourScrollRectElementDimensions = new Vector2(185, 30);
	private Vector2 rumourListDimensions = new Vector2(0, 330);

	private GUIStyle titleLargeLeftStyle;
	private GUIStyle selectedRumourStyle;
	private GUIStyle rumourListDateStyle;
	
	private int moodButtonWidthOffset = 15;
	private int rumourOptionHeightOffset = 5;
	private int textFieldToButtonHeightOffset = 25;
	private int selectedRumourHeight = 90;
	/// <summary>
	/// Minimum content height of the rumour list's scroll view; see getScrollViewHeight.
	/// </summary>
	private int insideRumourScrollRectMinHeight = 335;

	/// <summary>
	/// True while the rumour target drop-down is open; DrawMakeRumourWindow disables the controls
	/// under it while set.
	/// </summary>
	private bool showRumourPopup;

	protected enum RUMOURTYPE
	{
		none,
		positive,
		negative
	};
	/// <summary>
	/// Which rumour list is shown in the make-rumour view; changed only through SetRumourType.
	/// </summary>
	RUMOURTYPE rumourtype;

	//windowStrings
	private string rumourMainTitleString = "windowRumourTitle";

	//scroll view positions
	private Vector2 rumourListScrollPosition = Vector2.zero;
	public GUIStyle scrollViewListStyle;

	protected RumourClass selectedRumour;
	private Vector2 rumourElementOffset = new Vector2(6, 10);
	/// <summary>
	/// Index of the chosen option in the current rumour list; -1 means none and keeps the send
	/// button disabled.
	/// </summary>
	protected int selectedRumourInt = -1;
	#endregion

	#region socialstanding

	/// <summary>
	/// Pending social-standing requests of each kind in arrival order; the window always works on
	/// element 0 of the list named by the head of socialTypeList.
	/// </summary>
	private List<SocialStandingOnePlayer> onePlayerSS = new List<SocialStandingOnePlayer>();
	private List<SocialStandingAllOtherPlayers> otherPlayersSS = new List<SocialStandingAllOtherPlayers>();
	private List<SocialStandingGeneralConflict> generalConflictSS = new List<SocialStandingGeneralConflict>();
	private List<SocialStandingMood> moodSS = new List<SocialStandingMood>();

	private GUIController.GUIBlock socialGuiBlock;
	/// <summary>
	/// Content renderer chosen by SetSocialGuiWindow for the current head of the social queue.
	/// </summary>
	private Action SocialGuiMethod;

	public GUIStyle socialSliderButtonStyle;
	public Texture2D socialSingleSliderBackground;
	public Texture2D socialAllSliderStatusBar;
	public Texture2D socialSliderStatusBar;
	public Texture2D smileyOne;
	public Texture2D smileyTwo;
	public Texture2D smileyThree;
	public Texture2D smileyFour;
	public Texture2D smileyFive;
	
	private Rect socialMainOutsideGroupRect;
	private Rect socialMainInsideGroupRect;
	private Rect socialQuitRect;
	private Rect socialSliderGroupRect;
	private Rect socialSliderStatusBarRect;
	private Rect socialOkButtonRect;
	private Rect smileyGroupRect;

	private Vector2 socialMainWindowDimensions = new Vector2(200, 250);
	/// <summary>
	/// Size of one player box in the all-other-players view, set in ChangeWindowDimensions: five
	/// smiley widths wide, name height plus smiley height plus 20 tall.
	/// </summary>
	private Vector2 otherPlayerElementDimensions;

	private int socialSliderGroupHeightOffset = 100;
	private int socialElementNameHeight = 30;
	private Vector2 socialElementOffset = new Vector2(10, 40);
	private int socialElementWidthOffset = 10;
	
	private GUIStyle socialStandingTextStyle;
	public GUIStyle smileyButtonStyle;
	public List<Texture2D> smileyIcons;
	public Texture2D smileySelected;

	/// <summary>
	/// Smiley index selected in the single-player view; SetSocialGuiWindow seeds it from the
	/// sender's stored standing.
	/// </summary>
	protected float onePlayerVal = 2;
	/// <summary>
	/// Current value of the overall-conflict slider, rounded to a whole number between
	/// numberMinimumSliderValue and numberMaximumSliderValue.
	/// </summary>
	protected float horizontalSocialSliderValue = 5;

	protected float smileyMinimumSliderValue = 0;
	protected float smileyMaximumSliderValue = 4;
	protected float numberMinimumSliderValue = 0;
	protected float numberMaximumSliderValue = 10;
	#endregion

	#region steal

	protected GUIController.GUIBlock stealGuiBlock;

	#endregion

	#region trade

	public GUIController.GUIBlock tradeGuiBlock;

	/// <summary>
	/// True from the moment a trade window opens or an incoming request is being answered until the
	/// trade closes or is declined; while set, new requests are answered as busy.
	/// </summary>
	private bool busyWithTrade;
	/// <summary>
	/// True once a trade is agreed from this side (request sent or accepted); it shows the item
	/// exchange area and locks partner selection.
	/// </summary>
	private bool didPlayerRequestTrade;
	/// <summary>
	/// Set when the server reports that the partner placed an item; together with itemToSend it
	/// triggers FinalizedTrade.
	/// </summary>
	private bool otherPlayerSetItem;

	/// <summary>
	/// The local item slot in the trade box is enabled only while this is set.
	/// </summary>
	private bool otherPlayerAcceptedTrade;

	/// <summary>
	/// Sender of the last incoming trade request, kept for the yes and no answer callbacks.
	/// </summary>
	private int requesterID;
	/// <summary>
	/// Selected trade partner; -1 means none and disables the request button.
	/// </summary>
	private int tradingPlayerId = -1;

	private string explanationString;

	public GUIStyle tradeSelectPersonStyle;
	public Texture2D okOffTexture;
	public Texture2D okOnTexture;
	public Texture2D questionmarkTexture;
	public Texture2D tradeArrowTexture;
	public Texture2D playerSelectedTexture;

	private GUIStyle tradeMediumTextStyle;
	private GUIStyle roleNameSmallTextStyle;

	private Rect tradeMainOutsideGroupRect;
	private Rect tradeTitleRect;
	private Rect tradeQuitRect;
	private Rect tradeMainInsideGroupRect;
	
	private Rect tradePlayerSelectGroupRect;
	private Rect tradeBeginTradeGroupRect;

	private Rect tradeGroupHeadLineRect;

	private Rect yourTradeGroupRect;
	private Rect theirTradeGroupRect;
	private Rect tradeArrowRect;
	
	private Rect tradeBoxElementOneRect;
	private Rect tradeBoxElementTwoRect;

	private Rect tradeExplanationRect;

	private string tradeMainTitleString = "windowTradeTitle";

	private Vector2 tradeMainWindowDimensions = new Vector2(310, 435);
	private Vector2 tradeMainWindowPos = new Vector2(500, 110);
	private Vector2 tradePlayerButtonDimensions;
	private Vector2 tradeTradeBoxWindowGroupDimension = new Vector2(115, 90);

	private int tradeGroupElementHeight = 180;
	private int tradeGroupBeginTradeHeightOffset = 65;
	private int tradeLargeElementHeighOffset = 6;
	private int tradeElementWidthOffset = 10;
	private int tradeMediumTextHeight = 18;

	#endregion
	
	/// <summary>
	/// Lazy accessor: runs the base singleton's Init on first use, then casts the shared instance
	/// to GameGUI, which gives null if that instance is a different InGameGUI subclass.
	/// </summary>
	public static GameGUI get
	{
		get
		{
			if(!InGameGUI.exist)
				InGameGUI.get.Init();

			return InGameGUI.instance as GameGUI;
		}
	}

	/// <summary>
	/// Shows the clicked house GUI. 
	/// </summary>
	public void ShowClickedHouseGUI(GameObject house, ClickedHouseEnum houseGuiType)
	{
		if (clickedHouseBlock == null)
		{
			// The draw routine is chosen before the block is shown, so the first draw of the block
			// already has content.
			SetClickedHouseGuiType(houseGuiType);
			clickedHouseBlock = GUIController.get.ShowBlock(DrawClickedHouseGUI);
			clickedHouseBlock.depth = 10;
			// Centred horizontally on the 1024x768 layout with its bottom edge on the vertical
			// middle: with the 100x100 default the rect is (462, 284, 100, 100).
			clickedOnHouseGroupRect = new Rect((nativeScreenWidth - clickedOnHouseGroupDimensions.x) /2,((nativeScreenHeight/2) - clickedOnHouseGroupDimensions.y), clickedOnHouseGroupDimensions.x, clickedOnHouseGroupDimensions.y);
			clickedHouseID = house.GetComponent<House>()._houseID;
			isHouseDestroyed = house.GetComponent<House>().isHouseDestroyed;
			// Started by name so HideClickedHouseGUI can stop it with StopCoroutine(string), which
			// in Unity only stops coroutines that were started by name.
			StartCoroutine("CheckPlayerDistanceToObject", house);
		}
	}
	
	/// <summary>
	/// Hides the clicked house GUI.
	/// </summary>
	public void HideClickedHouseGUI()
	{
		if (clickedHouseBlock != null)
		{
			// Clearing the block field is what lets the popup be opened again, since
			// ShowClickedHouseGUI only acts while it is null.
			GUIController.get.CloseBlock(clickedHouseBlock);
			clickedHouseBlock = null;
			clickedHouseID = -1;
			isHouseDestroyed = false;
			StopCoroutine("CheckPlayerDistanceToObject");
		}
	}
	
	/// <summary>
	/// Draws the clicked house GUI.
	/// </summary>
	/// <param name="block">Block.</param>
	protected void DrawClickedHouseGUI(GUIController.GUIBlock block)
	{
		// Buttons drawn by the chosen routine use coordinates relative to this group.
		GUI.BeginGroup(clickedOnHouseGroupRect);
		if (clickedHouseGuiMethod != null)
		{
			clickedHouseGuiMethod();
		}
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Sets the type of the clicked house GUI.
	/// </summary>
	/// <param name="che">Clickedhouseenum.</param>
	protected void SetClickedHouseGuiType(ClickedHouseEnum che)
	{
		// Any other enum value leaves the previously chosen routine in place and only logs a
		// warning.
		switch (che)
		{
		case ClickedHouseEnum.DestroySteal:
			clickedHouseGuiMethod = DrawStealDestroyHouseGUI;
			break;
		case ClickedHouseEnum.Repair:
			clickedHouseGuiMethod = DrawRepairHouseGUI;
			break;
		default:			
			Debug.LogWarning("house enum NOT implemented");
			break;
		}
	}

	/// <summary>
	/// Draws the steal destroy house GU.
	/// </summary>
	protected void DrawStealDestroyHouseGUI()
	{
		// Button size comes from the style's background texture; it sits in the group's top-left
		// corner.
		if (GUI.Button(new Rect(0, 0, stealStyle.normal.background.width, stealStyle.normal.background.height), string.Empty, stealStyle))
		{
			player.stealComponent.StartStealingItem(clickedHouseID);
			// Choosing an action closes the popup at once, which also stops the distance check.
			HideClickedHouseGUI();
		}

		// A destroyed house cannot be destroyed again; GUI.enabled is set back to true afterwards
		// so later GUI code is not drawn disabled.
		GUI.enabled = !isHouseDestroyed;

		if (GUI.Button(new Rect(clickedOnHouseGroupDimensions.x-destroyStyle.normal.background.width, 0, destroyStyle.normal.background.width, destroyStyle.normal.background.height), string.Empty, destroyStyle))
		{
			player.destroyComponent.StartDestroying(clickedHouseID);
			HideClickedHouseGUI();
		}

		GUI.enabled = true;

	}
	
	/// <summary>
	/// Draws the repair house GU.
	/// </summary>
	protected void DrawRepairHouseGUI()
	{
		// Repair is offered only on a destroyed house; the button is centred horizontally in the
		// group.
		GUI.enabled = isHouseDestroyed;

		if (GUI.Button(new Rect((clickedOnHouseGroupRect.width-repairStyle.normal.background.width)/2, 0, repairStyle.normal.background.width, repairStyle.normal.background.height), string.Empty, repairStyle))
		{
			player.destroyComponent.StartRepairHouse(clickedHouseID);
			HideClickedHouseGUI();
		}

		GUI.enabled = true;
	}

	/// <summary>
	/// Checks the player distance to object.
	/// </summary>
	/// <returns>The player distance to object.</returns>
	/// <param name="house">Game house object.</param>
	protected IEnumerator CheckPlayerDistanceToObject(GameObject house)
	{
		// Polls once per frame while the player stays within the house's minimum distance; walking
		// out of range closes the popup.
		while (player.IsPlayerTransformWithinObjectMinDist(house.transform))
		{
			yield return null;
		}
		HideClickedHouseGUI();
	}
	
	/// <summary>
	/// Gets or sets the player info.
	/// </summary>
	/// <value>The player info.</value>
	public List<PlayerDataContainer> playerInfo
	{
		get;set;
	}

	#region setup GUI
	public void SetupGameGUI(Player p)
	{
		this.player = p;

		// Order matters: SetupMailGUI builds toButtonRect, toAndSubjectDimension and
		// smallStringStyle, which SetupRumourGUI and the rumour drawing reuse, and SetupRoleGui
		// sets rge, which DrawAvatarBase reads.
		PlayerGuiInstantiator();
		SetupQuestRects();
		SetupMailGUI();
		SetupInventory(0, 0);
		SetupRumourGUI();
		SetupRoleGui();
		SetupSocialStandingGUI();
		SetupMoodGui();
		SetupTradeGUI();

		//DEBUGGIN PURPOSE ONLY
		if(Application.loadedLevelName == "VillageTest")
		{
			ShowQuestGui();
		}
	}

	public override void Init()
	{
		base.Init();

		// These border sizes feed every window's total size, so Init has to run before any Setup
		// method.
		widthBorder = windowBGStyle.border.left;
		topHeightBorder = windowBGStyle.border.top;
		bottomHeightBorder = 50;
		// Unlike the window rects, this one is centred on the real Screen.width.
		fadingNotificationRect = new Rect((Screen.width-fadingNotificationRectDimensions.x)/2, 50, fadingNotificationRectDimensions.x, fadingNotificationRectDimensions.y);
	}

	public List<PopupListElement> playerNameElements{ get; private set; }
	
	public void UpdatePlayerNameArray(List<PlayerDataContainer> pdcs)
	{
		if (NetworkManager.get.thisPlayer != null)
		{
			// Rebuilt from scratch; the local player is left out so they cannot pick themselves,
			// and each entry's mappingId carries the player ID. Nothing changes while
			// NetworkManager has no local player.
			playerNameElements = new List<PopupListElement>();
			for (int i = 0; i < pdcs.Count; i++)
			{
				if(pdcs[i].playerId != NetworkManager.get.thisPlayer.playerID)
					playerNameElements.Add(new PopupListElement(pdcs[i].name, pdcs[i].playerId));
			}
		}
	}
	#endregion


	#region Close blocks
	public void CloseBlocksForEnd()
	{
		// Closes every window block; the player HUD and cursor blocks stay open.
		HideInventoryGui();
		HideMailGui();
		HideMoodGui();
		HideQuestGui();
		HideRoleGui();
		HideRumourGui();
		HideSocialGui();
		HideStealGui();
		HideTradeGui();
	}
	#endregion




	#region minutes and seconds to float
	
	public float gameTimer
	{
		get
		{
			return NetworkManager.get.gameTimer;
		}
	}
	
	protected string translateTimeToString
	{
		get
		{
			// Example: gameTimer 125.7 gives minutes 2 and seconds 125 % 60 = 5, returned as
			// "02:05"; minutes above 99 print with three digits.
			int minutes = Mathf.FloorToInt(gameTimer/60);
			int seconds = Mathf.FloorToInt(gameTimer)%60;

			string minString = minutes < 10 ? "0" + minutes.ToString() : minutes.ToString();
			string secString = seconds < 10 ? "0" + seconds.ToString() : seconds.ToString();

			return minString + ":" + secString;
		}
	}
		
	#endregion


	#region badge messages
	public void ShowUnlockedBadgeMessage(playerAchivement pa)
	{
		// Achievement got unlocked!
		string achiev = Local.STR[string.Format("{0}_title", pa.ToString())];
		// The achievement's title comes from the key built from its enum name plus "_title" and is
		// inserted into the "ingame_you_unlocked" format string.
		string message = string.Format(Local.STR["ingame_you_unlocked"], achiev);
		// Centred horizontally on the real screen width using badgeRect's width, with badgeRect's
		// y and height.
		GUIController.get.ShowFadingNotification(message, new Rect((Screen.width-badgeRect.width)/2, badgeRect.y, badgeRect.width, badgeRect.height), 10f, true, Color.cyan, Color.black);
	}
	#endregion	

	#region inventory
	
	/// <summary>
	/// The dragged item lives on the player, so the inventory grid, mail slot, trade slot and
	/// cursor all see and change the same value.
	/// </summary>
	protected VillageInventoryItem selectedItem
	{
		get
		{
			return player.selectedItem;
		}
		set
		{
			player.selectedItem = value;
		}
	}

	public bool isLanguageGreek
	{
		get
		{
			return (LocalizationController.get._currentLanguage == "Greek");
		}
	}

	private void DrawStringWithShadow(Rect pos, string text, GUIStyle textStyle, GUIStyle shadeStyle)
	{
		// Shadow drawn first, 2 px lower, so the main text lands on top of it.
		GUI.Label(new Rect(pos.x , pos.y+2, pos.width, pos.height), text, shadeStyle);
		
		GUI.Label(pos, text, textStyle);
	}
	
	protected VillageInventory playerInventory
	{		
		get
		{
			return player.playerInventory;
		}
		
		set
		{
			player.playerInventory = value;
		}
	}

	protected Quest questComponent
	{
		get
		{
			return player.questComponent;
		}
	}

	protected Mail mailComponent
	{
		get
		{
			return player.mailComponent;
		}
	}
	
	#endregion
	
	#region inventory gui
	
	public void ShowInventoryGui()
	{
		if (inventoryGuiBlock == null)
		{			
			// A non-null block means open; the HUD inventory button shows its active texture while
			// the window is open.
			inventoryGuiBlock = GUIController.get.ShowBlock(DrawInventoryGui);
			inventoryGuiBlock.depth = 1;
			inventoryStyle.normal.background = inventoryActiveTex;
		}
	}
	
	protected void HideInventoryGui()
	{
		// The close is skipped when no GUIController exists.
		if (inventoryGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(inventoryGuiBlock);

			inventoryGuiBlock = null;

			inventoryStyle.normal.background = inventoryDefaultTex;
		}
	}

	private VillageInventory inventoryComponent
	{
		get
		{			
			return player.playerInventory;
		}
	}
	
	private VillageInventoryItem[] itemAtPos
	{
		get
		{			
			return inventoryComponent.itemAtPos;
		}
	}

	protected void DrawInventoryGui(GUIController.GUIBlock block)
	{
		// The outer group paints the window frame; the inner group holds the slot grid offset by
		// rectPos.
		GUI.BeginGroup(inventoryMainOutsideGroupRect, windowBGStyle);
		DrawInventoryWindowBackground();

		GUI.BeginGroup(inventoryWindowGroupRect);
		DrawInventory();
		GUI.EndGroup();

		GUI.EndGroup();
	}
	
	/// <summary>
	/// Setups the inventory.
	/// </summary>
	public void SetupInventory(int r, int c)
	{
		elementsInInventory = itemsPerRow*itemsPerColoum;
		width = emptySlot.width;
		height = emptySlot.height;

		// Example: with a 40 px window border the total width would be 2*40+200 = 280; the height
		// is 50 plus the top border plus 160.
		int totalWidth = 2*widthBorder + (int)inventoryMainWindowDimensions.x;
		int totalHeight = bottomHeightBorder + topHeightBorder + (int)inventoryMainWindowDimensions.y ;
		inventoryMainOutsideGroupRect = new Rect (inventoryMainWindowPos.x, inventoryMainWindowPos.y, totalWidth, totalHeight);
		
		// Title centred on the title shade texture's width, 3 px from the top; the same pattern is
		// repeated for each window.
		inventoryTitleRect = new Rect((totalWidth-windowTitleShadeStyle.normal.background.width)/2, titleRectHeightOffset, windowTitleShadeStyle.normal.background.width, windowTitleShadeStyle.normal.background.height);
		inventoryQuitRect = new Rect(totalWidth-quitButtonStyle.normal.background.width-quitButtonOffset.x, quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);
		
		inventoryWindowGroupRect = new Rect(rectPos.x, rectPos.y, inventoryBackground.width, inventoryBackground.height);
		inventoryWindowBGRect = new Rect(0, 0, inventoryBackground.width, inventoryBackground.height);
		// Content size of the scroll view: (width+3)*5 by (height+3)*8, so rows beyond the
		// viewport scroll vertically.
		scrollviewInsideRect = new Rect(0, 0, (width+inventoryOffset.x)*itemsPerRow, (height+inventoryOffset.y)*itemsPerColoum);
		// Viewport inset by 3 px and shortened by 6 px so the scroll area stays inside the
		// background texture.
		scrollviewOutsideRect = new Rect(inventoryOffset.x, inventoryOffset.y, inventoryBackground.width, inventoryBackground.height-inventoryOffset.y*2);
	}
	
	private void DrawInventoryWindowBackground()
	{		
		DrawStringWithShadow(inventoryTitleRect, Local.STR[inventoryWindowTitleString], windowTitleStyle, windowTitleShadeStyle);
		
		// Closing is ignored while an item is held on the cursor.
		if (GUI.Button(inventoryQuitRect, string.Empty, quitButtonStyle) && selectedItem == null)
		{
			HideInventoryGui();
		}
	}
	
	private void DrawInventory()
	{
		// GUI.skin is global state, so controls drawn later in the same GUI pass also use
		// sliderSkin unless they set their own.
		GUI.skin = sliderSkin;
		GUI.skin.verticalSliderThumb = verticalScrollbarStyle;
		
		GUI.Box(inventoryWindowBGRect, inventoryBackground, new GUIStyle());
		// Horizontal scrollbar hidden, vertical scrollbar always shown.
		scrollPosition = GUI.BeginScrollView(scrollviewOutsideRect, scrollPosition, scrollviewInsideRect, false, true);
		
		DrawInventoryObjects();		
		
		GUI.EndScrollView();
	}
	
	private void DrawInventoryObjects()
	{
		int x, y;
		bool textureVisible;
		
		for (int i = 0; i < elementsInInventory; i++)
		{
			// Row-major mapping: with 5 columns, slot 12 lands at column 2, row 2; i/itemsPerRow
			// is integer division, so it is already floored.
			x = i%itemsPerRow;
			y = Mathf.FloorToInt(i/itemsPerRow);

			textureVisible = !(itemAtPos[i] == null);

			// Each slot is offset by its own size plus a 3 px gap per column and row.
			GUI.BeginGroup(new Rect(width*x+inventoryOffset.x*x, height*y+inventoryOffset.y*y, width, height), emptySlot);
			// Stackable items show their stack count as button text; empty slots get a blank style
			// so only the emptySlot background shows.
			if (GUI.Button(new Rect(2, 2, width-4, height-4), textureVisible ? itemAtPos[i].stackable ? itemAtPos[i].stackSize.ToString() : string.Empty : string.Empty, 
			               textureVisible ? itemAtPos[i].inventoryItemStyle: new GUIStyle()))
			{
				ClickedInventoryElement(i);
			}
			
			GUI.EndGroup();
		}
	}

	private void ClickedInventoryElement(int i)
	{
		// Right-click always goes to splitting and returns, whatever is held.
		if(Event.current.button == 1)
		{
			inventoryComponent.SplitInventoryItem(itemAtPos[i]);
			return;
		}

		// Left-click on a filled slot with an empty hand picks the item up and clears the slot;
		// with an item held, the inventory places it at slot i. An empty slot clicked with an
		// empty hand does nothing.
		if (itemAtPos [i] != null && selectedItem == null)
		{
			selectedItem = itemAtPos[i];
			itemAtPos[i] = null;
		} else if (selectedItem != null)
		{
			inventoryComponent.UpdateInventoryPosWithSelectedItem(i);
		}
	}
	#endregion

	#region mail GUI

	public void ShowMailGui()
	{
		if (mailGuiBlock == null)
		{			
			mailGuiBlock = GUIController.get.ShowBlock(DrawMailGui);
			mailGuiBlock.depth = 10;
			// The HUD mail button shows its active texture while this window is open.
			mailStyle.normal.background = mailActiveTex;
		}
	}
	
	protected void HideMailGui()
	{
		if (mailGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(mailGuiBlock);
			
			mailGuiBlock = null;
			mailStyle.normal.background = mailDefaultTex;
		}
	}

	protected void DrawMailGui(GUIController.GUIBlock block)
	{
		// Caret colour follows the title shade colour; cursorColor is a skin setting, so other
		// text fields in the same skin get it too.
		GUI.skin.settings.cursorColor = windowTitleShadeStyle.normal.textColor; 
		GUI.BeginGroup(mailMainOutsideGroupRect, windowBGStyle);
		DrawMailMainWindow();
		
		// Tab strip; its background texture is swapped by the active tab renderer, so the
		// highlighted tab follows MailOnGUIMethod.
		GUI.BeginGroup(topGroupRect, topTexStyle);
		DrawMailTopWindow();
		GUI.EndGroup();
		
		if (MailOnGUIMethod != null)
		{
			MailOnGUIMethod();
		}

		GUI.EndGroup();
	}

	public void SetupMailGUI()
	{
		// Mail opens on the inbox tab.
		MailOnGUIMethod = ScreenInbox;
		
		topTexStyle = new GUIStyle();
		
		int totalWidth = 2*widthBorder + (int)mailMainWindowDimensions.x;
		int totalHeight = bottomHeightBorder + topHeightBorder + (int)mailMainWindowDimensions.y ;
		mailMainOutsideGroupRect = new Rect (mailMainWindowPos.x, mailMainWindowPos.y, totalWidth, totalHeight);
		
		mailTitleRect = new Rect((totalWidth-windowTitleShadeStyle.normal.background.width)/2, titleRectHeightOffset, windowTitleShadeStyle.normal.background.width, windowTitleShadeStyle.normal.background.height);
		mailQuitRect = new Rect(totalWidth-quitButtonStyle.normal.background.width-quitButtonOffset.x, quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);

		// The tab strip spans the window width minus the offset on both sides and 3 more pixels,
		// and is as tall as the first tab texture.
		topGroupRect = new Rect(topGroupOffset.x, topGroupOffset.y, totalWidth-(2*topGroupOffset.x)-3, topGrpTexOne.height);
		topInboxRect = new Rect(10, 10, 90, 40);
		topSendMailRect = new Rect(115, 10, 90, 40); 
		topTexStyle.normal.background = topGrpTexOne;

		// A 200 px left border controls how the tab texture is sliced when stretched.
		topTexStyle.border.left = 200;		
		// Content area centred on the mail text texture's width, starting below the tab strip and
		// ending above the bottom border.
		mailMainInsideGroupRect = new Rect((totalWidth - mailTextStyle.normal.background.width)/2, topGroupRect.y+topGroupRect.height, mailTextStyle.normal.background.width, totalHeight - (topGroupRect.y+topGroupRect.height+bottomHeightBorder));
		
		toAndSubjectDimension = new Vector2(mailTextStyle.normal.background.width, subjectTextfieldStyle.normal.background.height);
		// The To group sits at y 40 and is toDropDownHeight tall so the opened list is not
		// clipped.
		toGroupRect = new Rect(0, toAndSubjectPosition.y * 2, toAndSubjectDimension.x, toDropDownHeight);
		subjectGroupRect = new Rect (0, toAndSubjectPosition.y * 3 + 10, toAndSubjectDimension.x, toAndSubjectDimension.y);
		mailTextRect = new Rect(0, subjectGroupRect.y + subjectGroupRect.height + 10, mailTextStyle.normal.background.width, mailTextStyle.normal.background.height);
		// Drop-down button right-aligned inside the To group; the rumour window reuses this rect
		// for its target picker.
		toButtonRect = new Rect(toGroupRect.width-toTextFieldButtonStyle.normal.background.width, 0, toTextFieldButtonStyle.normal.background.width, toTextFieldButtonStyle.normal.background.height);
		
		// Holds a 20 px label, one item slot at y 25 and the send button: ok button height plus 28
		// plus slot height.
		sendItemsGroupRect = new Rect(0, mailTextRect.y+mailTextRect.height, mailMainInsideGroupRect.width, okButtonStyle.normal.background.height + 28 + emptySlot.height); 
		
		smallStringStyle = new GUIStyle(textSmallStyle);
		smallStringStyle.alignment = TextAnchor.MiddleLeft;
		
		itemRect = new Rect(0, 25, emptySlot.width, emptySlot.height);
	}
	
	
	/// <summary>
	/// Draw functions
	/// </summary>
	private void DrawMailMainWindow()
	{
		DrawStringWithShadow(mailTitleRect, Local.STR[mailMainTitleString], windowTitleStyle, windowTitleShadeStyle);
		
		if (GUI.Button(mailQuitRect, string.Empty, quitButtonStyle))
		{
			HideMailGui();
		}
	}
	
	private void DrawMailTopWindow()
	{
		// Tab buttons only switch the renderer; the strip's background follows from it.
		if (GUI.Button(topInboxRect, Local.STR["mailInbox"], windowTitleStyle))
		{
			MailOnGUIMethod = ScreenInbox;
		}
		
		if(GUI.Button(topSendMailRect, Local.STR["mailSendMail"], windowTitleStyle))
		{
			MailOnGUIMethod = ScreenSend;
		}
	}
	
	/// <summary>
	/// The inbox tab draws no content beyond switching the strip texture.
	/// </summary>
	private void ScreenInbox()
	{
		topTexStyle.normal.background = topGrpTexOne;
	}
	
	private void ScreenSend()
	{
		topTexStyle.normal.background = topGrpTexTwo;
		
		// The text area is drawn before the To row so the recipient drop-down, drawn later, lies
		// on top of it.
		GUI.BeginGroup(mailMainInsideGroupRect);		
		DrawWriteMail();
		DrawSendMailTo();		
		DrawSendItems();
		GUI.EndGroup();
	}
	
	private void DrawSendMailTo()
	{
		GUI.BeginGroup(toGroupRect);
		GUI.Label(new Rect(0, 0, 50, toAndSubjectDimension.y), Local.STR["mailTo"]+":", smallStringStyle);

		// With no other players known, an inert label replaces the drop-down.
		if(playerNameElements.Count >= 1)
		{
			// Popup.List updates showMailPopup and selectedPlayer by reference; its return value
			// is not used.
			if(Popup.List(toButtonRect, ref showMailPopup, ref selectedPlayer, new GUIContent(playerNameElements[selectedPlayer].text), playerNameElements, toTextFieldButtonStyle, toTextFieldStyle, toTextFieldListButtonStyle)) {}
		} else {
			GUI.Label(toButtonRect, string.Empty, toTextFieldButtonStyle);
		}

		// The arrow is drawn over the drop-down button, 5 px from the group's right edge.
		GUI.DrawTexture(new Rect(toGroupRect.width-arrowTex.width-5,7,arrowTex.width, arrowTex.height), arrowTex);
		GUI.EndGroup();			
	}

	private void DrawSendMailSubject()
	{
		GUI.BeginGroup(subjectGroupRect);
		GUI.Label(new Rect(0, 0, 50, toAndSubjectDimension.y), Local.STR["mailSubject"] + ":", smallStringStyle);
		subjectTextfield = GUI.TextField(new Rect(subjectGroupRect.width - subjectTextfieldStyle.normal.background.width, 0, subjectTextfieldStyle.normal.background.width, toAndSubjectDimension.y), subjectTextfield, subjectTextfieldStyle);	
		GUI.EndGroup();			
	}
	
	private void DrawWriteMail()
	{
		// Disabled while the recipient list is open so clicks meant for the list do not also reach
		// the text area.
		GUI.enabled = !showMailPopup;
		mailTextField = GUI.TextArea(mailTextRect, mailTextField, mailTextStyle);
		GUI.enabled = true;
	}
	
	/// <summary>
	/// Inventory Functions
	/// </summary>
	private void DrawSendItems()
	{
		GUI.BeginGroup(sendItemsGroupRect);
		GUI.Label(new Rect(0, 0, sendItemsGroupRect.width, 20), Local.STR["mailSendItem"] + ":", smallStringStyle);
		DrawInventoryObject();
		
		
		if (GUI.Button(new Rect(sendItemsGroupRect.width-okButtonStyle.normal.background.width, sendItemsGroupRect.height-okButtonStyle.normal.background.height, okButtonStyle.normal.background.width, okButtonStyle.normal.background.height), 
			               Local.STR["mailSend"], 
			               okButtonStyle))
		{
			// An index outside playerNameElements falls back to the player's own ID, which the
			// self-send check below then refuses.
			int recipient = selectedPlayer < playerNameElements.Count ? playerNameElements[selectedPlayer].mappingId : player.playerID;
			// Mail is sent only with an item and another recipient; otherwise the reason is
			// logged, with a missing item checked before a self-send.
			if (itemToSend != null && recipient != player.playerID)
			{
				mailComponent.SendMail(itemToSend, recipient);
			} else if (itemToSend == null)
			{
				Debug.Log("no item");
			} else if (recipient == player.playerID)
			{
				Debug.Log("can't send to yourself");
			}
		}
		GUI.EndGroup();
	}
	
	public VillageInventoryItem itemToSend { get; set; }
	
	private void DrawInventoryObject()
	{
		// Slot button shows the item's style and stack count, or a blank style when no item is
		// placed.
		bool textureVisible = !(itemToSend == null);

		GUI.BeginGroup(itemRect, emptySlot);
		if (GUI.Button(new Rect(2, 2, itemRect.width-4, itemRect.height-4), 
		               textureVisible ? itemToSend.stackable ? itemToSend.stackSize.ToString() : string.Empty : string.Empty, 
		               textureVisible ? itemToSend.inventoryItemStyle: new GUIStyle()))
		{
			ClickedMailInventoryElement();
		}
		
		GUI.EndGroup();
	}
	
	private void ClickedMailInventoryElement()
	{		
		// Three cases: take the slot's item onto an empty hand, swap the held and slotted items,
		// or drop the held item into the empty slot. With both empty nothing happens.
		if (itemToSend != null && selectedItem == null)
		{

			selectedItem = itemToSend;
			itemToSend = null;
		} else if (itemToSend != null && selectedItem != null)
		{
			VillageInventoryItem vi = selectedItem;
			selectedItem = itemToSend;
			itemToSend = vi;
		} else if (selectedItem != null)
		{
			itemToSend = selectedItem;
			selectedItem = null;
		}
	}

	#endregion

	#region mood GUI
	
	public void ShowMoodGui()
	{
		if (moodGuiBlock == null)
		{			
			moodGuiBlock = GUIController.get.ShowBlock(DrawMoodGui, true);
			// Shown with the same extra flag as the social window and at the same depth 20.
			moodGuiBlock.depth = 20;
		}
	}
	
	protected void HideMoodGui()
	{
		if (moodGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(moodGuiBlock);
			moodGuiBlock = null;
		}
	}
	
	protected void DrawMoodGui(GUIController.GUIBlock block)
	{
		DrawMoodButtons();
	}
	
	protected void SetupMoodGui()
	{
		moodTextStyle = new GUIStyle(textMediumStyle);
		moodTextStyle.alignment = TextAnchor.UpperLeft;
		moodTextStyle.wordWrap = true;

		moodNameStyle = new GUIStyle(textSmallStyle);
		moodNameStyle.alignment = TextAnchor.UpperCenter;

		// Width fits four mood icons at the angry icon's width, three 10 px gaps and both borders.
		// Example: 64 px icons and a 40 px border give 256+30+80 = 366, centred on the native
		// layout.
		int totalWidth = angryStyle.normal.background.width*4+widthBorder*2+moodWidthElementOffset*3;
		moodMainOutsideRect = new Rect((nativeScreenWidth - totalWidth)/2, (nativeScreenHeight - (moodMainWindowHeight+topHeightBorder+bottomHeightBorder))/2, totalWidth, moodMainWindowHeight+topHeightBorder+bottomHeightBorder);

	}

	
	protected void DrawMoodButtons()
	{
		// Layout from top: a spacer of the top border minus the quit button height, a spacer row
		// as wide as four icons plus a quit button, the question text, the four mood buttons and
		// their name labels.
		GUILayout.BeginArea(moodMainOutsideRect, string.Empty, windowBGStyle);
		GUILayout.BeginHorizontal(GUILayout.Width(angryStyle.normal.background.width*4 + moodWidthElementOffset * 3));

		GUILayout.Space(widthBorder);		
		GUILayout.BeginVertical(GUILayout.Height(moodMainWindowHeight));
		GUILayout.Space(topHeightBorder - quitButtonStyle.normal.background.height);
		GUILayout.BeginHorizontal();

		GUILayout.Space(angryStyle.normal.background.width*4+quitButtonStyle.normal.background.width);

		GUILayout.EndHorizontal();
		GUILayout.Space(quitButtonStyle.normal.background.height);

		GUILayout.Label(Local.STR["moodHowIsYourMood"], moodTextStyle);
		GUILayout.Space(8f);
		GUILayout.BeginHorizontal(GUILayout.Width(angryStyle.normal.background.width*4 + moodWidthElementOffset * 3));

		// All four buttons use the angry icon's size, so the mood icons are expected to share its
		// dimensions.
		if (GUILayout.Button(string.Empty, angryStyle, GUILayout.Height(angryStyle.normal.background.height), GUILayout.Width(angryStyle.normal.background.width)))
		{
			ClickedButton(MoodIconType.Angry);
		}
		GUILayout.Space(moodWidthElementOffset);

		if (GUILayout.Button(string.Empty, sadStyle, GUILayout.Height(angryStyle.normal.background.height), GUILayout.Width(angryStyle.normal.background.width)))
		{
			ClickedButton(MoodIconType.Sad);
		}
		GUILayout.Space(moodWidthElementOffset);
		if (GUILayout.Button(string.Empty, neutralStyle, GUILayout.Height(angryStyle.normal.background.height), GUILayout.Width(angryStyle.normal.background.width)))
		{
			ClickedButton(MoodIconType.Neutral);
		}
		GUILayout.Space(moodWidthElementOffset);
		if (GUILayout.Button(string.Empty, happyStyle, GUILayout.Height(angryStyle.normal.background.height), GUILayout.Width(angryStyle.normal.background.width)))
		{
			ClickedButton(MoodIconType.Happy);
		}

		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal(GUILayout.Width(angryStyle.normal.background.width*4 + moodWidthElementOffset * 3));

		GUILayout.Label(Local.STR["moodIconAngry"], moodNameStyle, GUILayout.Width(angryStyle.normal.background.height));
		GUILayout.Space(moodWidthElementOffset);
		GUILayout.Label(Local.STR["moodIconSad"], moodNameStyle, GUILayout.Width(angryStyle.normal.background.height));
		GUILayout.Space(moodWidthElementOffset);
		GUILayout.Label(Local.STR["moodIconNeutral"], moodNameStyle, GUILayout.Width(angryStyle.normal.background.height));
		GUILayout.Space(moodWidthElementOffset);
		GUILayout.Label(Local.STR["moodIconHappy"], moodNameStyle, GUILayout.Width(angryStyle.normal.background.height));

		GUILayout.EndHorizontal();
		GUILayout.EndVertical();

		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	protected void ClickedButton(MoodIconType mit)
	{
		// A single click reports the mood to the player and closes the window.
		player.UpdateMoodBehaviorOnPlayer(mit);
		HideMoodGui();
	}
	
	#endregion



	#region mousecursor and drag'n'drop
	
	public void ShowMouseCursorGUI()
	{
		if(mouseCursorBlock == null)
		{
			mouseCursorBlock = GUIController.get.ShowBlock(DrawPlayerMouseCursor);
			mouseCursorBlock.depth = 100001;
			// The OS cursor is hidden while this block draws its own, and HideMouseCursorGUI shows
			// it again.
			Screen.showCursor = false;
		}
	}
	
	public void HideMouseCursorGUI()
	{
		if(mouseCursorBlock != null)
		{
			GUIController.get.CloseBlock(mouseCursorBlock);
			mouseCursorBlock = null;
			Screen.showCursor = true;
		}
	}
	
	protected void DrawPlayerMouseCursor(GUIController.GUIBlock block)
	{
		Texture2D tex = player.GetMouseCursor();
		
		GUI.depth = 0;
		
		// The held item is drawn first so the cursor texture lands on top of it.
		if(selectedItem != null)
		{
			DrawSelectedItem(selectedItem);
		}
		
		// Input.mousePosition has its origin at the bottom left and GUI at the top left, hence
		// Screen.height minus y; the texture's top-left corner sits on the pointer.
		GUI.DrawTexture(new Rect(Input.mousePosition.x, Screen.height-Input.mousePosition.y, tex.width, tex.height), tex);
	}
	
	private void DrawSelectedItem(VillageInventoryItem ii)
	{		
		// Nothing is drawn for the held item on the frame the left button goes down.
		if (Input.GetMouseButtonDown(0))
			return;

		// Drawn at half size and centred on the pointer: a 64x64 texture becomes 32x32 with its
		// corner 16 px left of and 16 px above the pointer.
		GUI.DrawTexture(new Rect(Input.mousePosition.x - (ii.representation.width / 4), Screen.height - (Input.mousePosition.y + (ii.representation.height / 4)), ii.representation.width / 2, ii.representation.height / 2), ii.representation);
	}
	
	#endregion

	#region player GUI
	
	public void ShowPlayerGui()
	{
		if (mainPlayerGuiBlock == null)
		{			
			mainPlayerGuiBlock = GUIController.get.ShowBlock(DrawPlayerGui);
			mainPlayerGuiBlock.depth = 10;
		}
	}
	
	protected void HidePlayerGui()
	{
		if (mainPlayerGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(mainPlayerGuiBlock);

			mainPlayerGuiBlock = null;
		}
	}
	
	protected void DrawPlayerGui(GUIController.GUIBlock block)
	{
		//need to check here as it could be that by the time of draw the player is null eg after quitting
		if (player == null)
			return;

		// Background bars, avatar, day timer and quest status are drawn before the pause check, so
		// they are never disabled.
		DrawTopAndBottomBGBar();
		DrawAvatarBase();
		DrawDayTimer();
		DrawQuestNumbers();

		// Map, inventory and small buttons are disabled while paused; DrawSmallButtons ends by
		// setting GUI.enabled back to true, so the pop-up drawn afterwards stays clickable.
		GUI.enabled = !player.isGamePaused;
		DrawMapButton();
		DrawInventoryButton();
		DrawSmallButtons();
		
		if(showPopUp)
			DrawPopUp();
	}

	protected void PlayerGuiInstantiator()
	{
		SetupBackgroundBarRects();
		SetupAvatarBaseRects();
		SetupDayTimerRects();
		SetupNumbersRects();
		SetupMapButtons();
		SetupInventoryButtons();
		SetupSmallButtonRects();

		// The HUD and cursor blocks are shown only after all their rects exist.
		ShowPlayerGui();
		ShowMouseCursorGUI();

	}

	public bool isMouseOverGUIElement
	{
		get
		{
			// With two or fewer blocks open the answer is false without testing any rect;
			// otherwise each open window's outer rect is tested, and any notification in the stack
			// counts as a hit.
			if(GUIController.get.noOfBlocksInStack > 2)
			{
				// Mouse y flipped against the native height to match the native-layout rects.
				Vector2 mousePosition = new Vector2(Input.mousePosition.x, nativeScreenHeight - Input.mousePosition.y);
				if(mailGuiBlock != null)
				{
					if(mailMainOutsideGroupRect.Contains(mousePosition))
					{
						return true;
					}	
				}
				
				if(questGuiBlock != null)
				{
					if(questMainOutsideGroupRect.Contains(mousePosition))
					{
						return true;
					}
				}				
				
				if(rumourGuiBlock != null)
				{
					if(rumourMainOutsideGroupRect.Contains(mousePosition))
					{
						return true;
					}
				}

				if(inventoryGuiBlock != null)
				{
					if(inventoryMainOutsideGroupRect.Contains(mousePosition))
					{
						return true;
					}
				}

				if(tradeGuiBlock != null)
				{
					if(tradeMainOutsideGroupRect.Contains(mousePosition))
					{
						return true;
					}
				}

				if(socialGuiBlock != null)
				{
					if(socialMainOutsideGroupRect.Contains(mousePosition))
					{
						return true;
					}
				}

				if(moodGuiBlock != null)
				{
					if(moodMainOutsideRect.Contains(mousePosition))
					{
						return true;
					}
				}

				if(roleGuiBlock != null)
				{
					if(roleMainOutsideGroupRect.Contains(mousePosition))
					{
						return true;
					}
				}

				if(clickedHouseBlock != null)
				{
					if(clickedOnHouseGroupRect.Contains(mousePosition))
					{
						return true;
					}
				}

				if(GUIController.get.IsNotificationInStack())
				{
					return true;
				}
			}

			return false;
		}
	}

	#region BottomAndTopGUILine
	private void SetupBackgroundBarRects()
	{
		// Bars are fixed in the 1024x768 layout; the bottom bar ends 7 px above the bottom edge.
		bottomBarRect = new Rect(120, nativeScreenHeight-(7+backgroundBar.height), 783, backgroundBar.height);
		topBarRect = new Rect(250, 10, 521, backgroundBar.height);
	}

	private void DrawTopAndBottomBGBar()
	{
		GUI.DrawTexture(topBarRect, backgroundBar);
		GUI.DrawTexture(bottomBarRect, backgroundBar);
	}
	#endregion
	
	#region player profile
	
	private void SetupAvatarBaseRects()
	{
		avatarGroupRect = new Rect(0, 0, avatarBG.width, avatarBG.height);
		avatarBarBlueRect = new Rect(126, 44, avatarBarBlue.normal.background.width, avatarBarBlue.normal.background.height);
		avatarBarGreenRect = new Rect(126, 24, avatarBarGreen.normal.background.width, avatarBarGreen.normal.background.height);
		avatarBgRect = new Rect(5, 5, avatarBGStyle.normal.background.width, avatarBGStyle.normal.background.height);
	}
		
	private void DrawAvatarBase()
	{
		GUI.BeginGroup(avatarGroupRect);

		GUI.DrawTexture(avatarGroupRect, avatarBG);

		if (GUI.Button(avatarBgRect, string.Empty, avatarBGStyle))
		{
			PressedPortraitButton();
		}

		// The portrait follows the player's current sex and the role entry rge.
		Texture2D portraitTexture = (player.playerRole.playersex == playerSex.Male) ? rge.malePortraitTexture : rge.femalePortraitTexture;
		GUI.DrawTexture(new Rect(22, 22, portraitTexture.width, portraitTexture.height), portraitTexture);

		GUI.Label(avatarBarGreenRect, string.Empty, avatarBarGreen);

		// Energy bar clip: the group's width scales with lengthOfEnergyBar while the label inside
		// keeps full width, so only that fraction shows; 0.25 of a 200 px bar shows 50 px.
		GUI.BeginGroup(new Rect(avatarBarBlueRect.x, avatarBarBlueRect.y, avatarBarBlueRect.width * player.lengthOfEnergyBar, avatarBarBlueRect.height));
		GUI.Label(new Rect(0, 0, avatarBarBlueRect.width, avatarBarBlueRect.height), string.Empty, avatarBarBlue);
		GUI.EndGroup();
		DrawStringWithShadow(new Rect(playerNamePos.x, playerNamePos.y, 80, 30), player.playerName, textSmallStyle, textSmallStyleShade);
		
		GUI.EndGroup();		
	}
	
	#endregion
	

	#region time and timer
	
	private void SetupDayTimerRects()
	{
		// Day timer centred at the top of the layout, 3 px down.
		dayTimerGroupRect = new Rect((nativeScreenWidth - dayTimerBG.width)/2, 3, dayTimerBG.width, dayTimerBG.height);
		dayTimerRect = new Rect(0, 0, dayTimerBG.width, dayTimerBG.height);
		dayTimerBarRect = new Rect(90, 25, dayTimerBar.normal.background.width, dayTimerBar.normal.background.height);
	}

	public float currentDayTimerPosition
	{
		get
		{
			// Example: a 200 px bar and a 20 px marker leave 180 px of travel; at 300 s of a 600 s
			// session the marker sits at 90. The clamp holds it at 180 once the timer passes the
			// session length.
			float pct = gameTimer/NetworkManager.get.gameSessionTotalTime;
			float lengthOfTimerBar = dayTimerBar.normal.background.width-currentDayTimerStyle.normal.background.width;

			float actualLength = Mathf.Clamp(lengthOfTimerBar*pct,0,lengthOfTimerBar);
			return actualLength;
		}
	}
	
	private void DrawDayTimer()
	{
		GUI.BeginGroup(dayTimerGroupRect);
		GUI.DrawTexture(dayTimerRect, dayTimerBG);
		GUI.BeginGroup(dayTimerBarRect, dayTimerBar);
		// The marker's x is recomputed from the game timer every frame.
		GUI.Label(new Rect(currentDayTimerPosition, 0, currentDayTimerStyle.normal.background.width, dayTimerBar.normal.background.height), string.Empty, currentDayTimerStyle);
		GUI.EndGroup();		
		GUI.EndGroup();
	}
	
	#endregion
	
	#region numbers
	
	private void SetupNumbersRects()
	{
		numbersGroupRect = new Rect(nativeScreenWidth-numbersBG.width, 0, numbersBG.width, numbersBG.height);
		// Quest status panel right-aligned at the top edge.
		numbersNewGroupRect = new Rect(nativeScreenWidth-numbersNewBG.width, 0, numbersNewBG.width, numbersNewBG.height);
		numbersBGRect = new Rect(0, 0, numbersBG.width, numbersBG.height);
		leftBoxRect = new Rect(40, 27, 75, 30);
		rightBoxRect = new Rect(160, 27, 75, 30);
		mainGameQuitButtonRect = new Rect(269, 26, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);
	}
	
	private void DrawNumbers()
	{
		GUI.BeginGroup(numbersGroupRect);
		GUI.DrawTexture(numbersBGRect, numbersBG);
		DrawStringWithShadow(leftBoxRect, leftBoxString, numbersStyle, numbersShadeStyle);
		DrawStringWithShadow(rightBoxRect, rightBoxString, numbersStyle, numbersShadeStyle);
		GUI.EndGroup();
	}

	private void DrawQuestNumbers()
	{
		GUI.BeginGroup(numbersNewGroupRect, numbersNewBG);
		DrawCurrentQuestStatus();
		if(GUI.Button(mainGameQuitButtonRect, string.Empty, quitButtonStyle))
		{
			// Quitting disconnects through Unity's legacy Network API.
			Network.Disconnect();
		}
		GUI.EndGroup();
	}
	#endregion
	
	#region pop up
	public string popUpString
	{
		get
		{
			return _popUpString;
		}
		
		set
		{
			_popUpString = value;
		}
	}

	public void UpdatePopUpBox(string s, bool b)
	{
		popUpString = s;
		showPopUp = b;
	}

	/// <summary>
	/// The two-argument overload leaves popUpResourceTexture unchanged, so a texture set earlier is
	/// still drawn; this one replaces it.
	/// </summary>
	public void UpdatePopUpBox(string s, bool b, Texture2D t)
	{
		popUpString = s;
		showPopUp = b;
		popUpResourceTexture = t;
	}

	public void UpdatePopUpGroupDimensions(Vector2 outRect, Vector2 innerRect)
	{
		//not used atm! dimensions are static!
	}

	public void SetShowOnPopUp(bool b)
	{
		showPopUp = b;
	}
	
	public void SetupPopUp()
	{	
		// Centred: (1024-350)/2 = 337 and (768-400)/2 = 184.
		popUpGroupRect = new Rect((nativeScreenWidth - popUpGroupDimensions.x) / 2, (nativeScreenHeight - popUpGroupDimensions.y) / 2, popUpGroupDimensions.x, popUpGroupDimensions.y);
		// Text area 250 wide and 220 tall, at x 50 and y (400-200)/2-20 = 80 inside the pop-up.
		popUpInnerRect = new Rect((popUpGroupRect.width - popUpInnerDimensions.x) / 2, (popUpGroupRect.height - popUpInnerDimensions.y) / 2 - 20, popUpInnerDimensions.x, popUpInnerDimensions.y + 20);

		quitButtonRect = new Rect(popUpGroupRect.width - quitButtonStyle.normal.background.width - quitButtonOffset.x, quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);
		okButtonRect = new Rect(popUpGroupRect.width - okButtonStyle.normal.background.width - okButtonOffset.x, popUpGroupRect.height - okButtonStyle.normal.background.height - okButtonOffset.y, okButtonStyle.normal.background.width, okButtonStyle.normal.background.height);

		// Shows the start message at once, built from a localized prefix and the quest component's
		// text.
		UpdatePopUpBox(Local.STR["popupStartString"] + questComponent.GetStringForStartPopUp(), true);
	}
	
	private void DrawPopUp()
	{
		GUI.BeginGroup(popUpGroupRect, windowBGStyle);

		// Quit and ok both close; when the quit button reports a click, || skips drawing the ok
		// button for that pass.
		if (GUI.Button(quitButtonRect, string.Empty, quitButtonStyle) || GUI.Button(okButtonRect,Local.STR["ok"], okButtonStyle))
		{
			ClosePopUp();
		}

		GUI.Label(popUpInnerRect, popUpString, popUpTextStyle);

		if (popUpResourceTexture != null)
		{
			// Resource image centred horizontally, 30 px above the pop-up's bottom edge.
			GUI.DrawTexture(new Rect((popUpGroupRect.width - popUpResourceTexture.width) / 2, popUpGroupRect.height - (popUpResourceTexture.height+30), popUpResourceTexture.width, popUpResourceTexture.height), popUpResourceTexture);
		}

		GUI.EndGroup();
	}

	private void ClosePopUp()
	{
		showPopUp = false;
		popUpResourceTexture = null;
		// Closing the pop-up also unpauses the game.
		player.SetPauseMode(false);
	}
	#endregion
	
	#region map button
	
	private void SetupMapButtons()
	{
		mapGroupRect = new Rect(0, nativeScreenHeight-mapBG.height, mapBG.width, mapBG.height);
		mapBGRect = new Rect(0, 0, mapBG.width, mapBG.height);
		mapInnerRect = new Rect(21, 58, mapStyle.normal.background.width, mapStyle.normal.background.height);
	}
	
	private void DrawMapButton()
	{
		GUI.BeginGroup(mapGroupRect);
		GUI.DrawTexture(mapBGRect, mapBG);
		// This bottom-left slot draws tradeStyle and opens the trade window.
		if (GUI.Button(mapInnerRect, string.Empty, tradeStyle))
		{
			PressedBottomGUIButton(windowGuiType.TRADE);
		}
		GUI.EndGroup();
	}
	#endregion

	#region inventory button
	private void SetupInventoryButtons()
	{
		// Bottom-right corner of the layout.
		inventoryGroupRect = new Rect(nativeScreenWidth - inventoryBG.width, nativeScreenHeight-inventoryBG.height, inventoryBG.width, inventoryBG.height);
		inventoryBGRect = new Rect(0, 0, inventoryBG.width, inventoryBG.height);
		inventoryInnerRect = new Rect(43, 58, inventoryStyle.normal.background.width, inventoryStyle.normal.background.height);
	}
	
	private void DrawInventoryButton()
	{
		GUI.BeginGroup(inventoryGroupRect);
		GUI.DrawTexture(inventoryBGRect, inventoryBG);
		if (GUI.Button(inventoryInnerRect, string.Empty, inventoryStyle))
		{
			PressedBottomGUIButton(windowGuiType.INVENTORY);
		}
		GUI.EndGroup();
	}
	#endregion
	
	#region small buttons with glow effect
	private void SetupSmallButtonRects()
	{
		// Small buttons at x 218, 384, 550 and 716, 166 px apart; all share the mail background's
		// size for their background rect.
		questGroupRect = new Rect(218, nativeScreenHeight-questBG.height, questBG.width, questBG.height);
		mailGroupRect = new Rect(384, nativeScreenHeight - mailBG.height, mailBG.width, mailBG.height);
		expandGroupRect = new Rect(550, nativeScreenHeight - expandBG.height, expandBG.width, expandBG.height);
		rumorGroupRect = new Rect(716, nativeScreenHeight - rumorBG.height, rumorBG.width, rumorBG.height);
		smallButtonBGRect = new Rect(0, 0, mailBG.width, mailBG.height);
		smallButtonInnerRect = new Rect(20, 18, questStyle.normal.background.width, questStyle.normal.background.height);
	}

	bool showGlow {
		get {
			// Truncates the game timer and toggles every whole second: 14.7 s shows the glow, 15.2
			// s hides it.
			return ((int)NetworkManager.get.gameTimer % 2) == 0;
		}
	}
	
	private void DrawSmallButtons()
	{
		GUI.BeginGroup(questGroupRect);
		GUI.DrawTexture(smallButtonBGRect, questBG);
		if (GUI.Button(smallButtonInnerRect, string.Empty, questStyle))
		{
			PressedBottomGUIButton(windowGuiType.QUEST);
		}
		GUI.EndGroup();
		
		if (showQuestGlowEffect && showGlow)
		{
			// Glow centred on the quest button group by offsetting half the size difference; drawn
			// outside the group so it can extend past the group's edges.
			GUI.DrawTexture(new Rect(questGroupRect.x-(questEffectTex.width-questGroupRect.width)/2, questGroupRect.y-(questEffectTex.height-questGroupRect.height)/2, 
			               questEffectTex.width, questEffectTex.height), questEffectTex);
		}

		// Mail and expand buttons are drawn disabled; before the expand group ends, enabled is set
		// back to the pause state for the rumour button.
		GUI.enabled = false;
		GUI.BeginGroup(mailGroupRect);
		GUI.DrawTexture(smallButtonBGRect, mailBG);
		if (GUI.Button(smallButtonInnerRect, string.Empty, mailStyle))
		{
			PressedBottomGUIButton(windowGuiType.MAIL);
		}
		GUI.EndGroup();

		GUI.BeginGroup(expandGroupRect);
		GUI.DrawTexture(smallButtonBGRect, expandBG);
		if (GUI.Button(smallButtonInnerRect, string.Empty, expandStyle))
		{
			PressedBottomGUIButton(windowGuiType.SOCIALSTANDING);
		}
		GUI.enabled = !player.isGamePaused;
		GUI.EndGroup();

		GUI.BeginGroup(rumorGroupRect);
		GUI.DrawTexture(smallButtonBGRect, rumorBG);
		if (GUI.Button(smallButtonInnerRect, string.Empty, rumourStyle))
		{
			PressedBottomGUIButton(windowGuiType.RUMOUR);
		}
		GUI.EndGroup();
		GUI.enabled = true;
	}
	
	private void PressedBottomGUIButton(windowGuiType wgt)
	{
		switch(wgt)
		{
			case windowGuiType.TRADE:
				PressedTradeButton();
				break;
			case windowGuiType.QUEST:
				PressedQuestButton();
				break;
			case windowGuiType.MAIL:
				PressedMailButton();
				break;
			case windowGuiType.RUMOUR:
				PressedRumourButton();
				break;
			case windowGuiType.INVENTORY:
				PressedInventoryButton();
				break;
			case windowGuiType.SOCIALSTANDING:
				PressedSocialStandingButton();
				break;
			default:
				Debug.LogError("window type not implemented");
				break;
		}
	}

	private void PressedTradeButton()
	{
		// Closing through the trade toggle goes through PressedTradeQuitButton, so a placed item
		// is returned and an agreed trade is cancelled.
		if (tradeGuiBlock == null)
		{
			ShowTradeGui();
		} else 
		{
			PressedTradeQuitButton();
		}
	}

	private void PressedQuestButton()
	{
		if (questGuiBlock == null)
		{
			ShowQuestGui();
		} else 
		{
			HideQuestGui();
		}
	}
	
	private void PressedMailButton()
	{
		if (mailGuiBlock == null)
		{
			ShowMailGui();
		} else 
		{
			HideMailGui();
		}
	}
	
	private void PressedRumourButton()
	{
		if (rumourGuiBlock == null)
		{
			// The HUD rumour button opens the make-rumour view; received rumours open the watch
			// view instead through ReceiveRumourList.
			ShowRumourGui(DrawMakeRumourWindow);
		} else 
		{
			HideRumourGui();
		}
	}
	
	private void PressedInventoryButton()
	{
		if (inventoryGuiBlock == null)
		{
			ShowInventoryGui();
		} else 
		{
			HideInventoryGui();
		}
	}
	
	private void PressedPortraitButton()
	{
		if (roleGuiBlock == null)
		{
			ShowRoleGui();
		} else 
		{
			HideRoleGui();
		}
	}
	
	private void PressedSocialStandingButton()
	{
		if (socialGuiBlock == null)
		{
			ShowSocialGui();
		} else 
		{
			HideSocialGui();
		}
	}
	
	#endregion
	#endregion
	
	#region quest GUI

	public void ShowQuestGui()
	{
		if (questGuiBlock == null)
		{
			// Opening the log clears the pending glow and the quest component's request to open
			// it.
			showQuestGlowEffect = false;
			questGuiBlock = GUIController.get.ShowBlock(DrawQuestGui);
			questGuiBlock.depth = 10;
			questStyle.normal.background = questActiveTex; 
			shouldOpenQuestGui = false;
		}
	}
	
	public void HideQuestGui()
	{
		if (questGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(questGuiBlock);
			
			questGuiBlock = null;
			questStyle.normal.background = questDefaultTex;
		}
	}

	void DrawQuestGui(GUIController.GUIBlock block)
	{
		// Draws are skipped once the player is gone.
		if (player == null)
			return;

		GUI.BeginGroup(questMainOutsideGroupRect, windowBGStyle);
		DrawWindowBackground();
		
		GUI.BeginGroup(questGRPRect);
		DrawNewQuestGUI();
		GUI.EndGroup();

		GUI.EndGroup();
	}

	public string questTitle { get; set; }
	public string questDescriptionShort { get; set; }
	public string questStatus { get; set; }

	#region properties from playerQuest component
	public bool questCompleted
	{
		get
		{
			return player.questComponent.questCompleted;
		}
	}
	
	public bool shouldOpenQuestGui
	{
		get
		{
			return player.questComponent.shouldOpenQuestGui;
		}
		set
		{
			player.questComponent.shouldOpenQuestGui = value;
		}
	}
	#endregion
	
	public void SetupQuestRects()
	{
		_questTextStyle = new GUIStyle(textSmallStyle);
		_questTextStyle.alignment = TextAnchor.UpperLeft;
		_questTextStyle.wordWrap = true;

		// Private copy because DrawQuestList changes its background per entry.
		_questListButtonStyle = new GUIStyle(questListButtonStyle);		

		_questStatusTopGuiStyle = new GUIStyle(textMediumStyle);
		_questStatusTopGuiStyle.alignment = TextAnchor.UpperLeft;		
		
		int totalWidth = 2*widthBorder + (int)questMainWindowDimensions.x;
		int totalHeight = bottomHeightBorder + topHeightBorder + (int)questMainWindowDimensions.y ;
		questMainOutsideGroupRect = new Rect (questMainWindowPos.x, questMainWindowPos.y, totalWidth, totalHeight);
		
		questMainTitleRect = new Rect((totalWidth-windowTitleShadeStyle.normal.background.width)/2, titleRectHeightOffset, windowTitleShadeStyle.normal.background.width, windowTitleShadeStyle.normal.background.height);
		questQuitRect = new Rect(totalWidth-quitButtonStyle.normal.background.width-quitButtonOffset.x, quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);

		// Content group inset 65 px on both sides and 90 px from the top, ending at the bottom
		// border.
		questGRPRect = new Rect(rectPos.x, rectPos.y, totalWidth - rectPos.x * 2, totalHeight-(rectPos.y + bottomHeightBorder));
		questTitleRect = new Rect(0, 0, questGRPRect.width, rectHeightOffset);
		questShortDescRect = new Rect(0, rectHeightOffset + 10, questGRPRect.width, shortDescriptionHeight);

		// Entry width: content width minus the scrollbar thumb, the scroll view's left padding,
		// both overflows and 4 px.
		questScrollviewWidth = (int) (questGRPRect.width - (villageGuiSkin.verticalScrollbarThumb.normal.background.width + villageGuiSkin.scrollView.padding.left + villageGuiSkin.scrollView.overflow.left + villageGuiSkin.scrollView.overflow.right + 4));

		// In the VillageTest level the blacksmith quests are loaded straight into the window.
		if (Application.loadedLevelName == "VillageTest")
		{
			SetPlayerQuests(player.questComponent.blacksmithQuests);
		}
	}
	
	public void SetQuestStrings(string title, string description, string status)
	{
		questTitle = title;
		questDescriptionShort = description;
		questStatus = status;
	}
	
	public void SetPlayerQuests(List<QuestContainer> playerQuests)
	{
		// Copied, so later changes to the caller's list do not affect what the window shows.
		this.playerQuests = new List<QuestContainer>(playerQuests);
	}
	
	private void DrawWindowBackground()
	{		
		DrawStringWithShadow(questMainTitleRect, Local.STR[questMainTitleString], windowTitleStyle, windowTitleShadeStyle);
		
		if (GUI.Button(questQuitRect, string.Empty, quitButtonStyle))
		{
			HideQuestGui();
		}
	}
	
	private void DrawNewQuestGUI()
	{
		GUILayout.BeginVertical();
		GUILayout.Space(elementHeightOffset/2);

		// The list view takes a third of the window height minus 10: 325/3 - 10 is about 98.3 px.
		questListScrollVector = GUILayout.BeginScrollView(questListScrollVector, GUILayout.Width(questGRPRect.width - GUI.skin.scrollView.overflow.right), GUILayout.Height(questMainWindowDimensions.y / 3 - elementHeightOffset / 2));
		DrawQuestList();
		GUILayout.EndScrollView();

		GUILayout.Space(elementHeightOffset);

		// The detail view takes the other two thirds of 325 minus 30 and the ok button's height.
		selectedQuestScrollVector = GUILayout.BeginScrollView(selectedQuestScrollVector, GUILayout.Width(questGRPRect.width - GUI.skin.scrollView.overflow.right), GUILayout.Height(questMainWindowDimensions.y / 3 * 2 - (elementHeightOffset * 1.5f + buttonInactiveStyle.normal.background.height)));
		if (playerQuests.Count >= 1)
		{
			DrawSelectedQuest();
		}
		GUILayout.EndScrollView();

		GUILayout.EndVertical();

		// Once the current quest is complete, an ok button at the content group's bottom-right
		// finishes it.
		if(questCompleted)
		{
			if (GUI.Button(new Rect(questGRPRect.width-buttonInactiveStyle.normal.background.width, questGRPRect.height-buttonInactiveStyle.normal.background.height, buttonInactiveStyle.normal.background.width, buttonInactiveStyle.normal.background.height), Local.STR["ok"], okButtonStyle))
			{
				player.questComponent.PlayerFinishedQuest();
			}
		}
	}
	
	
	private void DrawQuestList()
	{
		if(playerQuests.Count >= 1)
		{
			GUILayout.BeginVertical();
			for (int i = 0; i < playerQuests.Count; i++)
			{
				QuestContainer qc = playerQuests[i];

				GUILayout.Space(3);

				if (selectedQuestIndex == i)
				{
					// The same style object is reused; since each button is drawn at the moment of
					// the call, swapping the background before each one highlights only the
					// selected entry.
					_questListButtonStyle.normal.background = rumourOptionSelectedPositiveTexure;
				} else 
				{
					_questListButtonStyle.normal.background = rumourButtonBase;
				}

				if (GUILayout.Button(qc.getLocalizedQuestTitle, _questListButtonStyle, GUILayout.Width(questScrollviewWidth)))
				{
					PressedQuestListButton(i, qc);
				} 
			}
			GUILayout.EndVertical();
		} else 
		{
			GUILayout.Label(Local.STR["questLogEmpty"], textSmallStyle, GUILayout.Width(questScrollviewWidth));
		}
	}
	
	private void PressedQuestListButton(int i, QuestContainer qc)
	{
		selectedQuestIndex = i;
		// Selecting a quest updates the status text, the HUD item bar and the quest component's
		// active quest together.
		questStatus = player.questComponent.GetQuestItemsString(qc.questConditions);
		ReceiveUpdatedItemDictionary(player.questComponent.GetItemValues(qc.questConditions));
		player.questComponent.ChangeActiveQuest(qc);
	}
	
	private void DrawSelectedQuest()
	{
		// Only reached when playerQuests has at least one entry.
		QuestContainer qc = playerQuests[selectedQuestIndex];

		GUILayout.BeginVertical();
		if(qc != null)
		{
			GUILayout.Label(qc.getLocalizedQuestTitle, _questTextStyle, GUILayout.Width(questScrollviewWidth));
			GUILayout.Label(qc.getLocalizedQuestDescription + questStatus, _questTextStyle, GUILayout.Width(questScrollviewWidth));
		}
		GUILayout.EndVertical();
	}

	private void DrawCompleteButton()
	{
		if(questCompleted)
		{
			if (GUI.Button(new Rect(questGRPRect.width-buttonInactiveStyle.normal.background.width, questGRPRect.height-buttonInactiveStyle.normal.background.height, buttonInactiveStyle.normal.background.width, buttonInactiveStyle.normal.background.height), "OK", okButtonStyle))
			{
				player.questComponent.PlayerFinishedQuest();
			}
		}		
	}

	private void DrawQuestGrp()
	{
		GUI.Label(questTitleRect, questTitle, _questTextStyle);
		GUI.Label(questShortDescRect, questDescriptionShort + questStatus, _questTextStyle);
	}
	
	#region quest topline
	
	public void ReceiveUpdatedItemDictionary(Dictionary<itemTypeEnum, string> dictionary)
	{
		mainGuiQuestDictionary = new Dictionary<itemTypeEnum, string>(dictionary);
	}
	
	protected void DrawCurrentQuestStatus()
	{
		if(mainGuiQuestDictionary.Count == 0)
			return;

		int i = 0;
		foreach (KeyValuePair<itemTypeEnum, string> kvp in mainGuiQuestDictionary)
		{
			// Each dictionary key needs a matching entry in mainGuiQuestElements, since its
			// texture is used without a null check.
			MainGUIQuestElement mgui = mainGuiQuestElements.Find(m=>m.itemType == kvp.Key);

			// Elements step 49 px (43 wide plus a 6 px gap) from x 42: 42, 91, 140; the icon is
			// aligned to each element's bottom-right corner under the value text.
			GUI.BeginGroup(new Rect(currentQuestStatusElementDimensions.x*i+6*i+42, 19, currentQuestStatusElementDimensions.x, currentQuestStatusElementDimensions.y));
			GUI.Label(new Rect(0, 0, currentQuestStatusElementDimensions.x, currentQuestStatusElementDimensions.y), kvp.Value, _questStatusTopGuiStyle);

			GUI.DrawTexture(new Rect(currentQuestStatusElementDimensions.x-mgui.itemTexture.width, currentQuestStatusElementDimensions.y-mgui.itemTexture.height, mgui.itemTexture.width, mgui.itemTexture.height), mgui.itemTexture);
			GUI.EndGroup();

			i++;
		}
	}
	public void QuestTurnOnGlowEffect()
	{
		showQuestGlowEffect = true;
	}
	#endregion
	#endregion

	#region creating GUI

	/// <summary>
	/// Role GUI
	/// </summary>
	/// 
	public void ShowRoleGui()
	{
		if (roleGuiBlock == null)
		{			
			roleGuiBlock = GUIController.get.ShowBlock(DrawRoleGui);
			roleGuiBlock.depth = 10;
		}

	}
	
	protected void HideRoleGui()
	{
		if (roleGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(roleGuiBlock);
			
			roleGuiBlock = null;
		}
	}

	protected void DrawRoleGui(GUIController.GUIBlock block)
	{
		GUI.BeginGroup(roleMainOutsideGroupRect, windowBGStyle);
		DrawRoleMainWindow();
		
		GUI.BeginGroup(roleMainInsideGroupRect);
		GUI.BeginGroup(thisRoleMainRect);
		DrawThisPlayersRole();
		GUI.EndGroup();
		
		GUI.BeginGroup(otherRolesMainRect);
		DrawOtherRoles();
		GUI.EndGroup();
		GUI.EndGroup();	
		GUI.EndGroup();
	}

	protected void SetupRoleGui()
	{
		// Looks up the local player's role entry once; later draws read rge directly.
		rge = roleGuiElements.Find(r=>r.roleType == player.playerRole.thisRole);

		roleHeadLineStyle = new GUIStyle(textMediumStyle);
		roleHeadLineStyle.alignment = TextAnchor.LowerLeft;
		roleHeadLineStyle.contentOffset = new Vector2(5, 9);

		roleResourceAmountStyle = new GUIStyle(textLargeStyle);
		roleResourceAmountStyle.alignment = TextAnchor.MiddleCenter;
		roleResourceAmountStyle.contentOffset = new Vector2(0, 8);
		
		int totalWidth = 2*widthBorder + (int)roleMainWindowDimensions.x;
		int totalHeight = bottomHeightBorder + topHeightBorder + (int)roleMainWindowDimensions.y ;
		roleMainOutsideGroupRect = new Rect (roleMainWindowPos.x, roleMainWindowPos.y, totalWidth, totalHeight);
		
		roleTitleRect = new Rect((totalWidth-windowTitleShadeStyle.normal.background.width)/2, titleRectHeightOffset, windowTitleShadeStyle.normal.background.width, windowTitleShadeStyle.normal.background.height);
		roleQuitRect = new Rect(totalWidth-quitButtonStyle.normal.background.width-quitButtonOffset.x,quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);

		thisRoleMainRect = new Rect(0, 0, thisRoleMainDimensions.x, thisRoleMainDimensions.y);
		// The inner group starts 10 px left of and 12 px above the content corner and is 20 px
		// wider than the content, so two 190 px columns span 400 px.
		roleMainInsideGroupRect = new Rect(widthBorder-10, topHeightBorder-12, roleMainWindowDimensions.x + 20, thisRoleMainDimensions.y);
		// The other roles' column is right-aligned: with a 400 px inner width it starts at x 210.
		otherRolesMainRect = new Rect(roleMainInsideGroupRect.width-thisRoleMainRect.width, 0, thisRoleMainDimensions.x, thisRoleMainDimensions.y);

	}
	
	protected void DrawRoleMainWindow()
	{
		DrawStringWithShadow(roleTitleRect, Local.STR[roleMainTitleString], windowTitleStyle, windowTitleShadeStyle);
		
		if (GUI.Button(roleQuitRect, string.Empty, quitButtonStyle))
		{
			HideRoleGui();
		}
	}
	
	protected void DrawThisPlayersRole()
	{
		GUI.Label(new Rect(0,0, thisRoleMainDimensions.x, roleTitleHeight), Local.STR["thisPlayersRole"] + " (" + rge.localizedRoleName+ ")", roleHeadLineStyle);
		Rect innerRect = new Rect(0, roleTitleHeight, thisRoleMainDimensions.x, thisRoleMainDimensions.y - roleTitleHeight);
		GUI.BeginGroup(innerRect, roleBackgroundStyle);
		GUI.DrawTexture(new Rect(resourceProduceOffset.x, resourceProduceOffset.y, resourceProduceDimensions.x, resourceProduceDimensions.y), rge.resourceTexture);
		// Resource icon on the left, a fixed "X 5 =" label in between and the product icon on the
		// right.
		GUI.Label(new Rect(resourceProduceOffset.x + resourceProduceDimensions.x, resourceProduceOffset.y, innerRect.width - (resourceProduceOffset.x+resourceProduceDimensions.x) * 2, resourceProduceDimensions.y), "X 5 =", roleResourceAmountStyle);
		GUI.DrawTexture(new Rect(thisRoleMainDimensions.x - (resourceProduceDimensions.x + resourceProduceOffset.x), resourceProduceOffset.y, resourceProduceDimensions.x, resourceProduceDimensions.y), rge.produceTexture);
		// The large portrait fills the card below y 60 with 15 px side margins.
		GUI.DrawTexture(new Rect(15, 60, innerRect.width - 30, innerRect.height - 60), (player.playerRole.playersex == playerSex.Male) ? rge.maleBigTexture : rge.femaleBigTexture);

		// Gender buttons at the bottom-left and bottom-right switch the sex of the player's role.
		if (GUI.Button(new Rect(resourceProduceOffset.x, innerRect.height - (resourceProduceOffset.y+maleRoleStyle.normal.background.height), maleRoleStyle.normal.background.width, maleRoleStyle.normal.background.height), string.Empty, maleRoleStyle))
		{
			player.SwitchRole(playerSex.Male);
		}
		
		if (GUI.Button(new Rect(innerRect.width - (resourceProduceOffset.x + femaleRoleStyle.normal.background.width), innerRect.height - (resourceProduceOffset.y + femaleRoleStyle.normal.background.height), femaleRoleStyle.normal.background.width, femaleRoleStyle.normal.background.height), string.Empty, femaleRoleStyle))
		{
			player.SwitchRole(playerSex.Female);
		}
		GUI.EndGroup();
	}
	
	protected void DrawOtherRoles()
	{
		// Rebuilt on every draw so the stacking below always starts at y 0.
		otherRolesElementMainRect = new Rect(0, 0, otherRoleElementMainDimensions.x, otherRoleElementMainDimensions.y);
		
		for(int i = 0; i < roleGuiElements.Count; i++)
		{
			// The player's own role is skipped; each other role takes the next 120 px slot.
			if(roleGuiElements[i].roleType != player.playerRole.thisRole)
			{
				DrawOtherRoleElement(roleGuiElements[i], otherRolesElementMainRect);
				otherRolesElementMainRect.y += otherRolesElementMainRect.height;
			}
		}
	}
	
	private void DrawOtherRoleElement(RoleGuiElement element, Rect groupRect)
	{
		GUI.BeginGroup(groupRect);
		// Role name comes from localizing the role enum's name.
		GUI.Label(new Rect(0, 0, groupRect.width, roleTitleHeight), Local.STR[element.roleType.ToString()], roleHeadLineStyle);		
		Rect innerGroupRect = new Rect(0, roleTitleHeight, groupRect.width, groupRect.height - roleTitleHeight);
		
		GUI.BeginGroup(innerGroupRect, roleBackgroundStyle);
		GUI.DrawTexture(new Rect(65, innerGroupRect.height-(element.femaleSmallTexture.height+2), element.femaleSmallTexture.width, element.femaleSmallTexture.height), element.femaleSmallTexture);
		GUI.DrawTexture(new Rect(7, innerGroupRect.height-(element.maleSmallTexture.height+2),element.maleSmallTexture.width, element.maleSmallTexture.height), element.maleSmallTexture);

		GUI.DrawTexture(new Rect(groupRect.width - (resourceProduceDimensions.x + resourceProduceOffset.x), resourceProduceOffset.y, resourceProduceDimensions.x, resourceProduceDimensions.y), element.resourceTexture);
		GUI.DrawTexture(new Rect(groupRect.width - (resourceProduceDimensions.x + resourceProduceOffset.x), innerGroupRect.height - (resourceProduceDimensions.y + resourceProduceOffset.y), resourceProduceDimensions.x, resourceProduceDimensions.y), element.produceTexture);
		GUI.EndGroup();
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Rumour GUI
	/// </summary>
	public void ShowRumourGui(Action guiMethod)
	{
		// Assigned before the open check, so calling this on an open window swaps its content.
		RumourOnGUIMethod = guiMethod;
		
		if (rumourGuiBlock == null)
		{			
			rumourGuiBlock = GUIController.get.ShowBlock(DrawRumourGui);
			rumourGuiBlock.depth = 10;
			rumourStyle.normal.background = rumourActiveTex;
		}
	}
	
	protected void HideRumourGui()
	{
		if (rumourGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(rumourGuiBlock);
			rumourGuiBlock = null;
			// Closing also leaves the detail view, so the next open starts at the list.
			selectedRumour = null;
			rumourStyle.normal.background = rumourDefaultTex;
		}
	}
	
	protected void DrawRumourGui(GUIController.GUIBlock block)
	{
		GUI.BeginGroup(rumourMainOutsideGroupRect, windowBGStyle);
		DrawRumourMainWindow();
		
		GUI.BeginGroup(rumourMainInsideGroupRect);
		
		if (RumourOnGUIMethod != null)
		{
			RumourOnGUIMethod();
		}
		GUI.EndGroup();

		GUI.EndGroup();
	}

	protected void SetupRumourGUI()
	{
		titleLargeLeftStyle = new GUIStyle(windowTitleStyle);
		titleLargeLeftStyle.alignment = TextAnchor.UpperLeft;

		selectedRumourStyle = new GUIStyle(textSmallStyle);
		selectedRumourStyle.wordWrap = true;

		rumourListDateStyle = new GUIStyle(textSmallStyle);
		rumourListDateStyle.alignment = TextAnchor.MiddleRight;

		int totalWidth = 2*widthBorder + (int)rumourMainWindowDimensions.x;
		int totalHeight = bottomHeightBorder + topHeightBorder + (int)rumourMainWindowDimensions.y ;
		rumourMainOutsideGroupRect = new Rect(rumourMainWindowPos.x, rumourMainWindowPos.y, totalWidth, totalHeight);
		
		rumourTitleRect = new Rect((totalWidth-windowTitleShadeStyle.normal.background.width)/2, titleRectHeightOffset, windowTitleShadeStyle.normal.background.width, windowTitleShadeStyle.normal.background.height);
		rumourQuitRect = new Rect(totalWidth-quitButtonStyle.normal.background.width-quitButtonOffset.x, quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);

		// Inner group 70 px wider than the mail text texture, centred, starting at y 60.
		rumourMainInsideGroupRect = new Rect((totalWidth - (mailTextStyle.normal.background.width+70))/2, 60, mailTextStyle.normal.background.width+70, totalHeight - (bottomHeightBorder+topHeightBorder-45));
		
		startRumourTitleRect = new Rect(0, rumourTitleRectHeight.x, mailTextStyle.normal.background.width, rumourTitleRectHeight.y);
		personRumourGroupRect = new Rect(0, rumourTitleRectHeight.x+rumourTitleRectHeight.y+10, toAndSubjectDimension.x, toDropDownHeight);
		moodButtonsGroupRect = new Rect(0, personRumourGroupRect.y+50, mailTextStyle.normal.background.width, rumourButtonBase.height);
		positiveButtonRect = new Rect(mailTextStyle.normal.background.width/2-(rumourButtonBase.width+moodButtonWidthOffset), 0, rumourButtonBase.width, rumourButtonBase.height);
		negativeButtonRect = new Rect(mailTextStyle.normal.background.width/2+moodButtonWidthOffset, 0, rumourButtonBase.width, rumourButtonBase.height);
		rumourTextRect = new Rect(0, moodButtonsGroupRect.y+moodButtonsGroupRect.height+20, mailTextStyle.normal.background.width, mailTextStyle.normal.background.height);

		// Height sized for the positive option list: option height plus 5 px per entry.
		selectableRumoursGroupRect = new Rect(0, moodButtonsGroupRect.y+moodButtonsGroupRect.height+20, mailTextStyle.normal.background.width, (rumourOptionPositiveStyle.normal.background.height+rumourOptionHeightOffset) * positiveRumours.Count);

		rumourListScrollviewRect = new Rect(0, (rumourMainInsideGroupRect.height-rumourListDimensions.y)/2, rumourMainInsideGroupRect.width, rumourListDimensions.y);
		selectedRumourGroupRect = new Rect(0, (rumourMainInsideGroupRect.height-rumourListDimensions.y)/2, rumourMainInsideGroupRect.width, rumourListDimensions.y-(okButtonStyle.normal.background.height+textFieldToButtonHeightOffset));
		// Content width leaves room for the scrollbar; height from getScrollViewHeight for the
		// rumours known now, at least 335.
		insideRumourScrollRect = new Rect(0, 0, rumourMainInsideGroupRect.width - (verticalScrollbarStyle.normal.background.width+1), getScrollViewHeight);

		rumoursInGame = new List<RumourClass>();
	}
	
	protected void DrawRumourMainWindow()
	{
		DrawStringWithShadow(rumourTitleRect, Local.STR[rumourMainTitleString], windowTitleStyle, windowTitleShadeStyle);
		
		if (GUI.Button(rumourQuitRect, string.Empty, quitButtonStyle))
		{
			HideRumourGui();
		}
	}
	
	#region watch rumours
	public void DrawWatchRumoursWindow()
	{
		if (selectedRumour == null)
		{
			DrawRumourList();
		} else 
		{
			DrawSelectedRumour();
		}
	}
	
	protected void DrawRumourList()
	{
		GUI.skin = sliderSkin;
		int i = 0;
		
		// The frame box reaches 5 px beyond the scroll view above and below.
		GUI.Box(new Rect(rumourListScrollviewRect.x, rumourListScrollviewRect.y-5, rumourListScrollviewRect.width, rumourListScrollviewRect.height+10), string.Empty, scrollViewListStyle);
		rumourListScrollPosition = GUI.BeginScrollView(new Rect(rumourListScrollviewRect.x, rumourListScrollviewRect.y, rumourListScrollviewRect.width+2, rumourListScrollviewRect.height), rumourListScrollPosition, insideRumourScrollRect, false, true);
		// Walks from the end of the list to the start; i counts drawn rows, so the last entry
		// lands in row 0.
		for (int j = rumoursInGame.Count; j > 0; j--)
		{
			RumourClass rc = rumoursInGame[j-1];
			
			// Each row is 30 px tall; the title button is shortened by the separator's height and
			// leaves room on the right for the timestamp.
			if (GUI.Button(new Rect(rumourElementOffset.x, insideRumourScrollRectElementDimensions.y*i, rumourListScrollviewRect.width-(scrollViewListStyle.border.right+rumourElementOffset.x+toTextFieldListButtonStyle.border.left+50), insideRumourScrollRectElementDimensions.y-seperatorTexture.height), rc.getRumourListTitle, toTextFieldListButtonStyle))
			{
				selectedRumour = rumoursInGame[j-1];
			}

			GUI.Label(new Rect(rumourListScrollviewRect.width-(65 + scrollViewListStyle.border.right), insideRumourScrollRectElementDimensions.y*i, 60, insideRumourScrollRectElementDimensions.y), rumoursInGame[j-1].rumourTimeStamp, rumourListDateStyle);

			i++;
			// Drawn after i++ so the separator sits at the bottom of the row just drawn.
			GUI.DrawTexture(new Rect(2, insideRumourScrollRectElementDimensions.y*i-seperatorTexture.height, rumourListScrollviewRect.width-(scrollViewListStyle.border.right), seperatorTexture.height), seperatorTexture);
		}
		GUI.EndScrollView();
	}
	
	protected void DrawSelectedRumour()
	{
		// Rows step 40 px (30 row plus 10 gap): timestamp at y 10, title at 50, description at 90.
		float yPos = rumourElementOffset.y;

		GUI.BeginGroup(selectedRumourGroupRect, strechableTextfieldStyle);
		// Alignment is set on the shared style before each label because the change persists.
		selectedRumourStyle.alignment = TextAnchor.UpperRight;
		GUI.Label(new Rect(rumourElementOffset.x, yPos, selectedRumourGroupRect.width - rumourElementOffset.x*2, insideRumourScrollRectElementDimensions.y), selectedRumour.rumourTimeStamp, selectedRumourStyle);
		yPos += insideRumourScrollRectElementDimensions.y+rumourElementOffset.y;
		selectedRumourStyle.alignment = TextAnchor.UpperLeft;
		GUI.Label(new Rect(rumourElementOffset.x, yPos, selectedRumourGroupRect.width - rumourElementOffset.x*2, insideRumourScrollRectElementDimensions.y), selectedRumour.getRumourTitle, selectedRumourStyle);
		yPos += insideRumourScrollRectElementDimensions.y+rumourElementOffset.y;
		
		GUI.Label(new Rect(rumourElementOffset.x, yPos, selectedRumourGroupRect.width - rumourElementOffset.x*2, selectedRumourHeight), selectedRumour.rumourDescription, selectedRumourStyle);
		GUI.EndGroup();

		// The back button under the detail box clears the selection, returning to the list.
		if (GUI.Button(new Rect(0, selectedRumourGroupRect.y+selectedRumourGroupRect.height+textFieldToButtonHeightOffset, okButtonStyle.normal.background.width, okButtonStyle.normal.background.height), Local.STR["back"], okButtonStyle))
		{
			selectedRumour = null;
		}
	}
	#endregion

	#region make rumour
	public void DrawMakeRumourWindow()
	{
		// Mood buttons and options are disabled while the target list is open; the title and
		// picker are drawn last and enabled, so their open list lies on top.
		GUI.enabled = !showRumourPopup;	
		DrawRumourMoodButtons();
		DrawRumourDescriptionAndSend();
		GUI.enabled = true;
		DrawRumourTitleAndPerson();

	}
	
	protected void DrawRumourTitleAndPerson()
	{
		GUI.Label(startRumourTitleRect, Local.STR["rumourStartTitle"], titleLargeLeftStyle);
		GUI.BeginGroup(personRumourGroupRect);
		GUI.Label(new Rect(0, 0, 50, toAndSubjectDimension.y), Local.STR["rumourPerson"]+":", smallStringStyle);
		
		if(playerNameElements.Count >= 1)
		{
			if(Popup.List(toButtonRect, ref showRumourPopup, ref selectedPlayer, new GUIContent(playerNameElements[selectedPlayer].text), playerNameElements, toTextFieldButtonStyle, toTextFieldStyle, toTextFieldListButtonStyle)) {}
		} else {
			GUI.Label(toButtonRect, string.Empty, toTextFieldButtonStyle);
		}		

		GUI.DrawTexture(new Rect(personRumourGroupRect.width-arrowTex.width-5,7,arrowTex.width, arrowTex.height), arrowTex);
		GUI.EndGroup();			
	}
	
	protected void DrawRumourMoodButtons()
	{
		GUI.BeginGroup(moodButtonsGroupRect);
		GUI.BeginGroup(positiveButtonRect, rumourButtonBase);
		if (GUI.Button(new Rect(3, 3, positiveActiveTex.width-1, positiveActiveTex.height-1), string.Empty, postiveRumourStyle))
		{
			// Clicking the active type again switches it back to none.
			if (rumourtype != RUMOURTYPE.positive)
			{
				SetRumourType(RUMOURTYPE.positive);
			} else 
			{
				SetRumourType(RUMOURTYPE.none);
			}
		}
		GUI.EndGroup();
		
		GUI.BeginGroup(negativeButtonRect, rumourButtonBase);
		if (GUI.Button(new Rect(3, 3, negativeActiveTex.width-1, negativeActiveTex.height-1), string.Empty, negativeRumourStyle))
		{
			if (rumourtype != RUMOURTYPE.negative)
			{
				SetRumourType(RUMOURTYPE.negative);
			} else 
			{
				SetRumourType(RUMOURTYPE.none);
			}
		}
		GUI.EndGroup();
		GUI.EndGroup();
	}	
	
	protected void DrawRumourDescriptionAndSend()
	{
		
		if (rumourtype != RUMOURTYPE.none)
		{
			if (rumourtype == RUMOURTYPE.positive)
			{
				DrawRumourOptions(positiveRumours, rumourOptionPositiveStyle, rumourOptionSelectedPositiveTexure);
			} else if (rumourtype == RUMOURTYPE.negative)
			{
				DrawRumourOptions(negativeRumours, rumourOptionNegativeStyle, rumourOptionSelectedNegativeTexture);
			}
		} 

		// Send is enabled only when a type and an option are chosen.
		GUI.enabled = rumourtype != RUMOURTYPE.none && selectedRumourInt != -1;		
		if (GUI.Button(new Rect(rumourTextRect.width-okButtonStyle.normal.background.width, rumourTextRect.y+rumourTextRect.height+10, okButtonStyle.normal.background.width, okButtonStyle.normal.background.height), 
		               Local.STR["rumourStartRumour"], okButtonStyle))
		{
			if (rumourtype == RUMOURTYPE.positive)
			{
				// selectedRumourInt indexes the list of the current type; SetRumourType resets it
				// to -1 on every type change, so it cannot refer to an option of the other list.
				SendRumour(selectedPlayer, true, positiveRumours[selectedRumourInt]);
			} else 
			{
				SendRumour(selectedPlayer, false, negativeRumours[selectedRumourInt]);
			}
		}
		GUI.enabled = true;
	}
	
	protected void DrawRumourOptions(List<string> rumours, GUIStyle newBtnStyle, Texture2D activeTex)
	{
		GUI.BeginGroup(selectableRumoursGroupRect);
		// Copy made on each draw so changing its background does not alter the caller's style.
		GUIStyle selectRumourStyle = new GUIStyle(newBtnStyle);
		for(int i=0; i < rumours.Count; i++)
		{
			if (i == selectedRumourInt)
			{
				if (rumourtype == RUMOURTYPE.positive)
				{
					selectRumourStyle.normal.background = rumourOptionSelectedPositiveTexure;
				} else if (rumourtype == RUMOURTYPE.negative)
				{
					selectRumourStyle.normal.background = rumourOptionSelectedNegativeTexture;
				}
			} else 
			{
				selectRumourStyle.normal.background = rumourOptionDefaultTexture;
			}
			
			// Each button is sized to its current background texture; rows step by that height
			// plus 5 px.
			if (GUI.Button(new Rect(0, (selectRumourStyle.normal.background.height + rumourOptionHeightOffset) * i, selectRumourStyle.normal.background.width, selectRumourStyle.normal.background.height), Local.STR[rumours[i]], selectRumourStyle))
			{
				selectedRumourInt = i;
			}
		}
		GUI.EndGroup();
	}

	private void SetRumourType(RUMOURTYPE rt)
	{
		// Clears the option selection and both button textures, then marks only the chosen type
		// active.
		selectedRumourInt = -1;
		postiveRumourStyle.normal.background = positiveDefaultTex;
		negativeRumourStyle.normal.background = negativeDefaultTex;

		switch (rt)
		{
		case RUMOURTYPE.none:
			rumourtype = RUMOURTYPE.none;
			break;
		case RUMOURTYPE.positive:
			rumourtype = RUMOURTYPE.positive;
			postiveRumourStyle.normal.background = positiveActiveTex;
			break;
		case RUMOURTYPE.negative:
			rumourtype = RUMOURTYPE.negative;
			negativeRumourStyle.normal.background = negativeActiveTex;
			break;
		}

	}

	private void SendRumour(int selectedId, bool positiveRumour, string rumourdesc)
	{
		// The drop-down index is turned into a player ID through mappingId.
		int rumourTargetId = playerNameElements[selectedId].mappingId;
		
		// The rumour carries both the localized and the non-localized name of the sender.
		player.SendRumourToServer(new RumourClass(positiveRumour, rumourdesc, rumourTargetId, player.playerName, player.playerNameNotLocalized));
		SetRumourType(RUMOURTYPE.none);
		HideRumourGui();
	}
	#endregion
	
	public void ReceiveRumourList(List<RumourClass> rumours)
	{
		// Copied, then the scroll height is recomputed so rows past 335 px can scroll, then the
		// window opens or switches to the watch view.
		this.rumoursInGame = new List<RumourClass>(rumours);
		insideRumourScrollRect = new Rect(insideRumourScrollRect.x, insideRumourScrollRect.y, insideRumourScrollRect.width, getScrollViewHeight);
		ShowRumourGui(DrawWatchRumoursWindow);
	}
	
	private int getScrollViewHeight
	{
		get
		{
			// Example: 5 rumours give 150 px, so the 335 minimum is used; 20 rumours give 600 px.
			return Mathf.Max((int)(insideRumourScrollRectElementDimensions.y * rumoursInGame.Count), insideRumourScrollRectMinHeight);
		}
	}
	#endregion
	
	#region social standing
	
	public List<SocialWindowType> socialTypeList { get; private set;}
	
	public void ShowSocialGui()
	{
		if (socialGuiBlock == null)
		{			
			socialGuiBlock = GUIController.get.ShowBlock(DrawSocialStandingGui, true);
			socialGuiBlock.depth = 20;
		}
	}
	
	protected void HideSocialGui()
	{
		if (socialGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(socialGuiBlock);
			socialGuiBlock = null;
		}
	}
	
	protected void DrawSocialStandingGui(GUIController.GUIBlock block)
	{
		GUI.BeginGroup(socialMainOutsideGroupRect, windowBGStyle);
		GUI.BeginGroup(socialMainInsideGroupRect);
		if (SocialGuiMethod != null)
		{
			SocialGuiMethod();
		}
		GUI.EndGroup();
		GUI.EndGroup();
	}
	
	protected void SetupSocialStandingGUI()
	{
		socialStandingTextStyle = new GUIStyle(textMediumStyle);
		socialStandingTextStyle.wordWrap = true;
		socialStandingTextStyle.alignment = TextAnchor.UpperLeft;

		// The social queue starts empty.
		socialTypeList = new List<SocialWindowType>();
	}
	
	private void ChangeWindowDimensions(int winelements)
	{
		// Width is both borders plus, per element, the slider background, two 10 px offsets and 15
		// px. Example: border 40, slider background 150, three elements: 80 + 185*3 = 635, centred
		// at x (1024-635)/2 = 194.5.
		int totalWidth = 2 * widthBorder + (socialSingleSliderBackground.width + socialElementWidthOffset * 2 + 15) * winelements;
		int totalHeight = bottomHeightBorder + topHeightBorder + (int)socialMainWindowDimensions.y ;
		socialMainOutsideGroupRect = new Rect ((nativeScreenWidth - totalWidth) / 2, (nativeScreenHeight - totalHeight) / 2, totalWidth, totalHeight);
		
		socialQuitRect = new Rect(totalWidth - quitButtonStyle.normal.background.width - quitButtonOffset.x, quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);

		// Inner group inset by three quarters of the border on each side.
		socialMainInsideGroupRect = new Rect(widthBorder * .75f, topHeightBorder, totalWidth - widthBorder * 1.5f, socialMainWindowDimensions.y);		
		socialSliderGroupRect = new Rect((socialMainInsideGroupRect.width - (socialSingleSliderBackground.width + socialElementWidthOffset * 2))/2, socialSliderGroupHeightOffset, socialSingleSliderBackground.width + socialElementWidthOffset * 2, socialSingleSliderBackground.height + smileyOne.height + 10);

		// Smiley row centred, one smileySelected width per icon.
		smileyGroupRect = new Rect((socialMainInsideGroupRect.width - smileyIcons.Count * smileySelected.width)/2, socialSliderGroupHeightOffset, smileyIcons.Count * smileySelected.width, smileySelected.height + 10);
		socialSliderStatusBarRect = new Rect((socialSingleSliderBackground.width - socialSliderStatusBar.width)/2, (socialSingleSliderBackground.height - socialSliderStatusBar.height)/2, socialSliderStatusBar.width, socialSliderStatusBar.height);
		socialOkButtonRect = new Rect(socialMainInsideGroupRect.width - okButtonStyle.normal.background.width, socialMainInsideGroupRect.height - (okButtonStyle.normal.background.height + 15), okButtonStyle.normal.background.width, okButtonStyle.normal.background.height);
		otherPlayerElementDimensions = new Vector2(smileySelected.width * 5, socialElementNameHeight + smileySelected.height + 20);
	}
	
	public void SetSocialGuiWindow(SocialWindowType swt)
	{
		switch (swt)
		{
		case SocialWindowType.Single:
			ChangeWindowDimensions(1);
			if (onePlayerSS.Count > 0)
			{
				// The single-player view starts from the sender's current standing value.
				onePlayerVal = NetworkManager.get.GetPlayerContainerFromID(onePlayerSS[0].senderPlayerId).socialStandingValue;
			}
			SocialGuiMethod = DrawSingleSocialSingleSituation;
			break;
		case SocialWindowType.OtherPlayers:
			ChangeWindowDimensions(3);
			SocialGuiMethod = DrawAllOtherPlayersSituation;
			break;
		case SocialWindowType.ConflictIntensity:
			ChangeWindowDimensions(1);
			SocialGuiMethod = DrawOverallSocialSituation;
			break;
		case SocialWindowType.Mood:
			// Mood requests use the separate mood window, so the social window closes.
			HideSocialGui();
			ShowMoodGui();
			break;
		}
	}
	
	private void DrawSocialMainWindow()
    {        
        if (GUI.Button(socialQuitRect, string.Empty, quitButtonStyle))
        {
            HideSocialGui();
        }
    }
	
	private void DrawSingleSocialSingleSituation()
	{
		
		// The request text shows only when one is pending; the smiley row and ok button are drawn
		// regardless.
		if (onePlayerSS.Count > 0 && onePlayerSS[0] != null)
		{
			DrawSocialStandingOnePlayer();
		}
		
		DrawSocialSituationSlider();
	}
	
	private void DrawSocialStandingOnePlayer()
	{
		
		GUILayout.BeginVertical();
		GUILayout.Space(10);
		GUILayout.Label(onePlayerSS[0].getActionSpecificString + "\n" + onePlayerSS[0].getStandardResponseString, socialStandingTextStyle, GUILayout.Width(socialMainInsideGroupRect.width));
		GUILayout.EndVertical();
	}

	protected void DrawSelectSmiley(Rect groupRect, ref float smileyVal)
	{
		GUI.BeginGroup(groupRect);
		for (int i = 0; i < smileyIcons.Count; i++)
		{
			Rect btnRect = new Rect(smileySelected.width * i, 0, smileySelected.width, smileySelected.height);
			GUI.BeginGroup(btnRect);

			// A float compared with an integer index, so only whole values highlight an icon; a
			// click writes i back through ref.
			if (smileyVal == i)
			{
				GUI.DrawTexture(new Rect(0, 0, btnRect.width, btnRect.height), smileySelected);
			}

			float widthBtnHover = smileyButtonStyle.hover.background.width;
			float heightBtnHover = smileyButtonStyle.hover.background.height;
			if (GUI.Button(new Rect((smileySelected.width - widthBtnHover) / 2, (smileySelected.height - heightBtnHover) / 2, widthBtnHover, heightBtnHover), string.Empty, smileyButtonStyle))
			{
				smileyVal = i;
			}

			GUI.DrawTexture(new Rect((smileySelected.width - smileyIcons[i].width) / 2, (smileySelected.height - smileyIcons[i].height) / 2, smileyIcons[i].width, smileyIcons[i].height), smileyIcons[i]);

			GUI.EndGroup();
		}
		GUI.EndGroup();
	}
	
	private void DrawSocialSituationSlider()
	{		
		DrawSelectSmiley(smileyGroupRect, ref onePlayerVal);

		if (onePlayerSS.Count > 0)
		{
			// Copied into the pending request every frame, so it holds the latest smiley when ok
			// is pressed.
			onePlayerSS[0].valueForThisAction = onePlayerVal;
		}
		
		if (GUI.Button(socialOkButtonRect, Local.STR["ok"], okButtonStyle))
		{
			AcceptSettingForOnePlayer();
		}
	}
	
	private void DrawAllOtherPlayersSituation()
	{
		int i = 0;
		GUI.Label(new Rect(0, 0, otherPlayerElementDimensions.x, socialElementNameHeight), Local.STR["socialOthersGeneralQuestion"], socialStandingTextStyle);
		
		if(otherPlayersSS.Count > 0)
		{
			// One box per affected player, 2 px apart.
			foreach (SocialStandingPlayerContainer sspc in otherPlayersSS[0].affectedPlayers)
			{
				Rect innerGroupRect = new Rect(otherPlayerElementDimensions.x * i + 2*i, socialElementOffset.y, otherPlayerElementDimensions.x, otherPlayerElementDimensions.y);
				GUI.BeginGroup(innerGroupRect, strechableTextfieldStyle);
				GUI.Label(new Rect(socialElementWidthOffset,3, socialSliderGroupRect.width, socialElementNameHeight), sspc.playerName, socialStandingTextStyle);				
				// Copied into a local, passed by reference to the smiley row, then written back
				// through SetValueForPlayer every frame.
				float val = sspc.playerValue;

				DrawSelectSmiley(new Rect(0, socialElementNameHeight, otherPlayerElementDimensions.x, otherPlayerElementDimensions.y - socialElementOffset.y), ref val);

				GUI.EndGroup();
				sspc.SetValueForPlayer(val);
				i++;
			}
		}
		GUILayout.BeginVertical();
		// Layout spacers push the ok button below the boxes and right-align it.
		GUILayout.Space(socialElementNameHeight + otherPlayerElementDimensions.y + socialElementOffset.y);
		GUILayout.BeginHorizontal();
		GUILayout.Space(socialMainInsideGroupRect.width - okButtonStyle.normal.background.width);
		if (GUILayout.Button(Local.STR["ok"], okButtonStyle, GUILayout.Width(okButtonStyle.normal.background.width), GUILayout.Height(okButtonStyle.normal.background.height)))
		{
			AcceptSettingForAllOtherPlayers();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
	}
	
	private void DrawOverallSocialSituation()
	{
		
		GUILayout.BeginVertical();
		GUILayout.Space(30);
		GUILayout.Label(Local.STR["socialOverallConflict"], socialStandingTextStyle, GUILayout.Width(socialSliderGroupRect.width));
		GUILayout.EndVertical();
		
		GUILayout.BeginArea(socialSliderGroupRect);

		GUI.DrawTexture(new Rect((socialSliderGroupRect.width - socialSingleSliderBackground.width)/2, 0, socialSingleSliderBackground.width, socialSingleSliderBackground.height), socialAllSliderStatusBar);
		GUI.DrawTexture(new Rect((socialSliderGroupRect.width - socialSliderStatusBar.width)/2, (socialSingleSliderBackground.height - socialSliderStatusBar.height)/2,socialSliderStatusBar.width, socialSliderStatusBar.height), socialSliderStatusBar);

		// Rounded every frame, so the thumb snaps to whole numbers from 0 to 10; the track style
		// is empty.
		horizontalSocialSliderValue = Mathf.RoundToInt(GUI.HorizontalSlider(new Rect((socialSliderGroupRect.width-socialSliderStatusBarRect.width)/2-1, (socialSingleSliderBackground.height - socialSliderButtonStyle.normal.background.height)/2, socialSliderStatusBarRect.width+2, socialSliderButtonStyle.normal.background.height), horizontalSocialSliderValue, numberMinimumSliderValue, numberMaximumSliderValue, new GUIStyle(), socialSliderButtonStyle));

		GUILayout.BeginVertical();
		GUILayout.Space(socialSliderGroupRect.height-37);
		GUILayout.BeginHorizontal(GUILayout.Width(socialSliderGroupRect.width+7));
		
		GUILayout.Space(14);
		
		// The bound is inclusive, giving eleven labels 0 to 10 under the slider.
		for(int i=0;i<=numberMaximumSliderValue;i++){
			GUILayout.Label(i.ToString(), textMediumStyle);
		}
		
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		
		GUILayout.EndArea();
		
		if (GUI.Button(socialOkButtonRect, Local.STR["ok"], okButtonStyle))
		{
			AcceptSettingForOverallSituation();
		}
	}

	public void AcceptSettingForMood(MoodIconType mit)
	{
		// Requires a pending mood request; like the other Accept methods it handles the head of
		// its list, removes it, then advances the type queue.
		moodSS[0].moodIcon =  mit;
		NetworkManager.get.SendMoodSocialStandingResponseToServer(moodSS[0]);
		moodSS.RemoveAt(0);
		moodSS.TrimExcess();
		RemoveSocialStandingElement();
	}
	
	protected void AcceptSettingForAllOtherPlayers()
	{
		// Sends the head request as edited in place by DrawAllOtherPlayersSituation.
		NetworkManager.get.SendAllPlayerSocialStandingResponseToServer(otherPlayersSS[0]);
		otherPlayersSS.RemoveAt(0);
		otherPlayersSS.TrimExcess();
		RemoveSocialStandingElement();
	}
	
	protected void AcceptSettingForOverallSituation()
	{
		// The slider value is written into the head request before it is sent.
		generalConflictSS[0].SetGeneralConflictValue(horizontalSocialSliderValue);
		NetworkManager.get.SendGeneralConflictSocialStandingResponseToServer(generalConflictSS[0]);
		generalConflictSS.RemoveAt(0);
		generalConflictSS.TrimExcess();
		RemoveSocialStandingElement();
	}
	
	protected void AcceptSettingForOnePlayer()
	{
		NetworkManager.get.SendOnePlayerSocialStandingResponseToServer(onePlayerSS[0]);
		onePlayerSS.RemoveAt(0);
		onePlayerSS.TrimExcess();
		RemoveSocialStandingElement();
	}
	
	public void AddNewOtherPlayersSS(SocialStandingAllOtherPlayers ssap)
	{
		// Each AddNew method pushes data and then its type, keeping the per-type lists aligned
		// with the queue order.
		otherPlayersSS.Add(ssap);
		AddNewSocialEventToQueue(SocialWindowType.OtherPlayers);
	}
	
	public void AddNewOverAllSS(SocialStandingGeneralConflict ssgc)
	{
		generalConflictSS.Add(ssgc);
		AddNewSocialEventToQueue(SocialWindowType.ConflictIntensity);
	}
	
	public void AddNewMoodSS(SocialStandingMood ssm)
	{
		moodSS.Add(ssm);
		AddNewSocialEventToQueue(SocialWindowType.Mood);
	}
	
	public void AddNewOnePlayerSS(SocialStandingOnePlayer ssop)
	{
		onePlayerSS.Add(ssop);
		AddNewSocialEventToQueue(SocialWindowType.Single);
	}
	
	public void CheckIfSocialGuiShouldOpen()
	{
		// Opens the next queued window only when the social window is closed; HideTradeGui calls
		// this so events held back during a trade appear afterwards.
		if (socialTypeList.Count >= 1 && socialGuiBlock == null)
		{
			SetSocialGuiWindow(socialTypeList[0]);
			ShowSocialGui();
		}
	}
	
	protected void AddNewSocialEventToQueue(SocialWindowType swt)
	{
		socialTypeList.Add(swt);
		// && binds tighter than ||: it opens when this is the only queued event, or when neither
		// the social nor the mood window is open. A second event arriving while the social window
		// shows is only queued, and an open trade window holds back all of them.
		if (socialTypeList.Count == 1 || socialGuiBlock == null && moodGuiBlock == null)
		{
			if (tradeGuiBlock == null)
			{
				SetSocialGuiWindow(socialTypeList[0]);
				ShowSocialGui();
			}
		}
	}
	
	
	protected void RemoveSocialStandingElement()
	{
		// Drops the finished head; the next type is shown in the same window, or the window closes
		// and the quest log opens if requested.
		socialTypeList.RemoveAt(0);
		socialTypeList.TrimExcess();
		
		if (socialTypeList.Count > 0)
		{
			SetSocialGuiWindow(socialTypeList[0]);
		} else
		{
			HideSocialGui();
			if (shouldOpenQuestGui)
			{
				ShowQuestGui();
			}
		}
	}
	#endregion
	
	#region steal
	
	public void ShowStealGui()
	{
		if (stealGuiBlock == null)
		{			
			stealGuiBlock = GUIController.get.ShowBlock(DrawStealGui);
			stealGuiBlock.depth = 10;
		}
	}	
	
	protected void HideStealGui()
	{
		if (stealGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(stealGuiBlock);
			
			stealGuiBlock = null;
		}
	}
	
	protected void DrawStealGui(GUIController.GUIBlock block)
	{
		
	}
	#endregion
	
	#region trade gui
	public void ShowTradeGui()
	{
		// Not opened while a social-standing window is up; the inventory is opened too so items
		// can be dragged into the trade slot.
		if (tradeGuiBlock == null && socialGuiBlock == null)
		{
			if (inventoryGuiBlock == null)
			{
				ShowInventoryGui();
			}
			busyWithTrade = true;
			otherPlayerSetItem = false;
			tradeGuiBlock = GUIController.get.ShowBlock(DrawTradeGui);
			tradeGuiBlock.depth = 9;
			tradeStyle.normal.background = tradeActiveTex;
			UpdateTradeExplanationString("tradeExplanation");
		}
	}
	
	protected void HideTradeGui()
	{
		if (tradeGuiBlock != null && GUIController.exist)
		{
			// Closing also closes the inventory and resets all trade state before queued social
			// windows get a chance to open.
			HideInventoryGui();

			GUIController.get.CloseBlock(tradeGuiBlock);
			tradeGuiBlock = null;
			tradingPlayerId = -1;
			busyWithTrade = false;
			didPlayerRequestTrade = false;
			otherPlayerAcceptedTrade = false;
			tradeStyle.normal.background = tradeDefaultTex;
			
			CheckIfSocialGuiShouldOpen();
		}
	}
	
	public void ReceiveTradeRequest(string requesterName, int requesterid)
	{
		// While busy, the requester is answered as busy and nothing is shown here.
		if (busyWithTrade)
		{
			//player is already busy trading :/
			NetworkManager.get.TradeRequestAnswer(requesterid, tradeResponseType.busy);
			return;
		}
		requesterID = requesterid;
		busyWithTrade = true;		
		// The yes and no buttons send the answer through the two callbacks below.
		GUIController.get.ShowNotification(requesterName + " " + Local.STR["tradeDoYouWantToTrade"], Notification.OKButton(Local.STR["yes"], SendAcceptTradeResponseToServer), Notification.OKButton(Local.STR["no"], SendDeclineTradeResponseToServer));
	}
	
	protected void SendAcceptTradeResponseToServer()
	{
		NetworkManager.get.TradeRequestAnswer(requesterID, tradeResponseType.accept);
		
		// The requester becomes the partner and both flags are set, so partner selection is
		// skipped and the exchange area shows immediately.
		tradingPlayerId = requesterID;
		otherPlayerAcceptedTrade = true;
		didPlayerRequestTrade = true;
		
		ShowTradeGui();
	}
	
	protected void SendDeclineTradeResponseToServer()
	{
		NetworkManager.get.TradeRequestAnswer(requesterID, tradeResponseType.decline);
		// Declining sends an inventory snapshot labelled "reject trade" and frees the player for
		// new requests.
		player.SendInventorySnapshotToServer("reject trade");
		busyWithTrade = false;
	}
	
	public void PlayerAcceptedTrading(int playerid)
	{
		otherPlayerAcceptedTrade = true;
		ShowTradeGui();
		// Set after ShowTradeGui, which does not touch tradingPlayerId.
		tradingPlayerId = playerid;
	}
	
	public void PlayerDeclinedTrading(string pname)
	{
		tradingPlayerId = -1;
		didPlayerRequestTrade = false;
		HideTradeGui();
		GUIController.get.ShowFadingNotification(pname + " " + Local.STR["tradePlayerDeclined"], fadingNotificationRect, 4);
	}
	
	public void PlayerIsBusyTrading(string pname)
	{
		tradingPlayerId = -1;
		didPlayerRequestTrade = false;
		GUIController.get.ShowFadingNotification(pname + " " + Local.STR["tradePlayerBusy"], fadingNotificationRect, 4);
	}
	
	private void PlayerSetItemInTradeWindow()
	{
		// Tells the partner an item is placed; if theirs already arrived the trade completes now.
		// SetOtherPlayerTradeWindow covers the other order, so whichever event comes second
		// finalizes.
		NetworkManager.get.SendSetItemInTradeBoxResponse(tradingPlayerId);
		
		UpdateTradeExplanationString("tradeWaitingForOtherPlayer");
		
		if (otherPlayerSetItem)
		{
			FinalizedTrade();
		}
	}
	
	public void SetOtherPlayerTradeWindow()
	{
		otherPlayerSetItem = true;
		
		if (itemToSend != null)
		{
			FinalizedTrade();
		}
	}
	
	private void FinalizedTrade()
	{
		// Only the item type as an int and its count are sent; the placed item is then cleared
		// from the slot.
		NetworkManager.get.SendTradeFromPlayerToServer(tradingPlayerId, (int)itemToSend.ITenum, itemToSend.stackSize);
		
		itemToSend = null;
		didPlayerRequestTrade = false;
		otherPlayerAcceptedTrade = false;
		HideTradeGui();
	}
	
	private void SendCancelledTrade()
	{
		NetworkManager.get.SendCancelledTrade(tradingPlayerId);
		otherPlayerAcceptedTrade = false;
		tradingPlayerId = -1;
	}
	
	public void OtherPlayerCancelledTrade()
	{
		tradingPlayerId = -1;
		didPlayerRequestTrade = false;
		otherPlayerAcceptedTrade = false;
		
		// When the partner cancels, a placed item goes back to the inventory but the trade window
		// stays open.
		if (itemToSend != null)
		{
			player.AddItemToInventory(itemToSend, itemToSend.stackSize);
			itemToSend = null;
		}
	}
	
	private void PressedTradeQuitButton()
	{
		// Any placed item is put back into the inventory before closing.
		if (itemToSend != null)
		{
			player.AddItemToInventory(itemToSend, itemToSend.stackSize);
			itemToSend = null;
		}
		
		// A cancel message goes out only when a trade had been agreed.
		if (didPlayerRequestTrade)
		{
			didPlayerRequestTrade = false;
			SendCancelledTrade();
		}
		HideTradeGui();
	}
	
	private void UpdateTradeExplanationString(string s)
	{
		explanationString = Local.STR[s];
	}
	
	protected void DrawTradeGui(GUIController.GUIBlock block)
	{
		GUI.BeginGroup(tradeMainOutsideGroupRect, windowBGStyle);
		DrawTradeMainWindow();
		
		GUI.BeginGroup(tradeMainInsideGroupRect);
		
		DrawTradePlayerSelect();
		
		// The exchange area appears only once a trade is agreed.
		if (didPlayerRequestTrade)
		{
			DrawTradeBeginTrade();
		}
		
		GUI.EndGroup();
		GUI.EndGroup();
	}
	
	protected void SetupTradeGUI()
	{
		tradeMediumTextStyle = new GUIStyle(textMediumStyle);
		
		roleNameSmallTextStyle = new GUIStyle(textSmallStyle);
		roleNameSmallTextStyle.alignment = TextAnchor.UpperCenter;
		roleNameSmallTextStyle.wordWrap = true;
		
		int totalWidth = 2*widthBorder + (int)tradeMainWindowDimensions.x;
		int totalHeight = bottomHeightBorder + topHeightBorder + (int)tradeMainWindowDimensions.y ;
		tradeMainOutsideGroupRect = new Rect (tradeMainWindowPos.x, tradeMainWindowPos.y, totalWidth, totalHeight);
		
		tradeTitleRect = new Rect((totalWidth-windowTitleShadeStyle.normal.background.width)/2, titleRectHeightOffset, windowTitleShadeStyle.normal.background.width, windowTitleShadeStyle.normal.background.height);
		tradeQuitRect = new Rect(totalWidth-quitButtonStyle.normal.background.width-quitButtonOffset.x, quitButtonOffset.y, quitButtonStyle.normal.background.width, quitButtonStyle.normal.background.height);
		
		// Inset by 0.65 of the border on each side; tall enough for two 180 px sections, 65 px
		// extra for the lower one and a 6 px gap.
		tradeMainInsideGroupRect = new Rect(widthBorder*0.65f, tradeQuitRect.y + tradeQuitRect.height + tradeLargeElementHeighOffset, totalWidth-widthBorder*1.3f, 2*tradeGroupElementHeight+tradeGroupBeginTradeHeightOffset+tradeLargeElementHeighOffset);
		
		tradePlayerSelectGroupRect = new Rect(0, 0, tradeMainInsideGroupRect.width, tradeGroupElementHeight);
		tradeBeginTradeGroupRect = new Rect(0, tradeGroupElementHeight+tradeLargeElementHeighOffset, tradeMainInsideGroupRect.width, tradeGroupElementHeight+tradeGroupBeginTradeHeightOffset);
		
		tradeGroupHeadLineRect = new Rect(tradeElementWidthOffset, tradeElementWidthOffset, tradePlayerSelectGroupRect.width-2*tradeElementWidthOffset, tradeMediumTextHeight);
		
		// Square partner buttons, a third of the width minus 13.3 px, three per row; a 300 px
		// width gives about 86.7 px.
		tradePlayerButtonDimensions = new Vector2(tradePlayerSelectGroupRect.width/3 - tradeElementWidthOffset * 1.33f, tradePlayerSelectGroupRect.width/3 - tradeElementWidthOffset * 1.33f);
		
		// Arrow centred horizontally; your box sits left of it and theirs right, each 10 px away.
		tradeArrowRect = new Rect((tradeBeginTradeGroupRect.width - tradeArrowTexture.width)/2f, tradeGroupHeadLineRect.y+tradeGroupHeadLineRect.height + (tradeTradeBoxWindowGroupDimension.y - tradeArrowTexture.height)/2, tradeArrowTexture.width, tradeArrowTexture.height);
		yourTradeGroupRect = new Rect(tradeArrowRect.x - (tradeTradeBoxWindowGroupDimension.x+tradeElementWidthOffset), tradeGroupHeadLineRect.y+tradeGroupHeadLineRect.height, tradeTradeBoxWindowGroupDimension.x, tradeTradeBoxWindowGroupDimension.y);
		theirTradeGroupRect = new Rect(tradeArrowRect.x+tradeElementWidthOffset+tradeArrowRect.width, tradeGroupHeadLineRect.y+tradeGroupHeadLineRect.height, tradeTradeBoxWindowGroupDimension.x, tradeTradeBoxWindowGroupDimension.y);
		
		// Element one sits at the bottom-left and element two at the bottom-right inside a trade
		// box.
		tradeBoxElementOneRect = new Rect(tradeElementWidthOffset, yourTradeGroupRect.height-(emptySlot.height+tradeElementWidthOffset), emptySlot.width, emptySlot.height);
		tradeBoxElementTwoRect = new Rect(yourTradeGroupRect.width-(emptySlot.width+tradeElementWidthOffset), yourTradeGroupRect.height-(emptySlot.height+tradeElementWidthOffset), emptySlot.width, emptySlot.height);
		
		tradeExplanationRect = new Rect(tradeElementWidthOffset, yourTradeGroupRect.y+yourTradeGroupRect.height+tradeElementWidthOffset, tradeBeginTradeGroupRect.width-2*tradeElementWidthOffset, 80);
		
	}
	
	protected void DrawTradeMainWindow()
	{
		DrawStringWithShadow(tradeTitleRect, Local.STR[tradeMainTitleString], windowTitleStyle, windowTitleShadeStyle);
		
		if (GUI.Button(tradeQuitRect, string.Empty, quitButtonStyle))
		{
			PressedTradeQuitButton();
		}
	}
	
	protected void DrawTradePlayerSelect()
	{
		GUI.BeginGroup(tradePlayerSelectGroupRect, strechableTextfieldStyle);
		tradeMediumTextStyle.alignment = TextAnchor.MiddleLeft;
		GUI.Label(tradeGroupHeadLineRect, Local.STR["tradeSelectPerson"], tradeMediumTextStyle);
		
		int j = 0;
		// Partner buttons lock once a trade is agreed; j counts drawn buttons, so skipping the own
		// role leaves no gap.
		GUI.enabled = !didPlayerRequestTrade;
		for (int i=0;i<roleGuiElements.Count;i++)
		{
			// x = 10*(j+1) + button width*j.
			Rect btnRect = new Rect(tradeElementWidthOffset*(j+1) + tradePlayerButtonDimensions.x*j, tradeGroupHeadLineRect.y+tradeGroupHeadLineRect.height, tradePlayerButtonDimensions.x, tradePlayerButtonDimensions.y);
			
			if (roleGuiElements[i].roleType != player.playerRole.thisRole)
			{				
				DrawTradePlayerElement(roleGuiElements[i], btnRect, i);
				j++;
			}
		}
		
		// Enabled with a partner chosen and no trade agreed; the comparison with player.playerID
		// refuses a request to oneself.
		GUI.enabled = tradingPlayerId >= 0 && !didPlayerRequestTrade;
		if (GUI.Button(new Rect(tradePlayerSelectGroupRect.width - okButtonStyle.normal.background.width-tradeElementWidthOffset, tradeGroupHeadLineRect.y+tradeGroupHeadLineRect.height+tradePlayerButtonDimensions.y+(tradeElementWidthOffset/3), okButtonStyle.normal.background.width, okButtonStyle.normal.background.height), Local.STR["yes"], okButtonStyle))
		{
			if (tradingPlayerId != player.playerID)
			{
				didPlayerRequestTrade = true;
				
				NetworkManager.get.InitiateTradeWithPlayer(tradingPlayerId);				
			}
		}
		GUI.enabled = true;
		
		GUI.EndGroup();
	}
	
	protected void DrawTradePlayerElement(RoleGuiElement element, Rect rect, int i)
	{
		GUI.BeginGroup(rect);
		if (GUI.Button(new Rect(0, 0, rect.width, rect.height), string.Empty, tradeSelectPersonStyle))
		{
			// Stores the role element's index i as tradingPlayerId; the yes button passes that
			// value to InitiateTradeWithPlayer.
			tradingPlayerId = i;
		}
		if (tradingPlayerId == i)
		{
			GUI.DrawTexture(new Rect(0, 0, rect.width, rect.height), playerSelectedTexture);
		}
		GUI.DrawTexture(new Rect((rect.width - element.maleSmallTexture.width)/2, rect.height- (element.maleSmallTexture.height + 1), element.maleSmallTexture.width, element.maleSmallTexture.height), element.maleSmallTexture);
		GUI.Label(new Rect(8, 5, rect.width-16, tradeMediumTextHeight-5), element.localizedRoleName, roleNameSmallTextStyle);
		GUI.EndGroup();
	}
	
	protected void DrawTradeBeginTrade()
	{
		GUI.BeginGroup(tradeBeginTradeGroupRect, strechableTextfieldStyle);
		GUI.Label(tradeGroupHeadLineRect, Local.STR["tradeBeginTrade"], tradeMediumTextStyle);
		DrawYourTrade();
		GUI.DrawTexture(tradeArrowRect, tradeArrowTexture);
		DrawTheirTrade();
		
		GUI.Label(tradeExplanationRect, explanationString, roleNameSmallTextStyle);
		
		if (GUI.Button(new Rect(tradeBeginTradeGroupRect.width - okButtonStyle.normal.background.width - tradeElementWidthOffset, tradeBeginTradeGroupRect.height - okButtonStyle.normal.background.height - 10, okButtonStyle.normal.background.width, okButtonStyle.normal.background.height), Local.STR["cancel"], okButtonStyle))
		{
			PressedTradeQuitButton();
		}
		GUI.EndGroup();
	}
	
	protected void DrawYourTrade()
	{
		GUI.BeginGroup(yourTradeGroupRect, strechableTextfieldStyle);
		DrawTradeBoxTitleAndLine(yourTradeGroupRect.width, "tradeYourTrade");
		// The left indicator turns on once an item is placed.
		GUI.DrawTexture(tradeBoxElementOneRect, (itemToSend == null) ? okOffTexture : okOnTexture);
		// DrawTradeInventoryObject sets GUI.enabled again from otherPlayerAcceptedTrade, so the
		// slot button follows that flag.
		GUI.enabled = (itemToSend == null);
		DrawTradeInventoryObject();
		GUI.enabled = true;
		GUI.EndGroup();
	}
	
	protected void DrawTheirTrade()
	{
		GUI.BeginGroup(theirTradeGroupRect, strechableTextfieldStyle);
		DrawTradeBoxTitleAndLine(theirTradeGroupRect.width, "tradeTheirTrade");
		GUI.BeginGroup(tradeBoxElementOneRect, emptySlot);
		// The partner's item is never shown, only a question mark; the right indicator reports
		// whether they placed one.
		GUI.DrawTexture(new Rect((tradeBoxElementOneRect.width - questionmarkTexture.width)/2, (tradeBoxElementOneRect.height-questionmarkTexture.height)/2, questionmarkTexture.width, questionmarkTexture.height), questionmarkTexture);
		GUI.EndGroup();
		GUI.DrawTexture(tradeBoxElementTwoRect, (otherPlayerSetItem) ? okOnTexture : okOffTexture);
		GUI.EndGroup();
	}
	
	private void DrawTradeBoxTitleAndLine(float width, string s)
	{
		// Alignment is set on the shared style here, and DrawTradePlayerSelect sets MiddleLeft
		// again on each draw.
		tradeMediumTextStyle.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(0, tradeElementWidthOffset, width, tradeMediumTextHeight), Local.STR[s], tradeMediumTextStyle);
		GUI.DrawTexture(new Rect(2, tradeMediumTextHeight + 10, width-4, seperatorTexture.height), seperatorTexture);
	}
	
	private void DrawTradeInventoryObject()
	{
		bool textureVisible = !(itemToSend == null);

		GUI.BeginGroup(tradeBoxElementTwoRect, emptySlot);
		GUI.enabled = otherPlayerAcceptedTrade;
		if (GUI.Button(new Rect(2, 2, tradeBoxElementTwoRect.width - 4, tradeBoxElementTwoRect.height - 4), 
		               textureVisible ? itemToSend.stackable ? itemToSend.stackSize.ToString() : string.Empty : string.Empty, 
		               textureVisible ? itemToSend.inventoryItemStyle: new GUIStyle()))
		{
			ClickedTradeInventoryElement();
		}
		GUI.enabled = true;
		GUI.EndGroup();
	}

	private void ClickedTradeInventoryElement()
	{		
		// Only an empty slot accepts the held item; placing it notifies the partner at once, and
		// clicking the filled slot again does nothing.
		if (itemToSend == null && selectedItem != null)
		{			
			itemToSend = selectedItem;
			selectedItem = null;
			UpdateTradeExplanationString("tradeWaitingForOtherPlayer");
			PlayerSetItemInTradeWindow();
		}
	}
	#endregion
}
