/*
 * Plays the VillageTest scene as the blacksmith through the GameTest command runner and checks
 * inventory, energy, quests, badges, the research log and the windows against what the player
 * clicks. The helpers turn names into screen clicks. ClickObject projects an object's collider
 * centre through the main camera. ClickControl and the slider click in HandIn flip GUI rect y
 * values against the screen height so every click uses the same coordinates. Every test starts the
 * scene itself, after the constructor has reset the static channeling field and pointed the XML
 * logger at the test's temp folder.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SharpConnect;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>The village, played alone in the VillageTest scene as the blacksmith: one test a job, then the rules they rest on.</summary>
	public class VillageTests : GameTest {
		public VillageTests() {
			// The research log test expects exactly one Blacksmith_*.xml file in temp, so the
			// directory has to be set here, before any scene starts.
			XMLLogger.logDirectory = temp;
			// the channeling event is static, as in the game: a new run starts without the last run's player
			typeof(Channeling).GetField("craftingEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		/// <summary>
		/// Read through NetworkManager.get on every use, so it always follows the player of the
		/// scene that is running now and is not cached.
		/// </summary>
		Player player { get { return NetworkManager.get.thisPlayer; } }

		/// <summary>
		/// signedIn goes to Start; the badge test passes a name here and later loads the
		/// achievements stored under that same name.
		/// </summary>
		void StartVillage(string signedIn = null) {
			Start("VillageTest", signedIn);
			Do("frames 5");
		}

		/// <summary>Starts the village and closes the start pop-up.</summary>
		void Play() {
			StartVillage();
			// Fixed point of the start pop-up's close control; the setup test clicks the same
			// point and then checks that the welcome text is gone.
			Do("clickat 592 259");
		}

		int Count(itemTypeEnum type) {
			// Sums stack sizes over all slots and skips empty (null) ones, so a type split across
			// slots is counted once in total: 5 ore in slot 2 and 1 in slot 8 give 6.
			return player.playerInventory.itemAtPos.Where(i => i != null && i.ITenum == type).Sum(i => i.stackSize);
		}

		/// <summary>Clicks the object at the point where the camera sees it.</summary>
		string ClickObject(string name, int frames = 0) {
			// WorldToScreenPoint counts y from the bottom of the screen, which is the form clickat
			// takes, so no flip is needed here; {0:0} rounds to whole pixels.
			Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(name).collider.bounds.center);
			return Do(string.Format("clickat {0:0} {1:0}", p.x, p.y), "frames " + frames);
		}

		string ClickControl(GuiControl c, int button = 0) {
			// GUI rects count y from the top, so y is turned into Screen.height minus the rect
			// centre to match clickat; button 1 is the right click that the inventory test uses to
			// split stacks.
			return Do(string.Format("clickat {0:0} {1:0} {2}", c.rect.center.x, UnityEngine.Screen.height - c.rect.center.y, button));
		}

		GuiControl Slot(int i) {
			// Slot i matches itemAtPos[i] in the inventory test, so the slot order is taken from
			// the order of GUI.Controls; ElementAt throws if fewer than i + 1 such controls exist.
			return GUI.Controls.Where(c => c.image == "Village/GUI/emptySlot").ElementAt(i);
		}

		void Craft() {
			// The 100 frames after the click are what the crafting tests wait before they count
			// items, so the channel has to finish within them.
			ClickObject("BlacksmithWorkshop", 100);
		}

		/// <summary>Hands the finished quest in and answers the conflict question with the slider at that value (0 to 10).</summary>
		void HandIn(int conflict) {
			// Two OK clicks, three frames each, get to the conflict question; after them the
			// slider has to be the only Slider on screen, or Single throws.
			Assert.Equal("", Do("click OK", "frames 3", "click OK", "frames 3"));
			GuiControl slider = GUI.Controls.Single(c => c.kind == "Slider");
			// x is left + (width - 1) * conflict / 10, so 0 is the first pixel and 10 the last:
			// with a width of 201, 5 lands at left + 100. The 10f keeps the division in floating
			// point.
			Do(string.Format("clickat {0:0} {1:0}", slider.rect.x + (slider.rect.width - 1) * conflict / 10f, UnityEngine.Screen.height - slider.rect.center.y));
			Assert.Equal("", Do("click OK", "frames 3"));
		}

		// ------------------------------------------------------------------ the jobs

		[Fact]
		public void SetupGivesTheRoleHouseQuestAndHud() {
			StartVillage();
			Assert.Equal(RoleEnum.Blacksmith, player.playerRole.thisRole);
			Assert.Equal("House0Blacksmith", player.house.name);
			string screen = Screen;
			Assert.Contains("\"Welcome to the village!\\n\\nThe forge is cold. Dig up 3 pieces of ore.\"", screen);
			Assert.Contains("image=Village/GUI/Roles/BlacksmithMalePortrait", screen);
			Assert.Contains("image=Village/GUI/energyBar ", screen);
			Assert.Contains("image=Village/GUI/dayTimerMark", screen);
			Assert.Contains("[Label] \"0/3\"", screen);
			Assert.Contains("\"The forge is cold. Dig up 3 pieces of ore.\\n\\n0/3 ore\"", screen);
			Assert.DoesNotContain("_MISSING", screen);
			float time = NetworkManager.get.gameTimer;
			Do("frames 30");
			// Thirty frames must add exactly one to gameTimer, to three decimal places.
			Assert.Equal(time + 1, NetworkManager.get.gameTimer, 3);
			Do("clickat 592 259");
			Assert.DoesNotContain("Welcome to the village!", Screen);
		}

		[Fact]
		public void HarvestingChannelsThenAddsTheResourceAndCostsEnergy() {
			Play();
			// After 30 frames the channel has not yet paid out, and 40 more frames finish it.
			ClickObject("OreRock", 30);
			Assert.Equal(0, Count(itemTypeEnum.ResourceORE));
			Do("frames 40");
			Assert.Equal(1, Count(itemTypeEnum.ResourceORE));
			// Here and in the fruit test the bar equals the saved level divided by 5: 4 gives 0.8,
			// and 1 gives 0.2.
			Assert.Equal(0.8f, player.lengthOfEnergyBar, 3);
			Assert.Equal(4, NetworkManager.get.playerSaveFile.playerEnergyLevel);
		}

		[Fact]
		public void CraftingAtTheOwnWorkshopTurnsFiveResourcesIntoTheProduce() {
			Play();
			// P gives 5 ore and K gives one of each item, so there are 6 ore; a craft then leaves
			// 6 - 5 = 1 ore and 1 + 1 = 2 produce.
			Do("key P", "key K", "frames 1");
			Craft();
			Assert.Equal(1, Count(itemTypeEnum.ResourceORE));
			Assert.Equal(2, Count(itemTypeEnum.ProduceORE));
			Assert.Equal(0.8f, player.lengthOfEnergyBar, 3);
		}

		[Fact]
		public void InventoryMovesSwapsMergesAndSplitsStacksAndTheSaveFileFollows() {
			Play();
			Do("key K", "key P", "frames 1", "click inventory", "frames 3");
			// K put one of each item in slots 0-7 (ore in slot 2), P filled the ore to 5 and put the sixth in slot 8
			Assert.Equal(5, player.playerInventory.itemAtPos[2].stackSize);
			Assert.Equal(1, player.playerInventory.itemAtPos[8].stackSize);
			// Picks up the stack of 5 from slot 2 and drops it on the empty slot 9, which leaves
			// the hand empty.
			ClickControl(Slot(2));
			Assert.Equal(5, player.selectedItem.stackSize);
			ClickControl(Slot(9));
			Assert.Null(player.selectedItem);
			Assert.Equal(5, player.playerInventory.itemAtPos[9].stackSize);
			// swap: the wood of slot 3 onto the ore of slot 9
			ClickControl(Slot(3));
			ClickControl(Slot(9));
			Assert.Equal(itemTypeEnum.ResourceWOOD, player.playerInventory.itemAtPos[9].ITenum);
			Assert.Equal(itemTypeEnum.ResourceORE, player.selectedItem.ITenum);
			// Drops the held ore into slot 3, which the wood has left, so slot 3 holds 5 and slot
			// 2 is free for the split.
			ClickControl(Slot(3));
			// split: a right click takes one off the stack of 5 into the first free slot
			ClickControl(Slot(3), 1);
			Assert.Equal(4, player.playerInventory.itemAtPos[3].stackSize);
			Assert.Equal(1, player.playerInventory.itemAtPos[2].stackSize);
			// merge: 1 + 1, then 4 onto 2 fills the stack to 5 and keeps the rest in hand
			ClickControl(Slot(2));
			ClickControl(Slot(8));
			Assert.Equal(2, player.playerInventory.itemAtPos[8].stackSize);
			ClickControl(Slot(3));
			ClickControl(Slot(8));
			Assert.Equal(5, player.playerInventory.itemAtPos[8].stackSize);
			Assert.Equal(1, player.selectedItem.stackSize);
			ClickControl(Slot(3));
			// The ore is now 1 in slot 3 and 5 in slot 8; the save file's single ore entry must
			// match that total of 6.
			Assert.Equal(6, Count(itemTypeEnum.ResourceORE));
			Assert.Equal(6, NetworkManager.get.playerSaveFile.playerItems.Single(i => i.item == itemTypeEnum.ResourceORE).amount);
			Assert.Equal(1, NetworkManager.get.playerSaveFile.playerItems.Single(i => i.item == itemTypeEnum.ProduceHERB).amount);
			// a right click on an empty slot splits nothing; two ore are taken from the stacks of 5 and 1 in turn
			ClickControl(Slot(20), 1);
			Assert.DoesNotContain("Exception", Log);
			player.playerInventory.RemoveItemFromInventory(itemTypeEnum.ResourceORE, 2);
			Assert.Equal(4, Count(itemTypeEnum.ResourceORE));
		}

		[Fact]
		public void QuestsCountTheInventoryAndAFinishedQuestIsHandedInForTheNext() {
			Play();
			Do("key P", "frames 1");
			// With 5 ore in hand the quest text still reads 3/3, so the count is shown capped at
			// the amount required.
			Assert.Contains("\"The forge is cold. Dig up 3 pieces of ore.\\n\\n3/3 ore\"", Screen);
			HandIn(5);
			// Handing in takes the 3 ore the quest asked for: 5 - 3 = 2.
			Assert.Equal(2, Count(itemTypeEnum.ResourceORE));
			Assert.Contains("\"Make a set of iron tools at your forge.\\n\\n0/1 iron tools\"", Screen);
			Assert.Equal("questBlacksmith2Title", player.questComponent.activeQuestContainers.Single().questTitle);
			Assert.Equal(2, NetworkManager.get.playerSaveFile.questSaveElement.questCounter);
		}

		[Fact]
		public void RoleWindowShowsTheRolesGoodsAndTheSexButtonsSwitchTheAvatar() {
			Play();
			Do("click portrait", "frames 2");
			string screen = Screen;
			Assert.Contains("\"Your role (Blacksmith)\"", screen);
			foreach (string item in new[] { "ResourceORE", "ProduceORE", "ResourceWOOD", "ProduceWOOD", "ResourceGRAIN", "ProduceGRAIN", "ResourceHERB", "ProduceHERB" })
				Assert.Contains("image=Village/GUI/Items/" + item + " ", screen);
			Do("click female", "frames 1");
			Role role = player.playerRole;
			Assert.Equal(playerSex.Female, role.playersex);
			// Assert.Same compares references, so the renderer must use the role's female mesh
			// object itself.
			Assert.Same(role.femaleMesh, role.avatarModel.GetComponent<SkinnedMeshRenderer>().sharedMesh);
			Material[] materials = role.avatarModel.renderer.materials;
			Assert.Equal("Village/Avatar/BlacksmithFemaleSkin", materials[0].mainTexture.name);
			Assert.Equal("Village/Avatar/BlacksmithFemaleClothes", materials[1].mainTexture.name);
			Assert.Contains("image=Village/GUI/Roles/BlacksmithFemalePortrait", Screen);
			Do("click male", "frames 1");
			Assert.Equal("Village/Avatar/BlacksmithMaleSkin", role.avatarModel.renderer.materials[0].mainTexture.name);
		}

		[Fact]
		public void HarvestTradeAndCraftThenAQuestOfEveryRoleUnlockTheirBadgesOnceForTheSignedInPlayer() {
			StartVillage("anna");
			Do("clickat 592 259");
			// The harvest gives ore, the trade gives wood from the Carpenter, and the craft uses
			// resources; after these three the badge message appears.
			ClickObject("OreRock", 70);
			player.ReceiveTrade((int)itemTypeEnum.ResourceWOOD, 1, "Carpenter");
			Do("key P", "frames 1");
			Craft();
			Assert.Contains("\"You unlocked the badge: Jack of All Trades\"", Screen);
			// ore for the tools and for the first quest
			Do("frames 400", "key P", "key P", "frames 1");
			Craft();
			Assert.DoesNotContain("You unlocked", Screen);
			HandIn(5);
			HandIn(5);
			// K supplies one of each good for a hand-in that follows the two earlier ones.
			Do("key K", "frames 1");
			HandIn(5);
			Assert.Contains("\"You unlocked the badge: Working Together\"", Screen);
			// Exactly these two keys, in this order, must be stored for the signed-in name.
			Assert.Equal(new[] { "CreativeThinkingThree", "CreativeThinkingFour" }, SignIn.SignInService.LoadAchievements("anna"));
		}

		[Fact]
		public void HarvestsCraftsAndQuestsAreWrittenToTheResearchLog() {
			Play();
			ClickObject("OreRock", 70);
			// ore for the tools and for the quest
			Do("key P", "key P", "frames 1");
			Craft();
			HandIn(5);
			// Single fails if the logger wrote no Blacksmith file or more than one.
			string file = Directory.GetFiles(temp, "Blacksmith_*.xml").Single();
			XElement log = XDocument.Load(file).Root;
			// Element order follows the events: the first quest begins, a harvest, a craft, the
			// hand-in, then the next quest begins.
			Assert.Equal(new[] { "BeganQuest", "HarvestedResource", "CreatedProduce", "FinishedQuest", "BeganQuest" }, log.Elements().Select(e => e.Name.LocalName));
			XElement harvest = log.Element("HarvestedResource");
			Assert.Equal("Blacksmith", (string)harvest.Attribute("player"));
			Assert.Equal("ResourceORE", (string)harvest.Attribute("item"));
			Assert.Equal("ResourceORE", (string)log.Element("FinishedQuest").Element("Requirement").Attribute("item"));
			Assert.Equal("questBlacksmith2Title", (string)log.Elements("BeganQuest").Last().Attribute("quest"));
		}

		[Fact]
		public void DebugKeysAddFiveOreOrOneOfEachItem() {
			Play();
			Do("key P", "frames 1");
			Assert.Equal(5, Count(itemTypeEnum.ResourceORE));
			Do("key K", "frames 1");
			foreach (itemTypeEnum type in System.Enum.GetValues(typeof(itemTypeEnum)))
				if (type != itemTypeEnum.None) Assert.Equal(type == itemTypeEnum.ResourceORE ? 6 : 1, Count(type));
		}

		// ------------------------------------------------------------------ the rules

		[Fact]
		public void OnlyTheOwnRolesResourcesInReachAndTheOwnWorkshopAnswerAClick() {
			Play();
			// The tree belongs to another role, the far rock is out of reach and the workshop is
			// the carpenter's, so nothing is added and energy stays exactly full.
			ClickObject("Tree", 70);
			ClickObject("FarOreRock", 70);
			ClickObject("CarpenterWorkshop", 100);
			Assert.True(player.playerInventory.itemAtPos.All(i => i == null));
			Assert.Equal(1f, player.lengthOfEnergyBar);
		}

		[Fact]
		public void WithoutEnergyOrResourcesTheClickGivesFeedbackInstead() {
			Play();
			Do("key P", "frames 1");
			// The first click turns the 5 ore into 1 produce; the second finds no ore and shows
			// the resource message.
			ClickObject("BlacksmithWorkshop", 100);
			Assert.Equal(1, Count(itemTypeEnum.ProduceORE));
			ClickObject("BlacksmithWorkshop", 2);
			Assert.Contains("\"You do not have enough resources.\"", Screen);
			// V is the key this test and the fruit test press to leave the player short of energy
			// before the next check.
			Do("key V", "frames 1");
			ClickObject("OreRock", 2);
			Assert.Contains("\"You do not have enough energy.\"", Screen);
			Do("frames 70");
			// Seventy frames are enough for a harvest in other tests, so no ore here means the
			// refused click started no channel.
			Assert.Equal(0, Count(itemTypeEnum.ResourceORE));
		}

		[Fact]
		public void MovingWhileChannelingBreaksIt() {
			Play();
			ClickObject("OreRock", 10);
			GameObject pickaxe = GameObject.Find("Pickaxe");
			// Ten frames into the channel the pickaxe is shown.
			Assert.NotNull(pickaxe);
			Do("key W", "frames 70");
			Assert.Equal(0, Count(itemTypeEnum.ResourceORE));
			Assert.Null(GameObject.Find("Pickaxe"));
			// A broken channel gives no ore, removes the pickaxe and costs no energy.
			Assert.Equal(1f, player.lengthOfEnergyBar);
		}

		[Fact]
		public void AFruitGivesEnergyOnlyToAPlayerWhoNeedsIt() {
			Play();
			Do("key S", "key S", "key S", "key S", "frames 1");
			// With full energy the player walks four steps onto the fruit and it stays.
			Assert.NotNull(GameObject.Find("EnergyFruit1"));
			Do("key W", "key W", "key W", "key W", "key V", "frames 1");
			Do("key S", "key S", "key S", "key S", "frames 1");
			// After walking back, pressing V and walking onto it again, the fruit is used up and
			// raises the energy.
			Assert.Null(GameObject.Find("EnergyFruit1"));
			Assert.Equal(0.2f, player.lengthOfEnergyBar, 3);
			Assert.Equal(1, NetworkManager.get.playerSaveFile.playerEnergyLevel);
		}

		[Fact]
		public void TheConflictChangeBetweenTwoAnswersPicksTheNextQuest() {
			Play();
			Do("key P", "frames 1");
			HandIn(5);
			Do("key P", "frames 1");
			Craft();
			HandIn(10);
			// up by 5: level eight asks for the own produce and three goods of the other roles
			var next = player.questComponent.activeQuestContainers.Single();
			Assert.StartsWith("genericQuestTitle", next.questTitle);
			// Level eight asks for four items, and the first is the blacksmith's own produce.
			Assert.Equal(4, next.questConditions.Count);
			Assert.Equal(itemTypeEnum.ProduceORE, next.questConditions[0].itemRequiredForQuest);
			Assert.DoesNotContain("_MISSING", Screen);
		}

		[Fact]
		public void AdaptationResponsesAreBucketedByTheSignedChange() {
			Play();
			Quest quest = player.questComponent;
			// A change of 6 down gives a single ore requirement of 3 to 5.
			quest.SetAdaptationResponse(new AdaptationResponse(6, ValueChangeType.DOWN));
			QuestRequirement levelOne = quest.activeQuestContainers.Last().questConditions.Single();
			Assert.Equal(itemTypeEnum.ResourceORE, levelOne.itemRequiredForQuest);
			Assert.InRange(levelOne.requiredAmountOfItem, 3, 5);
			// A change of 2 down gives two requirements, and the first is the own produce.
			quest.SetAdaptationResponse(new AdaptationResponse(2, ValueChangeType.DOWN));
			Assert.Equal(new[] { itemTypeEnum.ProduceORE }, quest.activeQuestContainers.Last().questConditions.Take(1).Select(c => c.itemRequiredForQuest));
			Assert.Equal(2, quest.activeQuestContainers.Last().questConditions.Count);
			// No change moves on to the role's next written quest.
			quest.SetAdaptationResponse(new AdaptationResponse(0, ValueChangeType.NONE));
			Assert.Equal("questBlacksmith2Title", quest.activeQuestContainers.Last().questTitle);
			// once the role's quests are used up, a level is drawn at random: this seed draws the lowest
			quest.SetAdaptationResponse(new AdaptationResponse(0, ValueChangeType.NONE));
			int quests = quest.activeQuestContainers.Count;
			UnityEngine.Random.seed = 14;
			quest.SetAdaptationResponse(new AdaptationResponse(0, ValueChangeType.NONE));
			// Each response adds one quest container, so the count grows by exactly one.
			Assert.Equal(quests + 1, quest.activeQuestContainers.Count);
		}

		[Fact]
		public void TheConflictValueIsAnsweredOnlyOnceTheOpenQuestionIsAnswered() {
			Play();
			NetworkManager network = NetworkManager.get;
			int quests = player.questComponent.activeQuestContainers.Count;
			network.CreateGeneralConflictSocialStandingRequest();
			network.RequestPlayerConflictValueFromServer();
			// The two requests alone add no quest.
			Assert.Equal(quests, player.questComponent.activeQuestContainers.Count);
			Do("frames 3", "click OK", "frames 3");
			// Only after OK answers the open question is the new quest added.
			Assert.Equal(quests + 1, player.questComponent.activeQuestContainers.Count);
		}

		[Fact]
		public void TheLobbyWindowOpensClosesAndTellsWhenTheMouseIsOverIt() {
			Play();
			NetworkManager network = NetworkManager.get;
			network.ShowNetworkManagerGui();
			Do("mouse 512 384", "frames 2");
			Assert.Contains("[Box] \"Village games\"", Screen);
			// The point 512, 384 lies inside the lobby box and 100, 100 lies outside it.
			Assert.True(network.isMouseOverRect);
			Do("mouse 100 100");
			Assert.False(network.isMouseOverRect);
			Do("click Cancel", "frames 2");
			// Cancel clears networkManagerGuiBlock, and the box is no longer drawn.
			Assert.Null(network.networkManagerGuiBlock);
			Assert.DoesNotContain("Village games", Screen);
		}
	}
}
