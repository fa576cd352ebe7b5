/*
 * Sets up and tracks one player's quests, from a role-specific list of predefined quests and then
 * from randomly generated ones. SetupQuest must run first: it caches the player and inventory,
 * picks the role's list and subscribes CheckPlayerInventory to inventory changes. Every new quest
 * goes through CommonQuestSetup, which gives it the next id, makes it current, refreshes the GUI,
 * posts it to the server and saves the list. CheckPlayerInventory recounts the required items
 * after each inventory change and sets the current quest's completion flag. Finishing a quest ends
 * with an OK callback that asks the server for a conflict value; SetAdaptationResponse turns a
 * response into the next quest through CalculateGenericQuest and DetermineNextQuest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SharpConnect;

//This class have the responsibility to setup and manage one player's current quest.
public class Quest : MonoBehaviour {
	
	/// <summary>
	/// Played once in PlayerFinishedQuest.
	/// </summary>
	public AudioClip completedQuestCheer;
	/// <summary>
	/// SetupQuest overwrites this with the VillageInventory on the same GameObject. Its slots are
	/// scanned by CheckTotalInventoryItems.
	/// </summary>
	public VillageInventory playerInventory;
	private Player player; //Cache the player
	/// <summary>
	/// Stays null until the first CommonQuestSetup. While it is null or empty, CheckPlayerInventory
	/// does nothing.
	/// </summary>
	private Dictionary<itemTypeEnum, int> totalOfQuestItem; //Let GUI and other classes access items linked to quest esily.
	/// <summary>
	/// Replaced in SetupQuest by the list for the player's role and indexed by levelQuest.
	/// </summary>
	private List<QuestContainer> thisPlayersQuests = new List<QuestContainer>(); //Quest that can be asigned to this player.
	private string _questStatus;
	/// <summary>
	/// Id that the next created quest receives. It goes up by one per quest and is restored from
	/// the save file.
	/// </summary>
	protected int questCounter;
	/// <summary>
	/// Last valid index into thisPlayersQuests: a list of 5 quests gives 4.
	/// </summary>
	private int maxNumberOfQuests;

	/// <summary>
	/// Quests not yet finished, in creation order. This whole list is written to the save file.
	/// </summary>
	protected List<QuestContainer> _activeQuestContainers = new List<QuestContainer>(); // Active quests this player has

	// The quest that is currently selected
	protected QuestContainer _currentlyActiveQuestContainer = new QuestContainer();

	//predefinedQuests
	public List<QuestContainer> alchemistQuests;
	public List<QuestContainer> blacksmithQuests;
	public List<QuestContainer> carpenterQuests;
	public List<QuestContainer> innkeeperQuests;
	protected List<QuestContainer> playerQuests;

    protected itemTypeEnum thisRolesResource;
    protected itemTypeEnum thisRolesProduce;

	/// <summary>
	/// Bounds on the signed conflict change used by CalculateGenericQuest. Each value is the
	/// exclusive upper bound of one level and the inclusive lower bound of the next.
	/// </summary>
	private const float	 levelOneQuestsUpperbound   = -5f;
	private const float levelTwoQuestsUpperbound   = -3f;
	private const float levelThreeQuestsUpperbound = -1f;
	private const float levelFourQuestsUpperbound  = 0f;
	private const float levelFiveQuestsUpperbound  = 1f;
	private const float levelSixQuestsUpperbound  = 3f;
	private const float levelSevenQuestsUpperbound  = 5f;

	/// <summary>
	/// Index in thisPlayersQuests of the predefined quest most recently set. SetupQuest resets it
	/// to 0.
	/// </summary>
	public int levelQuest {get;set;}
	/// <summary>
	/// Set to true by PlayerFinishedQuest.
	/// </summary>
	public bool shouldOpenQuestGui {get;set;}
	/// <summary>
	/// Completion flag of the selected quest, or false when no quest is selected.
	/// </summary>
	public bool questCompleted 
	{ 
		get
		{
			if(_currentlyActiveQuestContainer != null)
			{
				return _currentlyActiveQuestContainer.questComplete;
			}
			else
			{
				return false;
			}

		} 
	}
	/// <summary>
	/// Must run before any other method here, because the others use the cached player, inventory
	/// and quest list. Each call adds another inventory subscription. A role with no case here
	/// keeps the list thisPlayersQuests already held.
	/// </summary>
	public void SetupQuest(RoleEnum re)
	{
		playerInventory = GetComponent<VillageInventory>();
		player 			= GetComponent<Player>();
		playerInventory.eventInventory += CheckPlayerInventory;

		levelQuest 		= 0;
        questCounter    = 0;

		switch(re)
		{
			case RoleEnum.Alchemist:
			thisPlayersQuests = alchemistQuests;
			break;
			case RoleEnum.Blacksmith:
			thisPlayersQuests = blacksmithQuests;
			break;
			case RoleEnum.Carpenter:
			thisPlayersQuests = carpenterQuests;
			break;
			case RoleEnum.Innkeeper:
			thisPlayersQuests = innkeeperQuests;
			break;
		}

		// If the role's list is empty, this gives -1, so SetNextPredefinedQuest always takes its
		// random branch.
		maxNumberOfQuests = thisPlayersQuests.Count - 1;

		// Creates the first predefined quest only when connecting to a new server. Otherwise no
		// quest is created here.
		if(NetworkManager.get.isConnectingToNewServer)
		{
			SetNextQuest();
		}

		thisRolesResource = player.playerRole.getRoleResource;
		thisRolesProduce = player.playerRole.getRoleProduce;
	}

	/// <summary>
	/// Builds fresh QuestRequirement objects from the predefined quest at levelQuest, so the new
	/// quest shares no requirement objects with the inspector-defined list.
	/// </summary>
	private void SetNextQuest()
	{
		QuestContainer nextQuest = thisPlayersQuests[levelQuest];
		List<QuestRequirement> tempNewQuestRequirements = new List<QuestRequirement>();

		for(int i = 0; i < nextQuest.questConditions.Count; ++i)
		{
			tempNewQuestRequirements.Add(new QuestRequirement(nextQuest.questConditions[i].itemRequiredForQuest , nextQuest.questConditions[i].requiredAmountOfItem));
		}

		CommonQuestSetup(tempNewQuestRequirements, nextQuest.questTitle, nextQuest.questDescription);
	}

	/// <summary>
	/// Uses a random title key (index 0) and description key (index 1) from
	/// GetRandomGenericQuestStrings.
	/// </summary>
	private void SetNextQuestGeneric(List<QuestRequirement> requirements) 
	{
		List<string> localizedQuestStrings = new List<string>(GetRandomGenericQuestStrings());
		CommonQuestSetup(requirements, localizedQuestStrings[0], localizedQuestStrings[1]);
	}

	/// <summary>
	/// Needs at least one saved quest, since RemoveAt(0) throws on an empty list. The first quest
	/// is taken out and recreated by CommonQuestSetup, so it gets the restored counter as a new id
	/// and lands at the end of the list.
	/// </summary>
	public void SetQuestFromSaveFile(QuestSaveElement questSaveElement)
	{
		questCounter = questSaveElement.questCounter;
		_activeQuestContainers = new List<QuestContainer>(questSaveElement.quests);
		// the first saved quest is set up again as the active one
		_activeQuestContainers.RemoveAt(0);

		CommonQuestSetup(questSaveElement.quests[0].questConditions, questSaveElement.quests[0].questTitle, questSaveElement.quests[0].questDescription);
	}

	/// <summary>
	/// The order of steps matters. totalOfQuestItem must be non-empty and the new quest must be
	/// current before CheckPlayerInventory runs; otherwise it returns early or reads the wrong
	/// conditions. That call also fills questStatus, which SetQuestStrings then shows.
	/// </summary>
	private void CommonQuestSetup(List<QuestRequirement> requirements, string questTitle, string questDescription)
	{
		totalOfQuestItem = CheckTotalInventoryItems(requirements);

		QuestContainer newQuest = new QuestContainer(questTitle, questDescription, requirements);
		// With questCounter at 3, this quest gets id 3 and the counter becomes 4.
		newQuest.questId = questCounter;
        newQuest.questComplete = false;
        questCounter++;

		_activeQuestContainers.Add(newQuest);
		_currentlyActiveQuestContainer = newQuest;
		
		CheckPlayerInventory();
		player.LogBeganQuest(questTitle);

		GameGUI.get.SetQuestStrings(Local.STR[questTitle], Local.STR[questDescription], questStatus);

		// The server log entry is sent with quest number -1 and the player's id.
		SendNewQuestToServer(new QuestLogItem(_currentlyActiveQuestContainer.questConditions, -1, player.playerID)); //Send Quest To server DB

		GameGUI.get.SetPlayerQuests(_activeQuestContainers); //Send player quests to QuestLogView
		// Saving happens after the add, so the saved list includes the new quest.
		SaveQuestStatsInPlayerFile();
	}

	private void SaveQuestStatsInPlayerFile()
	{
		if(NetworkManager.get.playerSaveFile != null)
		{
			NetworkManager.get.playerSaveFile.SetNewQuest(questCounter, _activeQuestContainers);
		}
	}

	/// <summary>
	/// Runs on every inventory event and on explicit refreshes. It recounts the required items,
	/// updates the status text and GUI, and then sets questComplete. For example, needing 3 of an
	/// item while holding 2 gives false.
	/// </summary>
	public void CheckPlayerInventory()
	{
		if(totalOfQuestItem != null && totalOfQuestItem.Count > 0)
		{
			//get totalItemAmount in inventory
			totalOfQuestItem = CheckTotalInventoryItems(_currentlyActiveQuestContainer.questConditions);

			//Update quest String representaiton
			SetQuestStatus();

			GameGUI.get.ReceiveUpdatedItemDictionary( GetItemValues(_currentlyActiveQuestContainer.questConditions, totalOfQuestItem));
			GameGUI.get.questStatus = questStatus;


			// Check if quest objectives are full filled
			for(int i = 0; i < totalOfQuestItem.Count; ++i)
			{
				// Relies on the dictionary holding one entry per condition, in the same order, so
				// index i of the loop lines up with condition i.
				if(totalOfQuestItem[_currentlyActiveQuestContainer.questConditions[i].itemRequiredForQuest] < _currentlyActiveQuestContainer.questConditions[i].requiredAmountOfItem)
				{
					//Not Completed
					_currentlyActiveQuestContainer.questComplete = false;
					return;
				}
			}

			// The flag becomes true only after every condition passed. Any later shortfall resets
			// it on the next check.
			if(!_currentlyActiveQuestContainer.questComplete)
			{
                _currentlyActiveQuestContainer.questComplete = true;
            }  	
		}
	}

	/* 
	 Check totalItem that player have in inventory 
	 */
	private Dictionary<itemTypeEnum, int> CheckTotalInventoryItems(List<QuestRequirement> requirements)
	{
		//dictionatry {QuestItemRequired,totalAmountInInventory}
		Dictionary<itemTypeEnum, int> tempQuestItem = new Dictionary<itemTypeEnum, int>();

		// Check if player have, All the items, needed from quest requirements
		for(int i = 0; i < requirements.Count; ++i)
		{
			itemTypeEnum tempItemtype = requirements[i].itemRequiredForQuest;
			// Dictionary.Add throws if two requirements name the same item type, so requirement
			// lists must not repeat an item.
			tempQuestItem.Add(tempItemtype, 0);
			
			//Check player Inventory
			for(int posI  = 0; posI < playerInventory.itemAtPos.Length; ++posI)
			{
                // Empty slots are skipped and stack sizes add up across slots: stacks of 4 and 2
                // of the same item count as 6.
                if (playerInventory.itemAtPos[posI] != null && playerInventory.itemAtPos[posI].ITenum == tempItemtype)  
                {
                    tempQuestItem[tempItemtype] += playerInventory.itemAtPos[posI].stackSize;
				}			
			}		
		}
		
		return tempQuestItem;
	}
	
	/*
	 Get dictionary representation of itemvalues.
	 Used for GUI representation.
	 */
	private Dictionary<itemTypeEnum, string> GetItemValues(List<QuestRequirement> activeQuestReq, Dictionary<itemTypeEnum, int> totalItems)
	{
		Dictionary<itemTypeEnum, string> result = new Dictionary<itemTypeEnum, string>();
		
		for(int i = 0; i < activeQuestReq.Count; ++i)
		{
			itemTypeEnum		currentItem = activeQuestReq[i].itemRequiredForQuest;
			// Clamped to the required amount, so holding 7 of 3 shows "3/3".
			int 				currentAmt  = Mathf.Min(totalItems[currentItem],activeQuestReq[i].requiredAmountOfItem);
			int 				maxReqAmt   = activeQuestReq[i].requiredAmountOfItem;
			string				stringStat  = currentAmt.ToString() + "/" + maxReqAmt.ToString();
			
			result.Add(currentItem, stringStat);
		}
		
		return result;
	}
	
	public Dictionary<itemTypeEnum, string> GetItemValues(List<QuestRequirement> activeQuestReq)
	{
		// This public overload recounts the inventory itself instead of using the cached totals.
		Dictionary<itemTypeEnum, string> result = new Dictionary<itemTypeEnum, string>(GetItemValues(activeQuestReq , CheckTotalInventoryItems(activeQuestReq)));
		return result;
	}

	private void SetQuestStatus()
	{
		// Builds the status text from the current quest's conditions on a fresh inventory count.
		questStatus = GetQuestItemsString(_currentlyActiveQuestContainer.questConditions);
	}

	/*
	 Status for every item that the player currently has that match quest item requirmnets 
	 */
	public string GetQuestItemsString(List<QuestRequirement> requirements)
	{
		// With one "\n" per line on top of this leading one, the text starts after a blank line,
		// e.g. "\n\n2/3 " followed by the item name.
		string tempQuestValues = "\n";
		Dictionary<itemTypeEnum, int> tempTotalQuestItems = CheckTotalInventoryItems(requirements); //tells wether or not the item exists in the inventory
		
		for(int i = 0; i < tempTotalQuestItems.Count; ++i)
		{
			string itemName = TranslateItemType(requirements[i].itemRequiredForQuest);
			int currentAmt  = Mathf.Min(tempTotalQuestItems[requirements[i].itemRequiredForQuest],(requirements[i].requiredAmountOfItem)); //Math.Min -  if the value is greater than the required amount, just print the required amount (aka, 4/3).
			int maxReqAmt   = requirements[i].requiredAmountOfItem;

			tempQuestValues += "\n" + currentAmt.ToString() + "/" + maxReqAmt.ToString() + " " + itemName;
		}
		
		return tempQuestValues;
	}
	
	public void ChangeActiveQuest(QuestContainer qc)
	{
		// Only the id of qc is used. A copy with the same id selects the instance held in the
		// active list.
		_currentlyActiveQuestContainer = GetQuestContainerFromID(qc.questId); //Change reference to center this quest container
		CheckPlayerInventory(); //Refresh GUI
	}

	/// <summary>
	/// Shows the finished quest to the player but does not create the next one; that happens
	/// through CompletedBadgeCallBack. Roles are checked before removal, and the container stays
	/// current after removal, so RemoveQuestCompletionItemsForInventory can still read its
	/// conditions.
	/// </summary>
	public void PlayerFinishedQuest()
	{
		shouldOpenQuestGui = true;
		player.LogFinishedQuest(_currentlyActiveQuestContainer.questConditions);
		CheckPlayerRolesInvolvedInQuest();

		_activeQuestContainers.Remove(_currentlyActiveQuestContainer);
		// Removes exactly the required amount of each item, so any surplus stays in the inventory.
		RemoveQuestCompletionItemsForInventory();

		AudioController.get.PlaySound(completedQuestCheer);
		GameGUI.get.HideQuestGui();
		// Pressing OK runs CompletedBadgeCallBack.
		GUIController.get.ShowNotification(Local.STR["questFinishedQuestPopup"], Notification.OKButton(Local.STR["ok"], CompletedBadgeCallBack));
	}

	private void RemoveQuestCompletionItemsForInventory()
	{
		for(int i = 0; i < _currentlyActiveQuestContainer.questConditions.Count; ++i)
		{
			player.RemoveItemFromInventory(_currentlyActiveQuestContainer.questConditions[i].itemRequiredForQuest, _currentlyActiveQuestContainer.questConditions[i].requiredAmountOfItem);
		}
	}

	/// <summary>
	/// Refreshes the other players' standing and the conflict standing, then asks the server for
	/// this player's conflict value. SetAdaptationResponse is the public entry that turns such a
	/// response into the next quest.
	/// </summary>
	public void CompletedBadgeCallBack()
	{
		NetworkManager.get.PlayerRequestAllOtherPlayerSS();
		NetworkManager.get.CreateGeneralConflictSocialStandingRequest();
		RequestLatestAdaptationResponse();

	}

	/// <summary>
	/// While predefined quests remain, moves to the next one: levelQuest 2 with a maximum of 4
	/// becomes 3. After that, it picks a random conflict level. A pick of LevelFour or LevelFive
	/// comes back here and picks again.
	/// </summary>
	private void SetNextPredefinedQuest()
	{
		if(levelQuest < maxNumberOfQuests)
		{
			levelQuest += 1;
			SetNextQuest();
		}
		else
		{
			// The integer Random.Range excludes its upper bound, so the pick runs from LevelOne's
			// value to one below the number of enum entries.
			DetermineNextQuest((questConflictLevelClassification) UnityEngine.Random.Range((int)questConflictLevelClassification.LevelOne, Enum.GetValues(typeof(questConflictLevelClassification)).Length));

		}
	}

	/// <summary>
	/// Collects the distinct roles, other than the player's own, whose items the quest needs. With
	/// 4 roles, items tied to all 3 other roles trigger the badge check.
	/// </summary>
	protected void CheckPlayerRolesInvolvedInQuest()
	{
		List<RoleEnum> involvedRoles = new List<RoleEnum>();

		foreach(QuestRequirement item in _currentlyActiveQuestContainer.questConditions)
		{
			RoleEnum role = player.playerRole.GetItemsRole(item.itemRequiredForQuest);

			if(!involvedRoles.Contains(role) && role != player.playerRole.thisRole)
			{
				involvedRoles.Add(role);
			}
		}

		if(involvedRoles.Count >= Enum.GetValues(typeof(RoleEnum)).Length -1)
		{
			player.villageBadgesHandler.CheckCreativeThinkingFour();
		}

	}

	private void RequestLatestAdaptationResponse()
	{
		NetworkManager.get.RequestPlayerConflictValueFromServer();
	}

	public void SetAdaptationResponse(AdaptationResponse ar)
	{
		// Turns the server's conflict change into a level and builds the quest for that level.
		DetermineNextQuest(CalculateGenericQuest(ar));
	}

	/// <summary>
	/// Levels One to Three and Six to Eight build random requirement lists. Four and Five fall back
	/// to the next predefined quest. None matches no case, so no quest is made. The GUI glow is
	/// turned on in every case.
	/// </summary>
	private void DetermineNextQuest(questConflictLevelClassification conflictClass)
	{
		List<QuestRequirement> tempQuestRequirements = new List<QuestRequirement>();

		switch(conflictClass)
		{
			case questConflictLevelClassification.LevelOne:
				//player Get low role value - give high amount of his own producttype ( the NEW)
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleResource, GetRandomGenericQuestItemNumber(randomQuestSpread.high)));
			
			break;
			
			case questConflictLevelClassification.LevelTwo:
				//player medium role value - give medium amount of the product that he/she is producing (MEW)- + low Produce ( NEW)
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleResource, GetRandomGenericQuestItemNumber(randomQuestSpread.medium)));
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleProduce, GetRandomGenericQuestItemNumber(randomQuestSpread.low)));
			break;
			
			case questConflictLevelClassification.LevelThree:
				//give low amount of the product that he/she is producing- + low product that she/he generally need/use from others (Cross Production LOWACCEPTANCE)
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleProduce, GetRandomGenericQuestItemNumber(randomQuestSpread.low)));
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getNotRoleResource, GetRandomGenericQuestItemNumber(randomQuestSpread.low)));
			break;
			
			case questConflictLevelClassification.LevelFour:
			case questConflictLevelClassification.LevelFive:
				SetNextPredefinedQuest();
			break;
			
			case questConflictLevelClassification.LevelSix:
				//give HIGH amount of(Professional Acceptance)
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleResource, GetRandomGenericQuestItemNumber(randomQuestSpread.high)));

				//give low amount of the product that he/she is producing- (Trade acceptance)
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleProduce, GetRandomGenericQuestItemNumber(randomQuestSpread.low)));
				
				//+ LOW product that she/he generally need/use from others (Cross Production LOWACCEPTANCE)
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getNotRoleResource, GetRandomGenericQuestItemNumber(randomQuestSpread.low)));
			break;

			case questConflictLevelClassification.LevelSeven:
				//give amount of the product that he is producing #ProffessionalAcceptance
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleProduce, GetRandomGenericQuestItemNumber(randomQuestSpread.low)));

				//give amount of the product that he does NOT produce #trade
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getNotRoleProduce, 1)); //Low

				//give low amount of the things that he does needs from others #CrossProfessional
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getNotRoleResource, GetRandomGenericQuestItemNumber(randomQuestSpread.lowMedium)));
				break;

			case questConflictLevelClassification.LevelEight:
				//give amount of what he is RUNNING GOOD AT #ProffessionalAcceptance
				tempQuestRequirements.Add(new QuestRequirement(player.playerRole.getRoleProduce, GetRandomGenericQuestItemNumber(randomQuestSpread.medium)));

				//give amount of the product that he is not-Good at #Trade
				itemTypeEnum notRoleProdH = player.playerRole.getNotRoleProduce;
				tempQuestRequirements.Add(new QuestRequirement(notRoleProdH, 1));

				//give / and give low amount of what he is not-Good at  #CrossProfessional
				itemTypeEnum notRoleRes = (player.playerRole.getNotRoleResource);
				tempQuestRequirements.Add(new QuestRequirement(notRoleRes, GetRandomGenericQuestItemNumber(randomQuestSpread.lowMedium)));
				itemTypeEnum notRoleProd = (player.playerRole.getNotRoleProduce);
				// getNotRoleProduce draws a new random item on each read. This loop redraws until
				// the two other-produce requirements differ, because a repeated item would make
				// CheckTotalInventoryItems throw.
				while(notRoleProd == notRoleProdH)
				{
					notRoleProd = player.playerRole.getNotRoleProduce;
				}
				tempQuestRequirements.Add(new QuestRequirement(notRoleProd, GetRandomGenericQuestItemNumber(randomQuestSpread.lowMedium)));
				break;
		}

		if(tempQuestRequirements.Count > 0)
		{
			SetNextQuestGeneric(tempQuestRequirements);
		}

		GameGUI.get.QuestTurnOnGlowEffect();
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound: low gives 1–2, lowMedium 1–3, medium 2–4,
	/// high 3–5, and any other value gives 1.
	/// </summary>
	private int GetRandomGenericQuestItemNumber(randomQuestSpread spreadValue)
	{
		int returnValue;

		switch(spreadValue)
		{
			case randomQuestSpread.low:
				returnValue = UnityEngine.Random.Range(1, 3);
			break;
			case randomQuestSpread.lowMedium:
				returnValue = UnityEngine.Random.Range(1, 4);
			break;
			case randomQuestSpread.medium:
				returnValue = UnityEngine.Random.Range(2, 5);
			break;
			case randomQuestSpread.high:
				returnValue = UnityEngine.Random.Range(3, 6);
			break;
			default:
				returnValue = 1;
			break;
		}
		return returnValue;
	}

	private questConflictLevelClassification CalculateGenericQuest(AdaptationResponse ar)
	{
		// A DOWN change of 4 becomes -4, which is at least -5 and below -3, so it maps to
		// LevelTwo. An UP change of 0.5 maps to LevelFive, and exactly 5 maps to LevelEight.
		float change = (ar.valueChangeType == ValueChangeType.DOWN ? -ar.changeToConflictValue : ar.changeToConflictValue);
		questConflictLevelClassification returner = questConflictLevelClassification.None;

			if(change < levelOneQuestsUpperbound  )
			{
				returner = questConflictLevelClassification.LevelOne;
			}
			else
				if(change >= levelOneQuestsUpperbound && change < levelTwoQuestsUpperbound )
			{
				returner = questConflictLevelClassification.LevelTwo;
			}
			else
				if(change >= levelTwoQuestsUpperbound && change < levelThreeQuestsUpperbound)
			{
				returner = questConflictLevelClassification.LevelThree;
			}
			else
				if(change >= levelThreeQuestsUpperbound && change < levelFourQuestsUpperbound)
			{
				returner = questConflictLevelClassification.LevelFour;
			}
			else
				if(change >= levelFourQuestsUpperbound && change < levelFiveQuestsUpperbound)
			{
				returner = questConflictLevelClassification.LevelFive;
			}
			else
				if(change >= levelFiveQuestsUpperbound && change < levelSixQuestsUpperbound)
			{
				returner = questConflictLevelClassification.LevelSix;
			}
			else
				if(change >= levelSixQuestsUpperbound && change < levelSevenQuestsUpperbound)
			{
				returner = questConflictLevelClassification.LevelSeven;
			}
			else
				if(change >= levelSevenQuestsUpperbound)
			{
				returner = questConflictLevelClassification.LevelEight;
			}
		// Still None only when no comparison held, which happens only for NaN.
		return returner;
	}

	public string GetStringForStartPopUp()
	{
		string intro = "\n\n";
		
		string toReturn = intro;
		// The description is localized when read, after two leading newlines.
		toReturn += _currentlyActiveQuestContainer.getLocalizedQuestDescription;

		return toReturn;
	}

	/*
	 Get Randomized quest text.
	 Returns a string List of {QuestTitlekey , QuestDescriptionkey }
	 */
	public List<string> GetRandomGenericQuestStrings()
	{
		// Picks an index from 1 to 10 and appends it to both key prefixes, so the title and
		// description always share the same index.
		int i = UnityEngine.Random.Range(1,11);
		List<string> tempStringList = new List<string>
			{
				String.Format("genericQuestTitle{0}",i),
				String.Format("genericQuestDescription{0}",i)
			};
		
		return tempStringList;
	}

    #region Calls to Network
    private void SendNewQuestToServer(QuestLogItem qli)
	{
		//Start the process of creating quest on server - Post
		NetworkManager.get.SendNewQuestLogToServer(qli);

	}
	#endregion
	private String TranslateItemType(itemTypeEnum item)
	{
		// The lowercased enum name is used as the localization key.
		return Local.STR[item.ToString().ToLower()];
	}

	private QuestContainer GetQuestContainerFromID(int questId)
	{
		// Searches only the active list and matches on questId.
		return activeQuestContainers.Find(q => q.questId == questId);

	}

	public string questStatus 
	{ 
		// Filled by SetQuestStatus and pushed to GameGUI in CheckPlayerInventory.
		get{ return _questStatus; } 
		set{ _questStatus = value; } 
	}

	public List<QuestContainer> activeQuestContainers 
	{
		get { return _activeQuestContainers; }
		set { _activeQuestContainers = value; }
	}

}

/// <summary>
/// One quest: localization keys for its title and description, its item requirements, its id and
/// its completion flag. Also used as the element type of the saved quest list.
/// </summary>
[Serializable]
public class QuestContainer
{
	public QuestContainer() { } // WE NEED THIS EMPTY CONSTRUCTOR FOR SERIALIZATION PURPOSES - IN THIS CASE SAVING TO XML.

	public QuestContainer(string questTitle, string questDescription, List<QuestRequirement> questConditions)
	{
		this.questTitle = questTitle;
		this.questDescription = questDescription;
		// Copies the list, but the QuestRequirement objects inside it are shared with the caller.
		this.questConditions = new List<QuestRequirement>(questConditions);
	}

    /// <summary>
    /// Copies every field. The conditions list is new, but its requirement objects are shared.
    /// </summary>
    public QuestContainer(QuestContainer qc)
    {
        this.questId            = qc.questId;
        this.questTitle         = qc.questTitle;
        this.questDescription   = qc.questDescription;
        this.questConditions    = new List<QuestRequirement>(qc.questConditions);
        this.questComplete      = qc.questComplete;
    }

	public int questId
	{
		get; set;
	}
	public string questTitle = string.Empty;
	public string questDescription = string.Empty;
	
	public List<QuestRequirement> questConditions;
	public bool questComplete
	{
		get; set;
	}

	public string getLocalizedQuestDescription
	{ get {
			// Looks the key up each time it is read, so it follows the current language.
			return Local.STR[questDescription];
		}
	}

	public string getLocalizedQuestTitle
	{ get {
			return Local.STR[questTitle];
		}
	}

}

/// <summary>
/// One required item type and the amount of it to hand in.
/// </summary>
[Serializable]
public class QuestRequirement
{
	public QuestRequirement() { } // WE NEED THIS EMPTY CONSTRUCTOR FOR SERIALIZATION PURPOSES - IN THIS CASE SAVING TO XML.

	public QuestRequirement(itemTypeEnum item, int amount)
	{
		itemRequiredForQuest = item;
		requiredAmountOfItem = amount;
	}
	public itemTypeEnum itemRequiredForQuest;
	public Int32 requiredAmountOfItem;
}


/// <summary>
/// Payload posted to the server when a quest is created.
/// </summary>
[Serializable]
public class QuestLogItem
{
	public int questNumber;
	public int playerAnsweringId;
	public List<QuestRequirement> questConditions;

	/// <summary>
	/// Defaults to "NewQuest" for every entry built here.
	/// </summary>
	public String windowType = "NewQuest";

	public QuestLogItem(List<QuestRequirement> questConditions, int questNumber, int playerId)
	{
		// Keeps a reference to the caller's list rather than a copy.
		this.questConditions 		= questConditions;
		this.questNumber 		 	= questNumber;
		this.playerAnsweringId		= playerId;
	}

	public QuestLogItem() { } //Serialization
}
