/*
 * Handles the locally owned village avatar. Mouse clicks are raycast into the world and matched by
 * tag to resources, the player's own production station, the rumour object or houses, and each
 * match becomes a timed channeling action or a GUI menu. StartChanneling records which method to
 * call back. Channeling reports stay-still success through ChannelingStatus, and
 * SuccessfulChanneling then harvests or crafts, spending energy and changing the inventory. Setup
 * runs through the Setup RPC, or through TestingSetup in the VillageTest scene, and wires sibling
 * components, GUI singletons, logging, badge tracking and the NetworkManager save file. Inventory,
 * energy and quest state are mirrored into that save file so a reconnect can rebuild them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

/// <summary>
/// RequireComponent makes Unity add these components along with Player, so the GetComponent calls
/// in SetupComponents and TestingSetup find them. Mail and PlayerMovement are fetched too but are
/// not listed here, so the prefab must already carry them.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(VillageInventory), typeof(Quest), typeof(Steal),
	typeof(Role), typeof(NetworkView), typeof(DestroyRepair), typeof(Channeling))]
public class Player : MonoBehaviour {
	
	#region general player variables
	/// <summary>
	/// This is the limit for clicking objects and for showing the full-strength cursor.
	/// IsPlayerTransformWithinObjectMinDist compares it against a squared distance.
	/// </summary>
	public float maxDistToInteractableOBJ;
	
	public float timeToChannelSteal;
	
	public GameObject cameraPrefab;
	
	[HideInInspector]
	public bool doneSettingUpPlayer;
	
	/// <summary>
	/// A lookup table from itemTypeEnum to prefab, searched with Find by itemType. ReceiveTrade
	/// also indexes it directly by the enum's integer value, so the list order must follow the enum
	/// values.
	/// </summary>
	public List<VillageItem> itemPrefabs = new List<VillageItem>();
	
	private Role _playerRole;
	
	private VillageInventory _playerInventory;
	
	private string _playerName;
	
	public int _playerID;
	
	/// <summary>
	/// The resource last clicked for harvesting; it is read again when the channel succeeds to
	/// choose the harvested item type.
	/// </summary>
	private VillageItem latestRes;
	
	/// <summary>
	/// The recipe taken from the house's ProduceObject on the last craft click; its cost is checked
	/// again when the channel finishes.
	/// </summary>
	private CraftedObject latestCraftedObj;
	
	private VillageInventoryItem _selectedItem;
	#endregion
	
	/// <summary>
	/// These integer cases travel through StartChanneling and back into SuccessfulChanneling. STEAL
	/// (2) has no branch there and reaches the default warning.
	/// </summary>
	private enum ChannelingPossibilities
	{
		RESOURCES = 0,CRAFTING, STEAL
		
	};
	
	#region role specific player variables
	
	public VillageRoleAnimationManager roleAnimationManager;
	
	private int resourceAmountUsedForcrafting;
	
	public MoodNameBehavior moodNameBehavior;
	
	private Channeling channeling;
	
	//you need to enter the component BEFORE the method
	private string callbackMethod;
	/// <summary>
	/// StartChanneling stores this and ChannelingStatus consumes it, so only one callback can be
	/// pending; a new start overwrites the previous one.
	/// </summary>
	private int channelingCase;
	private MonoBehaviour caller;
	
	/// <summary>
	/// The production station of this player's own house; clicks and cursor changes on any other
	/// ProduceObject are ignored.
	/// </summary>
	private ProduceObject produceComponent;
	
	private playerActionAnimEnum latestPlayerActionAnim;

	
	
	#endregion
	
	#region other player components
	
	public AudioClip successfullChannel;
	
	/// <summary>
	/// Energy runs from 0 to 5. Harvesting and crafting each cost 1, and clicks on resources or
	/// stations are refused at 0.
	/// </summary>
	private const int maxEnergy = 5;
	
	int energy;
	
	public AudioClip gainEnergyAudioclip;
	
	public Vector2 fadingNotificationRectDimensions = new Vector2(200,30);
	
	private Rect fadingNotificationRect;
	
	/// <summary>
	/// Set while a channel runs; ClickedMouseButton ignores world clicks until ChannelingStatus
	/// clears it.
	/// </summary>
	private bool isChanneling;
	
	#endregion
	
	private XMLLogger _logger;
	private Ray ray;
	private RaycastHit rayHit;
	
	/// <summary>
	/// These blocks are passed to GUIController.AreOnlyBlocksOpen when a house is clicked. Setup
	/// fills the list with the cursor block and the main player block.
	/// </summary>
	protected List<GUIController.GUIBlock> notificationBlocks =  new List<GUIController.GUIBlock>();
	
	public Texture2D normalCursor;
	public Texture2D craftCursor;
	public Texture2D craftFadeCursor;
	public Texture2D harvestCursor;
	public Texture2D harvestFadeCursor;
	public Texture2D stealCursor;
	public Texture2D stealFadeCursor;
	
	/// <summary>
	/// Energy starts full; SetupPlayerFromSaveFile may later replace it with the saved level.
	/// </summary>
	public Player()
	{
		energy = maxEnergy;
	}
	
	#region get/set
	
	/// <summary>
	/// Assigned in SetupPlayer from the instantiated camera prefab, or in TestingSetup from the
	/// main camera. SetPauseMode, click handling and cursor raycasts all read it, so they must not
	/// run before setup.
	/// </summary>
	public VillageCameraBehaviour cameraBehaviour
	{
		get;
		private set; 
	}
	
	public AudioListener audioListener
	{
		get{return Camera.main.GetComponent<AudioListener>();}
	}
	
	public GameObject house
	{
		get;
		set;
	}
	public VillageBadgesHandler villageBadgesHandler
	{
		get;set;
	}
	
	public bool isGamePaused
	{
		get;set;
	}
	
	public itemTypeEnum GetRandomItemFromPlayer
	{
		get{return playerInventory.GetRandomItemFromInventory();}
	}
	
	public float gameTimer
	{
		get{return NetworkManager.get.gameTimer;}
	}
	public int playerID
	{
		get{return _playerID;}
		set{_playerID = value;}
	}
	
	public VillageInventory playerInventory
	{
		get{return _playerInventory;}
		set{_playerInventory = value;}
	}
	
	public VillageInventoryItem selectedItem
	{
		get{return _selectedItem;}
		set{_selectedItem = value;}
	}
	
	public string playerName
	{
		get{return _playerName;}
		set{_playerName = value;}
	}
	/// <summary>
	/// The unlocalized role name, used as the player identity in every log entry and in inventory
	/// snapshots.
	/// </summary>
	public string playerNameNotLocalized
	{
		get{return playerRole.thisRole.ToString();}
	}
	public playerSex playersex
	{
		get;private set;
	}
	public Steal stealComponent
	{
		get;private set;
	}
	
	public Quest questComponent
	{
		get;private set;
	}
	
	public Mail mailComponent
	{
		get;private set;
	}
	
	public DestroyRepair destroyComponent
	{
		get;private set;
	}
	
	/// <summary>
	/// The role this player has, it can be on local multiplayer
	/// </summary>
	public Role playerRole
	{
		get{return _playerRole;}
		set{_playerRole = value;}
	}
	
	public XMLLogger logger
	{
		get{return _logger;}
		set{_logger = value;}
	}
	#endregion 
	
	#region logging methods
	/// <summary>
	/// The Log methods stamp each event with NetworkManager's game timer and this player's
	/// unlocalized role name before handing it to the XMLLogger. That logger is created only during
	/// setup, so these methods must be called after setup.
	/// </summary>
	public void LogCompleteQuest(string questTitle)
	{
		logger.CompletedQuestEvent(gameTimer, playerNameNotLocalized, questTitle);
	}
	
	public void LogBeganQuest(string questTitle)
	{
		logger.BeganQuestEvent(gameTimer, playerNameNotLocalized, questTitle);
	}
	
	public void LogFinishedQuest(List<QuestRequirement> qr)
	{
		logger.FinishedQuestEvent(gameTimer, qr, playerNameNotLocalized);
	}
	
	public void LogInitiateTrade(string receiver)
	{
		logger.TradeInitiateEvent(gameTimer, playerNameNotLocalized, receiver);
	}
	
	public void LogRejectedTradeEvent(string sender)
	{
		// Here the other player is the sender and this player the receiver, so the argument roles
		// are the reverse of LogInitiateTrade.
		logger.TradeRejectedEvent(gameTimer, sender, playerNameNotLocalized);
	}
	
	public void LogTradeEvent(string sender, itemTypeEnum itemType, int amount)
	{
		logger.TradeEvent(gameTimer, sender, playerNameNotLocalized, itemType.ToString(), 
		                  amount);
	}
	
	public void LogHarvestResource(itemTypeEnum itemType, int amount)
	{
		logger.HarvestedResource(gameTimer, itemType.ToString(), amount, 
		                         playerNameNotLocalized);
	}
	
	public void LogCreateProduce(itemTypeEnum itemType, int amount)
	{
		logger.CreatedProduce(gameTimer, itemType.ToString(), amount, 
		                      playerNameNotLocalized);
	}
	
	public void LogRumourEvent(string sender,string receiver,bool positiveType,string rumour)
	{
		logger.RumourEvent(gameTimer, sender, receiver, positiveType, rumour);
	}
	
	public void LogStealEvent(string thief, string victim, string resourceType, int amount)
	{
		logger.StealEvent(gameTimer, thief, resourceType, amount, victim);
	}
	#endregion
	
	#region Unity built-in methods
	
	/// <summary>
	/// Only the VillageTest scene sets itself up here; in other scenes setup waits for the Setup
	/// RPC.
	/// </summary>
	private void Start()
	{
		if(Application.loadedLevelName == "VillageTest")
		{
			TestingSetup();
		}
	}
	
	/// <summary>
	/// Freezes movement and camera as well as clicks. SetupPlayer calls this with true so the
	/// player starts frozen, which requires cameraBehaviour to be assigned first.
	/// </summary>
	public void SetPauseMode(bool pause)
	{
		isGamePaused = pause;
		this.GetComponent<PlayerMovement>().gamePaused = pause;
		cameraBehaviour.gamePaused = pause;
	}
	
	void Update()
	{
		// Input is read only on the instance this client owns, so copies of other players do not
		// react to local clicks.
		if(this.networkView.isMine)
		{
			if(isGamePaused) return;
			if(Input.GetMouseButtonDown(0))
			{
				ClickedMouseButton();
			}
			// The scene check stops DebugKeys from running twice per frame, because the
			// VillageTest branch below calls it anyway, even on unowned instances and while
			// paused.
			if((Application.platform == RuntimePlatform.OSXEditor 
				||Application.platform == RuntimePlatform.WindowsEditor) && Application.loadedLevelName != "VillageTest")
			{
				DebugKeys();
			}
		}
		if(Application.loadedLevelName == "VillageTest")
		{
			DebugKeys();
		}
	}
	
	/// <summary>
	/// for debugging
	/// </summary>
	void DebugKeys()
	{
		// P adds 5 ore. K adds one each of the four resources and the four produces. V drains all
		// energy through RemoveEnerygy.
		if(Input.GetKeyDown(KeyCode.P))
		{
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ResourceORE),5);
		}
		
		if(Input.GetKeyDown(KeyCode.K))
		{
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ResourceGRAIN),1);
			
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ResourceHERB),1);
			
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ResourceORE),1);
			
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ResourceWOOD),1);
			
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ProduceGRAIN),1);
			
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ProduceHERB),1);
			
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ProduceORE),1);
			
			playerInventory.AddItemToInventory(
				itemPrefabs.Find(v => v.itemType == itemTypeEnum.ProduceWOOD),1);
		}
		
		
		if(Input.GetKeyDown(KeyCode.V))
		{
			RemoveEnerygy(maxEnergy);
		}
	}
	
	/// <summary>
	/// Detaches from the static Channeling and NetworkManager events and from the inventory event,
	/// including this handler itself, so those events stop calling into this Player after a
	/// disconnect.
	/// </summary>
	void Unsubscribe()
	{
		Channeling.craftingEvent -= ChannelingStatus;
		playerInventory.eventInventory -= UpdateSaveFileWithInventory;
		NetworkManager.disconnectEvent -= Unsubscribe;
	}
	#endregion
	
	#region channeling methods
	
	/// <summary>
	/// Broadcasts the action animation to every peer through an RPC and records which method to
	/// call on sender and with which case. It then hands the timing to Channeling. For harvesting
	/// and crafting, this Player is the sender and callbackmeth is "SuccessfulChanneling".
	/// </summary>
	public void StartChanneling(MonoBehaviour sender,float channelTime,int channelCase,string callbackmeth,playerActionAnimEnum animenum)
	{
		isChanneling = true;
		latestPlayerActionAnim = animenum;
		networkView.RPC("PlayAnimationOnPlayer",RPCMode.All,(int)animenum,channelTime);
		caller = sender;
		channelingCase = channelCase;
		callbackMethod = callbackmeth;
		// The callback state must be stored before this call, because ChannelingStatus reads
		// caller, callbackMethod and channelingCase when Channeling reports back.
		channeling.ChannelingSetup(channelTime,this);
	}
	
	/// <summary>
	/// Handles Channeling.craftingEvent. It clears isChanneling either way, and on success starts
	/// the stored method by name on the stored caller, passing channelingCase as its argument.
	/// </summary>
	void ChannelingStatus(bool successful)
	{
		isChanneling = false;
		if(successful)
		{
			caller.StartCoroutine(callbackMethod,channelingCase);
			Debug.Log("Succesfully managed to stay still while channeling");
		}
		else
		{
			Debug.Log("Unsuccesfully managed to stay still while channeling");
			
			// A broken harvest has to hide the harvest object and stop the sound started in
			// InteractableObj, because SuccessfulChanneling, which normally stops the sound, does
			// not run.
			if(latestPlayerActionAnim == playerActionAnimEnum.Harvest)
			{
				roleAnimationManager.ActivateHarvestObject(false);
				roleAnimationManager.StopHarvestSound();
			}
		}
	}
	
	/// <summary>
	/// Reached by name through ChannelingStatus; i is a ChannelingPossibilities value.
	/// </summary>
	void SuccessfulChanneling(int i)
	{
		switch(i)
		{

		case (int)ChannelingPossibilities.RESOURCES:
			// A harvest yields one unit of the resource's type, found through latestRes in
			// itemPrefabs, and costs one energy.
			LogHarvestResource(latestRes.itemType,1);
			playerInventory.AddItemToInventory(getVillageItemFromLatestTypeEnum,1);			
			AudioController.get.PlaySound(successfullChannel);

			roleAnimationManager.StopHarvestSound();
			
			RemoveEnerygy(1);
			villageBadgesHandler.CheckCreativeThinkingThree(playerActionEnum.Harvest);
			break;

		case (int)ChannelingPossibilities.CRAFTING:
			// The inventory may have changed during the channel, so the recipe cost is checked
			// again. On failure no energy is spent and no sound plays.
			if(!GotResourcesForCrafting(latestCraftedObj)) break;
			SuccessfulCrafting();
			AudioController.get.PlaySound(successfullChannel);
			RemoveEnerygy(1);
			villageBadgesHandler.CheckCreativeThinkingThree(playerActionEnum.Produce);
			break;
		default:
			Debug.LogWarning("add channeling case");
			break;
		}
	}
	
	/// <summary>
	/// Checks in the player inventory if the player has the resources available
	/// </summary>
	/// <returns>Returns true or false depending on if the player has the available resources
	/// or not</returns>
	/// <param name="itemToCraft">Item to craft.</param>
	bool GotResourcesForCrafting(CraftedObject itemToCraft)
	{
		// A recipe names one resource type and one amount, and the answer comes from
		// CheckResourceTypeInInventory for that pair.
		return GotEnoughResourcesInInventory(itemToCraft.resourceTypeRequiredToCraftThis,
		                                     itemToCraft.resourcesRequireToCreate);
	}
	
	public bool GotEnoughResourcesInInventory(itemTypeEnum ite, int amount)
	{
		return playerInventory.CheckResourceTypeInInventory(ite,amount);
	}
	
	void SuccessfulCrafting()
	{
		// Checks the same cost again, so calling this method on its own cannot remove resources
		// the player no longer has.
		if(!GotResourcesForCrafting(latestCraftedObj)) return;
		LogCreateProduce(latestCraftedObj.productCreatedFromCrafting,1);
		// Resources are removed before the product is added. The product prefab is found through
		// productCreatedFromCrafting.
		playerInventory.RemoveItemTypeFromInventory(
			latestCraftedObj.resourceTypeRequiredToCraftThis,latestCraftedObj.resourcesRequireToCreate);
		playerInventory.AddItemToInventory(getVillageItemFromCraftedTypeEnum);
	}
	
	void ShowUnlockedBadgeMessage(playerAchivement pa)
	{
		GameGUI.get.ShowUnlockedBadgeMessage(pa);
	}
	#endregion
	
	public void AddEnergy(int val)
	{
		AudioController.get.PlaySound(gainEnergyAudioclip);
		// Clamped at maxEnergy: with energy 4, AddEnergy(3) gives 5. The sound plays even when
		// energy was already full, and the result is written to the save file.
		energy = Math.Min(energy + val, maxEnergy);
		NetworkManager.get.playerSaveFile.SetPlayerEnergyLevel(energy);
	}
	
	public void RemoveEnerygy(int val)
	{
		// Clamped at 0: with energy 1, RemoveEnerygy(3) gives 0. The save file is updated on each
		// call, so a reconnect restores the level.
		energy = Math.Max(energy - val, 0);
		NetworkManager.get.playerSaveFile.SetPlayerEnergyLevel(energy);
	}
	
	public bool needsMoreEnergy
	{
		get{return energy < maxEnergy;}
	}
	
	public float lengthOfEnergyBar
	{
		// The fraction of full energy, for the GUI bar. The float cast avoids integer division;
		// for example, 3 energy gives 0.6 instead of 0.
		get{return (energy / (float) maxEnergy);}
	}
	
	public void SwitchRole(playerSex sex)
	{

		// Only an actual change is applied and sent to the server, so choosing the current sex
		// again causes no network traffic.
		if(sex != playerRole.playersex)
		{
			playerRole.SwitchSex(sex);
			NetworkManager.get.SendPlayerSexToServer(sex);
		}
	}
	
	public void SwitchSexOnLocalPlayers(playerSex sex)
	{
		// Applies the change on this avatar without informing the server.
		playerRole.SwitchSex(sex);
	}
	
	public void SendInventorySnapshotToServer(string situationType)
	{
		NetworkManager.get.SendInventorySnapshotToServer(
			GetPlayerInventorySnapshot(situationType));
	}
	
	/// <summary>
	/// Copies the inventory counts into a new list, stores that list in the save file, and wraps it
	/// with the role name, situation label and playerID for the server. Unlike
	/// UpdateSaveFileWithInventory, zero counts are kept.
	/// </summary>
	protected InventorySnapShot GetPlayerInventorySnapshot(string situationType)
	{
		var itemList = new List<LogItemElement>(playerInventory.GetAmountOfItemsInInventory());
		var inv = new InventorySnapShot(playerNameNotLocalized, itemList,situationType);
		inv.playerAnsweringId = playerID;
		NetworkManager.get.playerSaveFile.SetPlayerItems(itemList);
		return inv;
	}
	
	/// <summary>
	/// Runs on every inventory event and saves only items with a positive amount, so an item with 0
	/// left drops out of the save file.
	/// </summary>
	private void UpdateSaveFileWithInventory()
	{
		var itemList = new List<LogItemElement>(playerInventory.GetAmountOfItemsInInventory());
		var returnList = new List<LogItemElement>();
		
		for(int i = 0; i < itemList.Count; i++)
		{
			if(itemList[i].amount > 0)
			{
				returnList.Add(itemList[i]);
			}
		}
		
		NetworkManager.get.playerSaveFile.SetPlayerItems(returnList);
	}
	
	/// <summary>
	/// These lookups search itemPrefabs by type on every read and return null when no prefab
	/// matches. They rely on a click having set latestRes or latestCraftedObj first.
	/// </summary>
	private VillageItem getVillageItemFromLatestTypeEnum
	{
		get{
			return itemPrefabs.Find(v => v.itemType == latestRes.itemType);}
	}
	
	private VillageItem getVillageItemFromCraftedTypeEnum
	{
		get{
			return itemPrefabs.Find(v => v.itemType == latestCraftedObj.productCreatedFromCrafting);}
	}
	
	private VillageItem GetVillageItemFromEnumType(itemTypeEnum type)
	{
		return itemPrefabs.Find(v => v.itemType == type);
	}
	
	#region RPC
	
	/// <summary>
	/// Runs on every peer through StartChanneling's RPCMode.All broadcast, so all clients play the
	/// action animation for the channel's duration. The enum arrives as an int and is cast back
	/// here.
	/// </summary>
	[RPC]
	public void PlayAnimationOnPlayer(int animenum,float channelTime)
	{
		roleAnimationManager.PlayAnimAccesser((playerActionAnimEnum)animenum,channelTime);
	}
	
	/// <summary>
	/// The snapshot is taken before the stolen item is added, so the server receives the inventory
	/// as it was before the theft. Exactly one item is added and logged.
	/// </summary>
	public void AddStolenItem(itemTypeEnum itemEnum, string victim)
	{		
		SendInventorySnapshotToServer("steal item");
		playerInventory.AddItemToInventory(GetVillageItemFromEnumType(itemEnum),1);
		LogStealEvent(playerNameNotLocalized,victim,itemEnum.ToString(),1);
	}
	
	/// <summary>
	/// Updates the name tag, then the GUI mood setting, then the server.
	/// </summary>
	public void UpdateMoodBehaviorOnPlayer(MoodIconType mit)
	{
		moodNameBehavior.SetMoodIcon(mit);
		GameGUI.get.AcceptSettingForMood(mit);
		NetworkManager.get.SendUpdatedMood(mit);
	}
	
	/// <summary>
	/// Converts the inventory item's type back to a prefab. This overload adds the whole stack; the
	/// next one adds a given amount.
	/// </summary>
	public void AddItemToInventory(VillageInventoryItem vitem)
	{
		playerInventory.AddItemToInventory(GetVillageItemFromEnumType(vitem.ITenum),
		                                   vitem.stackSize);
	}
	
	public void AddItemToInventory(VillageInventoryItem vitem, int amount)
	{
		playerInventory.AddItemToInventory(GetVillageItemFromEnumType(vitem.ITenum),
		                                   amount);
	}
	
	public void RemoveItemFromInventory(itemTypeEnum ite, int amount)
	{
		playerInventory.RemoveItemTypeFromInventory(ite, amount);
	}
	
	
	protected string GetPlayerName()
	{
		return playerRole.GetRoleName();
	}
	
	string TranslateItemName(itemTypeEnum item)
	{
		// Localizes an item name by lowercasing the enum name and using it as a Local.STR key.
		return Local.STR[item.ToString().ToLower()];
	}
	
	/// <summary>
	/// itemType is used as an index into itemPrefabs and also cast back to itemTypeEnum, so the
	/// prefab order must follow the enum values.
	/// </summary>
	public void ReceiveTrade(int itemType, int amount, string sender)
	{
		villageBadgesHandler.CheckCreativeThinkingThree(playerActionEnum.Trade);
		playerInventory.AddItemToInventory(itemPrefabs[itemType],amount);
		LogTradeEvent(sender,(itemTypeEnum)itemType,amount);
	}
	
	public void SendTradeToServer(int playerid, itemTypeEnum itemtype, int amount)
	{
		NetworkManager.get.SendTradeFromPlayerToServer(playerid,(int)itemtype,amount);
	}
	
	public void SendRumourToServer(RumourClass newRumour)
	{
		NetworkManager.get.SendRumourFromPlayerToServer(newRumour);
	}
	
	void RequestRumourListFromServer()
	{
		NetworkManager.get.RequestRumourListFromMasterServer();
	}
	
	#endregion
	
	#region Mouse/Cursor methods
	
	/// <summary>
	/// Check singel click with the mouse, used so far for interacting with objects
	/// </summary>
	private void ClickedMouseButton()
	{
		// The shared ray and rayHit fields are overwritten here and in GetMouseHoverGameObject.
		ray = cameraBehaviour.camera.ScreenPointToRay(Input.mousePosition);
		
		// The conditions short-circuit in order. The GUI check drops clicks on GUI elements, and
		// the raycast must succeed before rayHit's layer and distance are read. Only objects on
		// layer 8 count. Clicks are ignored while channeling or while an inventory item is
		// selected.
		if(!GameGUI.get.isMouseOverGUIElement && Physics.Raycast(ray, out rayHit,Mathf.Infinity)
		   && rayHit.transform.gameObject.layer == 8
		   && IsPlayerTransformWithinObjectMinDist(rayHit.transform)
		   && !isChanneling && selectedItem == null)
		{
			InteractableObj(rayHit);
		}
	}
	
	
	/// <summary>
	/// Dispatches on the clicked object's tag. The distance and channeling checks have already
	/// passed in ClickedMouseButton.
	/// </summary>
	protected void InteractableObj(RaycastHit rayHit)
	{
		switch (rayHit.transform.gameObject.tag)
        {
        case "Resource":
			// Harvesting needs at least one energy and a resource belonging to this player's role.
			// A resource of another role is ignored without a message.
			if(energy > 0)
			{
				if(rayHit.transform.GetComponent<Resource>().roleRes == playerRole.thisRole)
				{
					latestRes = rayHit.transform.GetComponent<Resource>();
					float channelTimeRes = getVillageItemFromLatestTypeEnum.channelTime;
					
					// The channel time comes from the resource's item prefab. The harvest sound
					// starts at once and is stopped by SuccessfulChanneling or, on failure, by
					// ChannelingStatus.
					StartChanneling(this,channelTimeRes,(int)ChannelingPossibilities.RESOURCES,"SuccessfulChanneling",playerActionAnimEnum.Harvest);
					
					roleAnimationManager.StartCoroutine("StartHarvestSound");
				}
			}
			else
			{
				GUIController.get.ShowFadingNotification(Local.STR["feedbackNotEnoughEnergy"],fadingNotificationRect);
			}
			break;
		case "ProduceObject":
			if(energy > 0)
			{
				// Only the station of this player's own house responds, and its recipe depends on
				// the role. A missing cost shows a notification instead of starting a channel.
				if(rayHit.transform.GetComponent<ProduceObject>() == produceComponent)
				{
					latestCraftedObj = produceComponent.GetProduceItem(playerRole.thisRole);
					
					if(!GotResourcesForCrafting(latestCraftedObj))
					{
						GUIController.get.ShowFadingNotification(Local.STR["feedbackNotEnoughResources"],fadingNotificationRect);
						return;
					}
					
					StartChanneling(this,latestCraftedObj.channelTime,(int)ChannelingPossibilities.CRAFTING,"SuccessfulChanneling",playerActionAnimEnum.Produce);
				}
			}
			else
			{
				GUIController.get.ShowFadingNotification(Local.STR["feedbackNotEnoughEnergy"],fadingNotificationRect);
			}
			
			break;
		case "VillageRumourObject":
			// A rumour list is requested only while GameGUI has no rumour block.
			if(GameGUI.get.rumourGuiBlock == null)
			{
				NetworkManager.get.RequestRumourListFromMasterServer();
			}
			break;
			
		case "House":
			// Another house with an ID below 4 opens the destroy/steal menu, and the player's own
			// house opens the repair menu. Both need AreOnlyBlocksOpen to accept
			// notificationBlocks; other houses do nothing.
			if(rayHit.transform.GetComponent<House>()._houseID != playerID
				&& GUIController.get.AreOnlyBlocksOpen(notificationBlocks)
				&& rayHit.transform.GetComponent<House>()._houseID < 4)
			{
				GameGUI.get.
					ShowClickedHouseGUI(rayHit.transform.gameObject, ClickedHouseEnum.DestroySteal);
			}
			else if(rayHit.transform.GetComponent<House>()._houseID == playerID
				&& GUIController.get.AreOnlyBlocksOpen(notificationBlocks))
			{
				GameGUI.get.
					ShowClickedHouseGUI(rayHit.transform.gameObject, ClickedHouseEnum.Repair);
			}
			
			
			break;
		default:	
			Debug.LogWarning("no interact case set for object");
			break;
		}
	}
	
	
	/// <summary>
	/// Calculates and return the texture depending on the object the cursor hovers over
	/// </summary>
	/// <returns>The cursor texture.</returns>
	public Texture2D GetMouseCursor()
	{
		// Starts from normalCursor, which is kept when the mouse is over GUI, an item is selected,
		// nothing on layer 8 is hovered, or the tag has no case. The fade variants mark targets
		// that are out of reach.
		var cursor = normalCursor;
		if(!GameGUI.get.isMouseOverGUIElement && selectedItem == null)
		{
			var hoveredObject = GetMouseHoverGameObject();
			if(hoveredObject != null)
			{
				switch (hoveredObject.tag)
					{
					case "House":
						if(hoveredObject.GetComponent<House>()._houseID < 4)
						{
							// Houses with an ID below 4, including the player's own, get the
							// harvest cursor pair.
							cursor = IsPlayerTransformWithinObjectMinDist(hoveredObject.transform) ?
								harvestCursor : harvestFadeCursor;
						}
					break;
					case "ProduceObject":
						if(hoveredObject == produceComponent.gameObject)
						{
							cursor = IsPlayerTransformWithinObjectMinDist(hoveredObject.transform) ?  
							craftCursor : craftFadeCursor;
						}
					break;
					case "Resource":
						if(hoveredObject.GetComponent<Resource>().roleRes == playerRole.thisRole)
						{
							cursor = IsPlayerTransformWithinObjectMinDist(hoveredObject.transform) ?
								harvestCursor : harvestFadeCursor;
						}
					break;
					case "VillageRumourObject":
						cursor = IsPlayerTransformWithinObjectMinDist(hoveredObject.transform) ?
								harvestCursor : harvestFadeCursor;
					break;
					default:
					break;
					}
			}
		}
		return cursor;
	}
	
	protected GameObject GetMouseHoverGameObject()
	{
		// Uses the same layer 8 filter as ClickedMouseButton but skips the GUI, distance and
		// channeling checks, so the cursor can mark out-of-reach targets. Returns null when
		// nothing on layer 8 is under the mouse.
		ray = cameraBehaviour.camera.ScreenPointToRay(Input.mousePosition);
		if(Physics.Raycast(ray, out rayHit,Mathf.Infinity)
		   && rayHit.transform.gameObject.layer == 8)
		{
			return rayHit.transform.gameObject;
		}
		return null;
	}
	
	public bool IsPlayerTransformWithinObjectMinDist(Transform t)
	{
		// Squared distance avoids a square root. For example, an object 3 units away gives 9,
		// which is accepted only when maxDistToInteractableOBJ is 9 or more.
		return (transform.position-t.position).sqrMagnitude <= maxDistToInteractableOBJ;
	}
	#endregion
	
	#region SetupMethods
	
	[RPC]
	public void Setup(int pID)
	{
		// The ID is stored first because SetupPlayer uses it for the house, the role and the save
		// file.
		playerID = pID;

		SetupPlayer();
	}
	
	[RPC]
	public void SetupAnimationManagerRPC(int pID)
	{
		// The int is cast to RoleEnum; a role without a case in SetupAnimManager leaves
		// roleAnimationManager unchanged.
		SetupAnimManager((RoleEnum)pID);
	}
	
	private void SetupPlayer()
	{
		// Everything below runs only on the owning client; on other peers the Setup RPC only
		// stores playerID.
		if(this.networkView.isMine)
		{
			NetworkManager.get.thisPlayer = this;
		
			house = HouseManager.get.GetHouseGameObjectFromID(playerID);
			var spawn = house.transform.FindChild("SpawnPoint");
			transform.position = spawn.transform.position;
			transform.rotation = spawn.transform.rotation;
			
			// Each owning client creates its own camera from the prefab, and PlayerMovement is
			// given that camera.
			var cam = (GameObject)Instantiate(cameraPrefab);
			cameraBehaviour = cam.GetComponentInChildren<VillageCameraBehaviour>();
			cameraBehaviour.target = this.transform;
			this.GetComponent<PlayerMovement>().playerCamera = cameraBehaviour.camera;
			
			produceComponent = house.GetComponent<House>().produceComponent;
			
			// The role must be set up before GetPlayerName and SetupComponents, which read the
			// role name and thisRole.
			playerRole = this.GetComponent<Role>();
			playerRole.SetupRole(playerID);
			playerRole.playersex = playerSex.Male;
			
			
			if(PlayerHandler.get.isPlayerLoggedIn)
			{
				villageBadgesHandler = new VillageBadgesHandler(PlayerHandler.get.player.achivements);
			}
			else
			{
				villageBadgesHandler = new VillageBadgesHandler();
			}
			
			villageBadgesHandler.unlockedAchivement += ShowUnlockedBadgeMessage;
			
			
			playerName = GetPlayerName();
			_logger = new XMLLogger(playerName);
			
			// SetupComponents assigns playerInventory, so the inventory event subscription below
			// must come after it.
			SetupComponents();
			
			Channeling.craftingEvent			+= ChannelingStatus;
			NetworkManager.disconnectEvent		+= Unsubscribe;
			playerInventory.eventInventory		+= UpdateSaveFileWithInventory;
			
			InGameGUI.get.Init();
			GameGUI.get.SetupGameGUI(this);
			GameGUI.get.SetupPopUp();
			NetworkManager.get.SetupRoleSpecificStuff(playerID);
			NetworkManager.get.SetPlayerIdFromPlayerToClients(networkView.viewID,playerID);
			NetworkManager.get.SendNewlySpawnedPlayerFromClient(playerID,playerName,
			                                                    playerNameNotLocalized,networkView.viewID);
			
			doneSettingUpPlayer = true;
		
			SetupAnimManager(playerRole.thisRole);
			
			moodNameBehavior.SetPlayerName(playerName);
			moodNameBehavior.SetCamera(cameraBehaviour.transform);
			moodNameBehavior.SetMoodIcon(MoodIconType.Neutral);
			
			// The player starts paused.
			SetPauseMode(true);
			
			GetComponent<PlayerMovement>().IntialAdjustHeight(spawn.transform.position);
			
			
			// Centres the notification horizontally, 50 pixels from the top. For example, a
			// 1024-wide screen and a width of 200 give x = 412.
			fadingNotificationRect = new Rect((Screen.width-fadingNotificationRectDimensions.x)/2,50,
			                                  fadingNotificationRectDimensions.x,fadingNotificationRectDimensions.y);
			
			notificationBlocks.Add(GameGUI.get.mouseCursorBlock);
			notificationBlocks.Add(GameGUI.get.mainPlayerGuiBlock);
			
			//if the networkmanager has no player save file or the connection is to a new server
			//set up with standard values and from scratch, else setup the player
			//from save files
			if(NetworkManager.get.playerSaveFile == null ||
			   NetworkManager.get.isConnectingToNewServer)
			{
				// A new file starts with the constructor's full energy and with the quest
				// component's current level quest and containers.
				NetworkManager.get.playerSaveFile = new PlayerSaveFile(playerID,
				                             NetworkManager.get.latestConnectedGameName, energy);
				NetworkManager.get.playerSaveFile.SetNewQuest(questComponent.levelQuest,
				                                              questComponent.activeQuestContainers);
			}
			else
			{
				SetupPlayerFromSaveFile();
			}
		}
	}
	
	
	private void SetupComponents()
	{		
		channeling = this.GetComponent<Channeling>();
		
		stealComponent = this.GetComponent<Steal>();
		stealComponent.SetupSteal(this);
		
		questComponent = this.GetComponent<Quest>();
		questComponent.SetupQuest(playerRole.thisRole);
		
		mailComponent = this.GetComponent<Mail>();
		mailComponent.SetupMail();
		
		playerInventory = this.GetComponent<VillageInventory>();
		playerInventory.owner = this;
		
		destroyComponent = this.GetComponent<DestroyRepair>();
		destroyComponent.SetupDestroy(this);
	}
	
	private void SetupPlayerFromSaveFile()
	{
		// Adds each saved item on top of the current inventory, then restores energy and quests,
		// and shows the reconnect text in the popup.
		var playerFile = NetworkManager.get.playerSaveFile;
		for(int i = 0; i < playerFile.playerItems.Count; i++)
		{
			var villageItem = GetVillageItemFromEnumType(playerFile.playerItems[i].item);
			playerInventory.AddItemToInventory(villageItem, playerFile.playerItems[i].amount);
		}
		
		// Replaces the full energy set by the constructor.
		energy = playerFile.playerEnergyLevel;
		
		questComponent.SetQuestFromSaveFile(playerFile.questSaveElement);
		GameGUI.get.SetShowOnPopUp(false);
		GameGUI.get.UpdatePopUpBox(Local.STR["popupReconnectString"] +
		                           questComponent.GetStringForStartPopUp(),
			                       true);
	}
	
	IEnumerator WaitForCamera()
	{
		// Polls once per frame until a main camera exists, then points the name tag at it.
		while(Camera.mainCamera == null)
		{
			yield return null;
		}
		
		moodNameBehavior.SetCamera(Camera.mainCamera.transform);
	}
	
	void SetupAnimManager(RoleEnum re)
	{
		// Adds a role-specific animation component; any other RoleEnum value leaves the field as
		// it was. Each call adds a new component to the object.
		switch (re) {
		case RoleEnum.Alchemist:
			roleAnimationManager = this.gameObject.AddComponent<AlchemistAM>();
			break;
		case RoleEnum.Blacksmith:
			roleAnimationManager = this.gameObject.AddComponent<BlacksmithAM>();
			break;
		case RoleEnum.Carpenter:
			roleAnimationManager = this.gameObject.AddComponent<CarpenterAM>();	
			break;
		case RoleEnum.Innkeeper:
			roleAnimationManager = this.gameObject.AddComponent<InnKeeperAM>();
			break;
		default:
			break;
		}
	}
	
	public void SetupLocalPlayers(int id)
	{
		// Wraps id into RoleEnum's range; if RoleEnum had four values, id 5 would map to value 1.
		SetupAnimManager((RoleEnum)(id % Enum.GetValues(typeof(RoleEnum)).Length));
		playerRole = this.GetComponent<Role>();
		playerRole.SetupSkinForLocalAvatar(id);
		playerID = id;
		playerName = GetPlayerName();
		moodNameBehavior.SetPlayerName(playerName);
		moodNameBehavior.SetMoodIcon(MoodIconType.Neutral);
		StartCoroutine(WaitForCamera());
		
	}
	
	/// <summary>
	/// Mirrors SetupPlayer for the VillageTest scene. It uses the scene's main camera instead of a
	/// prefab, fixes playerID at 0, always adds the Blacksmith animation manager and always starts
	/// a fresh save file. It does not subscribe Unsubscribe to disconnectEvent.
	/// </summary>
	private void TestingSetup()
	{
		Debug.Log("test setup");
		NetworkManager.get.thisPlayer = this;
		cameraBehaviour = Camera.main.GetComponentInChildren<VillageCameraBehaviour>();
		cameraBehaviour.target = this.transform;
		
		playerID = 0;
		house = HouseManager.get.GetHouseGameObjectFromID(playerID);
		produceComponent = house.GetComponent<House>().produceComponent;
		
		playerRole = this.GetComponent<Role>();
		playerRole.SetupRole(playerID);
		playerRole.playersex = playerSex.Male;
		playerName = GetPlayerName();
		_logger = new XMLLogger(playerName);
		
		channeling = this.GetComponent<Channeling>();
		Channeling.craftingEvent += ChannelingStatus;
		
		
		questComponent = this.GetComponent<Quest>();
		questComponent.SetupQuest(playerRole.thisRole);
		
		SetupAnimManager(RoleEnum.Blacksmith);
		mailComponent = this.GetComponent<Mail>();
		mailComponent.SetupMail();
		
		playerInventory = this.GetComponent<VillageInventory>();
		playerInventory.owner = this;
		playerInventory.eventInventory += UpdateSaveFileWithInventory;
		
		stealComponent = this.GetComponent<Steal>();
		stealComponent.SetupSteal(this);
		
		destroyComponent = this.GetComponent<DestroyRepair>();
		destroyComponent.SetupDestroy(this);
		
		InGameGUI.get.Init();
		GameGUI.get.SetupGameGUI(this);
		GameGUI.get.SetupPopUp();
		SetPauseMode(true);
		NetworkManager.get.SendNewlySpawnedPlayerFromClient(playerID, playerName, playerNameNotLocalized, networkView.viewID);
		
		moodNameBehavior.SetCamera(Camera.mainCamera.transform);
		// The name tag shows the RoleEnum name for ID 0 rather than the localized player name.
		moodNameBehavior.SetPlayerName(((RoleEnum)playerID).ToString());
		moodNameBehavior.SetMoodIcon(MoodIconType.Neutral);
		
		fadingNotificationRect = new Rect((Screen.width-fadingNotificationRectDimensions.x)/2,50,
		                                  fadingNotificationRectDimensions.x,fadingNotificationRectDimensions.y);
		
		
		notificationBlocks.Add(GameGUI.get.mouseCursorBlock);
		notificationBlocks.Add(GameGUI.get.mainPlayerGuiBlock);

		
		if(PlayerHandler.get.isPlayerLoggedIn)
		{
			villageBadgesHandler = new VillageBadgesHandler(PlayerHandler.get.player.achivements);
		}
		else
		{
			villageBadgesHandler = new VillageBadgesHandler();
		}
		villageBadgesHandler.unlockedAchivement += ShowUnlockedBadgeMessage;
		
		NetworkManager.get.playerSaveFile = new PlayerSaveFile(playerID, NetworkManager.get.latestConnectedGameName, energy);
		NetworkManager.get.playerSaveFile.SetNewQuest(questComponent.levelQuest, questComponent.activeQuestContainers);
		NetworkManager.get.HideNetworkManagerGui();
	}
	#endregion
}
