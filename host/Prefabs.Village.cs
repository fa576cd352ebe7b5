using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host {
	/// <summary>The village's prefabs: the in-game GUI, the house manager, the items, the produce models and the player's camera.</summary>
	public static partial class Prefabs {
		/// <summary>The item types in the order of itemTypeEnum: the resources, then the produce made of them.</summary>
		static readonly itemTypeEnum[] villageResources = { itemTypeEnum.ResourceORE, itemTypeEnum.ResourceWOOD, itemTypeEnum.ResourceGRAIN, itemTypeEnum.ResourceHERB };
		static readonly itemTypeEnum[] villageProduce = { itemTypeEnum.ProduceORE, itemTypeEnum.ProduceWOOD, itemTypeEnum.ProduceGRAIN, itemTypeEnum.ProduceHERB };
		/// <summary>
		/// The three arrays are read by the same index: index 1 pairs ResourceWOOD with ProduceWOOD
		/// and the Carpenter.
		/// </summary>
		static readonly RoleEnum[] villageRoles = { RoleEnum.Blacksmith, RoleEnum.Carpenter, RoleEnum.Innkeeper, RoleEnum.Alchemist };

		/// <summary>The port of the village server (and its master server) on 127.0.0.1: VILLAGE_SERVER_PORT sets it;
		/// tests set it to their own server's.</summary>
		public static int VillageServerPort = int.Parse(Environment.GetEnvironmentVariable("VILLAGE_SERVER_PORT") ?? "23466");

		/// <summary>
		/// The port is copied when this runs, so a later change to VillageServerPort reaches the
		/// master server only when Village runs again.
		/// </summary>
		static partial void Village() {
			MasterServer.ipAddress = "127.0.0.1";
			MasterServer.port = VillageServerPort;
			Resources.Prefabs["Standard/InScene/InGameGUI"] = go => VillageGUI(go.AddComponent<GameGUI>());
			Resources.Prefabs["Village/HouseManager"] = go => go.AddComponent<HouseManager>();
			Resources.Prefabs["Village/Player"] = Scenes.VillagePlayer;
			// The MainCamera tag is what Unity's Camera.main looks for.
			Resources.Prefabs["Village/PlayerCamera"] = go => {
				go.tag = "MainCamera";
				go.AddComponent<Camera>();
				go.AddComponent<AudioListener>();
				go.AddComponent<VillageCameraBehaviour>();
			};
			// The lambdas run later, so they capture role, resource and product, which are
			// declared fresh in each pass, rather than i, which all of them would see as 4 by
			// then.
			for (int i = 0; i < 4; i++) {
				RoleEnum role = villageRoles[i];
				itemTypeEnum resource = villageResources[i], product = villageProduce[i];
				// Keys use the enum names, e.g. "Village/Items/ResourceORE"; resources get a
				// channel time of 2, produce 3.
				Resources.Prefabs["Village/Items/" + resource] = go => {
					Resource item = go.AddComponent<Resource>();
					SetVillageItem(item, resource, 2);
					item.roleRes = role;
				};
				Resources.Prefabs["Village/Items/" + product] = go => {
					CraftedObject item = go.AddComponent<CraftedObject>();
					SetVillageItem(item, product, 3);
					// Crafting takes 5 of the paired resource, e.g. ProduceHERB is made from
					// ResourceHERB.
					item.resourcesRequireToCreate = 5;
					item.resourceTypeRequiredToCraftThis = resource;
					item.productCreatedFromCrafting = product;
				};
				// Produce models are keyed by role name, e.g. "Village/Produce/Alchemist", and
				// carry only a MeshRenderer.
				Resources.Prefabs["Village/Produce/" + role] = go => go.AddComponent<MeshRenderer>();
			}
		}

		/// <summary>An item's prefab: stackable in stacks of 5, its icon, and the inventory's style named after its type.</summary>
		static void SetVillageItem(VillageItem item, itemTypeEnum type, float channelTime) {
			// Sets the fields that Resource and CraftedObject share; the caller adds the
			// kind-specific ones afterwards.
			item.itemType = type;
			item.stackable = true;
			// An item starts as a stack of one that can grow to five.
			item.stackSize = 1;
			item.maxStack = 5;
			item.channelTime = channelTime;
			// The icon is also the inventory style's normal background, as the same texture
			// object.
			item.icon = VillageTex("Items/" + type, 40, 40);
			item.sizeStyle = new GUIStyle { name = "stackSize" };
			item.itemInventoryStyle = new GUIStyle { name = type.ToString() };
			item.itemInventoryStyle.normal.background = item.icon;
		}

		/// <summary>
		/// Builds the same key as the item builders, so ResourceGRAIN loads
		/// "Village/Items/ResourceGRAIN".
		/// </summary>
		public static VillageItem VillageItemPrefab(itemTypeEnum type) {
			return (VillageItem)Resources.Load("Village/Items/" + type, typeof(VillageItem));
		}

		/// <summary>
		/// Prefixes Village/GUI/ and sets the texture's width and height to the given size, e.g.
		/// "okOn" becomes a 20 x 20 texture.
		/// </summary>
		static Texture2D VillageTex(string name, int width, int height) {
			Texture2D t = Scenes.Art("Village/GUI/" + name);
			t.width = width;
			t.height = height;
			return t;
		}

		static GUIStyle VillageStyle(string name) {
			return new GUIStyle { name = name };
		}

		/// <summary>A style named after its background, which is width x height.</summary>
		static GUIStyle VillageStyle(string name, int width, int height) {
			GUIStyle s = VillageStyle(name);
			s.normal.background = VillageTex(name, width, height);
			return s;
		}

		/// <summary>The values of the village's GUI (GameGUI) as its prefab holds them; the art is blank at its size.</summary>
		static void VillageGUI(GameGUI gui) {
			gui.stealStyle = VillageStyle("steal", 48, 48);
			gui.destroyStyle = VillageStyle("destroy", 48, 48);
			gui.repairStyle = VillageStyle("repair", 48, 48);

			// GUISkin is a ScriptableObject, so it is made with CreateInstance, not new.
			gui.villageGuiSkin = ScriptableObject.CreateInstance<GUISkin>();
			gui.villageGuiSkin.verticalScrollbarThumb.normal.background = VillageTex("scrollThumb", 12, 40);
			gui.sliderSkin = ScriptableObject.CreateInstance<GUISkin>();
			gui.windowBGStyle = VillageStyle("window", 400, 400);
			// Borders of left 40, right 40, top 60 and bottom 50 stay unstretched when the window
			// scales.
			gui.windowBGStyle.border = new RectOffset(40, 40, 60, 50);
			gui.quitButtonStyle = VillageStyle("close", 24, 24);
			gui.windowTitleStyle = VillageStyle("windowTitle");
			gui.windowTitleShadeStyle = VillageStyle("windowTitleShade", 160, 30);
			gui.okButtonStyle = VillageStyle("okButton", 80, 30);
			gui.buttonInactiveStyle = VillageStyle("buttonInactive", 80, 30);
			gui.numbersStyle = VillageStyle("numbers");
			gui.numbersShadeStyle = VillageStyle("numbersShade");
			gui.popUpTextStyle = VillageStyle("popUpText");
			gui.textSmallStyle = VillageStyle("textSmall");
			gui.textMediumStyle = VillageStyle("textMedium");
			gui.textLargeStyle = VillageStyle("textLarge");
			gui.textSmallStyleShade = VillageStyle("textSmallShade");
			gui.strechableTextfieldStyle = VillageStyle("strechableTextfield");
			gui.scrollViewListStyle = VillageStyle("windowList");

			// the HUD's buttons: trade (drawn on the map), inventory, quest, mail, social standing, rumours
			gui.mapStyle = VillageStyle("map", 64, 64);
			gui.tradeStyle = VillageStyle("trade", 64, 64);
			gui.inventoryStyle = VillageStyle("inventory", 64, 64);
			gui.questStyle = VillageStyle("quest", 48, 48);
			gui.mailStyle = VillageStyle("mail", 48, 48);
			gui.expandStyle = VillageStyle("expand", 48, 48);
			gui.rumourStyle = VillageStyle("rumour", 48, 48);
			// The default textures are the very objects set as the styles' backgrounds; map and
			// expand get an active texture but no default one.
			gui.tradeDefaultTex = gui.tradeStyle.normal.background;
			gui.inventoryDefaultTex = gui.inventoryStyle.normal.background;
			gui.questDefaultTex = gui.questStyle.normal.background;
			gui.mailDefaultTex = gui.mailStyle.normal.background;
			gui.rumourDefaultTex = gui.rumourStyle.normal.background;
			gui.mapActiveTex = VillageTex("mapActive", 64, 64);
			gui.tradeActiveTex = VillageTex("tradeActive", 64, 64);
			gui.inventoryActiveTex = VillageTex("inventoryActive", 64, 64);
			gui.questActiveTex = VillageTex("questActive", 48, 48);
			gui.mailActiveTex = VillageTex("mailActive", 48, 48);
			gui.expandActiveTex = VillageTex("expandActive", 48, 48);
			gui.rumourActiveTex = VillageTex("rumourActive", 48, 48);
			gui.tradeEffectTex = VillageTex("tradeGlow", 100, 100);
			gui.inventoryEffectTex = VillageTex("inventoryGlow", 100, 100);
			gui.questEffectTex = VillageTex("questGlow", 100, 100);
			gui.mailEffectTex = VillageTex("mailGlow", 100, 100);
			gui.rumourEffectTex = VillageTex("rumourGlow", 100, 100);
			gui.mapBG = VillageTex("mapBackground", 120, 140);
			gui.inventoryBG = VillageTex("inventoryBackground", 120, 140);
			gui.questBG = VillageTex("questBackground", 90, 90);
			gui.mailBG = VillageTex("mailBackground", 90, 90);
			gui.expandBG = VillageTex("expandBackground", 90, 90);
			gui.rumorBG = VillageTex("rumourBackground", 90, 90);
			gui.badgeRect = new Rect(0, 120, 400, 60);

			gui.verticalScrollbarStyle = VillageStyle("scrollbar", 12, 40);
			gui.inventoryBackground = VillageTex("inventorySlots", 230, 200);
			gui.emptySlot = VillageTex("emptySlot", 40, 40);

			gui.toTextFieldStyle = VillageStyle("toTextField");
			gui.toTextFieldButtonStyle = VillageStyle("toTextFieldButton", 150, 25);
			gui.toTextFieldListButtonStyle = VillageStyle("toTextFieldListButton");
			gui.subjectTextfieldStyle = VillageStyle("subjectTextfield", 150, 25);
			gui.mailTextStyle = VillageStyle("mailText", 180, 100);
			gui.topGrpTexOne = VillageTex("mailTabsInbox", 200, 60);
			gui.topGrpTexTwo = VillageTex("mailTabsSend", 200, 60);
			gui.subjectTex = VillageTex("subject", 150, 25);
			gui.arrowTex = VillageTex("arrow", 12, 12);

			gui.angryStyle = VillageStyle("moodAngry", 48, 48);
			gui.sadStyle = VillageStyle("moodSad", 48, 48);
			gui.neutralStyle = VillageStyle("moodNeutral", 48, 48);
			gui.happyStyle = VillageStyle("moodHappy", 48, 48);
			gui.moodButtonBase = VillageTex("moodButtonBase", 48, 48);

			gui.backgroundBar = VillageTex("bar", 783, 40);
			gui.avatarBG = VillageTex("avatarBackground", 250, 110);
			gui.avatarColor = VillageTex("avatarColor", 90, 90);
			gui.dayTimerBG = VillageTex("dayTimerBackground", 300, 60);
			gui.numbersBG = VillageTex("numbersBackground", 300, 80);
			gui.numbersNewBG = VillageTex("questNumbersBackground", 300, 80);
			gui.avatarBarBlue = VillageStyle("energyBar", 100, 12);
			gui.avatarBarGreen = VillageStyle("energyBarBackground", 100, 12);
			gui.dayTimerBar = VillageStyle("dayTimerBar", 150, 10);
			gui.avatarBGStyle = VillageStyle("portrait", 90, 90);
			gui.playerNamePos = new Vector2(126, 64);
			gui.currentDayTimerStyle = VillageStyle("dayTimerMark", 10, 10);
			gui.questListButtonStyle = VillageStyle("questListButton");

			gui.mainGuiQuestElements = new List<MainGUIQuestElement>();
			// One element for each item type except None, in Enum.GetValues' ascending value
			// order, each with its 24 x 24 "Small" icon.
			foreach (itemTypeEnum type in Enum.GetValues(typeof(itemTypeEnum)))
				if (type != itemTypeEnum.None) gui.mainGuiQuestElements.Add(new MainGUIQuestElement { itemType = type, itemTexture = VillageTex("Items/" + type + "Small", 24, 24) });

			gui.roleGuiElements = new List<RoleGuiElement>();
			// Each role gets six figure textures plus its paired item icons, e.g. index 3 gives
			// "Roles/AlchemistFemaleSmall" and "Items/ProduceHERB".
			for (int i = 0; i < 4; i++) {
				string role = villageRoles[i].ToString();
				gui.roleGuiElements.Add(new RoleGuiElement {
					roleType = villageRoles[i],
					malePortraitTexture = VillageTex("Roles/" + role + "MalePortrait", 60, 60),
					femalePortraitTexture = VillageTex("Roles/" + role + "FemalePortrait", 60, 60),
					maleBigTexture = VillageTex("Roles/" + role + "Male", 160, 260),
					femaleBigTexture = VillageTex("Roles/" + role + "Female", 160, 260),
					maleSmallTexture = VillageTex("Roles/" + role + "MaleSmall", 50, 60),
					femaleSmallTexture = VillageTex("Roles/" + role + "FemaleSmall", 50, 60),
					resourceTexture = VillageTex("Items/" + villageResources[i], 40, 40),
					produceTexture = VillageTex("Items/" + villageProduce[i], 40, 40)
				});
			}
			gui.roleBackgroundStyle = VillageStyle("roleBackground");
			gui.maleRoleStyle = VillageStyle("male", 40, 40);
			gui.femaleRoleStyle = VillageStyle("female", 40, 40);

			gui.postiveRumourStyle = VillageStyle("rumourPositive", 54, 54);
			gui.negativeRumourStyle = VillageStyle("rumourNegative", 54, 54);
			gui.rumourOptionPositiveStyle = VillageStyle("rumourOptionPositive", 180, 25);
			gui.rumourOptionNegativeStyle = VillageStyle("rumourOptionNegative", 180, 25);
			gui.rumourButtonBase = VillageTex("rumourButtonBase", 60, 60);
			// This follows the HUD's pattern: the default textures are the rumour styles'
			// backgrounds, and the active ones are separate.
			gui.positiveDefaultTex = gui.postiveRumourStyle.normal.background;
			gui.negativeDefaultTex = gui.negativeRumourStyle.normal.background;
			gui.positiveActiveTex = VillageTex("rumourPositiveActive", 54, 54);
			gui.negativeActiveTex = VillageTex("rumourNegativeActive", 54, 54);
			gui.rumourOptionSelectedPositiveTexure = VillageTex("rumourOptionPositiveSelected", 180, 25);
			gui.rumourOptionSelectedNegativeTexture = VillageTex("rumourOptionNegativeSelected", 180, 25);
			gui.rumourOptionDefaultTexture = VillageTex("rumourOption", 180, 25);
			gui.seperatorTexture = VillageTex("separator", 180, 2);
			gui.positiveRumours = new List<string> { "rumourPositive1", "rumourPositive2", "rumourPositive3" };
			gui.negativeRumours = new List<string> { "rumourNegative1", "rumourNegative2", "rumourNegative3" };

			gui.socialSliderButtonStyle = VillageStyle("socialSliderButton", 20, 20);
			gui.socialSingleSliderBackground = VillageTex("socialSlider", 220, 40);
			gui.socialAllSliderStatusBar = VillageTex("socialSliderAll", 220, 40);
			gui.socialSliderStatusBar = VillageTex("socialSliderBar", 200, 10);
			gui.smileyIcons = new List<Texture2D>();
			// Builds smiley1 through smiley5 at indexes 0 to 4, which the five named fields below
			// then point at, so smileyOne is smiley1.
			for (int i = 1; i <= 5; i++) gui.smileyIcons.Add(VillageTex("smiley" + i, 36, 36));
			gui.smileyOne = gui.smileyIcons[0];
			gui.smileyTwo = gui.smileyIcons[1];
			gui.smileyThree = gui.smileyIcons[2];
			gui.smileyFour = gui.smileyIcons[3];
			gui.smileyFive = gui.smileyIcons[4];
			gui.smileySelected = VillageTex("smileySelected", 44, 44);
			gui.smileyButtonStyle = VillageStyle("smileyButton");
			// Only this style gets a hover background; its normal state stays empty.
			gui.smileyButtonStyle.hover.background = VillageTex("smileyButtonHover", 40, 40);

			gui.tradeSelectPersonStyle = VillageStyle("tradeSelectPerson");
			gui.okOffTexture = VillageTex("okOff", 20, 20);
			gui.okOnTexture = VillageTex("okOn", 20, 20);
			gui.questionmarkTexture = VillageTex("questionmark", 20, 30);
			gui.tradeArrowTexture = VillageTex("tradeArrow", 30, 20);
			gui.playerSelectedTexture = VillageTex("playerSelected", 80, 80);
		}
	}
}
