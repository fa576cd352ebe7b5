using System.Collections;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	// The framework's jobs in the GameRoom scene: saving and loading, missions, options and keys, the mouse and
	// items, hover helpers and timelines. Screen points: Key 364 236, Lamp 734 329, Chest 689 236, Vase 512 411.
	public class FrameworkTests : GameTest {
		[Fact]
		public void SavedGameThawsBackAndLoadingItRestoresLevelVariablesAndPickedItems() {
			Start("GameRoom");
			Do("frames 3", "clickat 364 236", "frames 8");
			InfoController.get.SetVariable("Score", 7);
			string saved = Store.Freeze(GameController.get);
			Assert.Contains("-//Apple Computer//DTD PLIST 1.0//EN", saved);
			Hashtable thawed = (Hashtable)Store.Thaw(saved);
			Assert.Equal("GameRoom", thawed["loadedLevelName"]);
			Assert.Equal(7f, ((Hashtable)((Hashtable)thawed["infoController"])["variables"])["Score"]);

			LevelLoader.get.Load("Hub");
			Do("frames 60");
			InfoController.get.SetVariable("Score", 0);
			GameController.get.storageData = thawed;
			Do("frames 60");
			Assert.Equal("GameRoom", Application.loadedLevelName);
			Assert.False(GameController.get.isLoading);
			Assert.Equal(7f, InfoController.get.GetVariable<float>("Score"));
			Assert.True(InfoController.get.IsVariableSet("Inventory_Key"));
			Assert.Null(GameObject.Find("Key"));
			Assert.NotNull(GameObject.Find("Lamp"));

			Assert.Null(Store.Thaw("<plist version=\"1.0\"><savegame/></plist>"));
			Assert.Contains("Unknown tag: savegame", Log);
		}

		[Fact]
		public void SpawnedMissionBringsItsPrefabsKeepsPickedItemsGoneAndHearsTheDebriefSignal() {
			Start("GameRoom");
			Do("frames 3");
			GameController.get.spawnMissionName = "NoSuchMission";
			LevelLoader.get.Load("GameRoom");
			Do("frames 60");
			Assert.Contains("No mission named NoSuchMission found in mission controller", Log);
			Assert.Null(GameObject.Find("Coin(Clone)"));

			GameController.get.spawnMissionName = "FindTheKey";
			LevelLoader.get.Load("GameRoom");
			Do("frames 60");
			Assert.Equal("FindTheKey", GameController.get.currentMissionName);
			Assert.NotNull(GameObject.Find("FindTheKey(Clone)/Torch(Clone)"));
			Assert.Contains("(object) Coin(Clone)  at 616 176", Screen);
			Do("clickat 616 176", "frames 8");
			Assert.True(InfoController.get.IsVariableSet("Inventory_Coin"));

			LevelLoader.get.Load("GameRoom");
			Do("frames 60");
			Assert.NotNull(GameObject.Find("Torch(Clone)"));
			Assert.NotNull(GameObject.Find("Key"));
			Assert.Null(GameObject.Find("Coin(Clone)"));
			GameController.get.SendSignal("_ShowDebrief");
			Assert.Contains("GOTO DEBRIEF", Log);
		}

		[Fact]
		public void OptionsApplyRebindSwappingConflictsFollowModifiersAndRoundTripThroughStore() {
			Start("GameRoom");
			Options.OptionsSet original = new Options.OptionsSet();
			try {
				Options.softwareCursor = false;
				Assert.False(Options.softwareCursor);
				Do("frames 2");
				Assert.DoesNotContain("Cursors/normal", Screen);

				Options.ResetShadow();
				Options.OptionsSet set = Options.shadow;
				set.resolution = new Resolution { width = 800, height = 600, refreshRate = 60 };
				set.qualityLevel = 1;
				set.keyBindings.ChangeKeyBinding("Pause", "i", false, false, false);
				Assert.Equal("p", set.keyBindings["Inventory"].binding);
				Assert.True(Options.hasChanges);
				Options.Apply(set);
				Options.ResetShadow();
				Assert.False(Options.hasChanges);
				Assert.Equal(800, UnityEngine.Screen.width);
				Assert.Equal(1, QualitySettings.GetQualityLevel());

				Do("key P");
				Assert.True(Options.GetKey("Inventory"));
				Assert.False(Options.GetKey("Pause"));
				Do("key S");
				Assert.False(Options.GetKey("QuickSave"));
				Do("key LeftControl+S");
				Assert.True(Options.GetKey("QuickSave"));
				Assert.False(Options.GetKey("Jump"));
				Assert.Contains("No key binding found for Jump", Log);

				// Saved, then changed in the menu without applying, then loaded
				string saved = Store.Freeze(Options.get);
				Options.ResetKeyBindings();
				Options.softwareCursor = true;
				Options.shadow.keyBindings.ChangeKeyBinding("Inventory", "o", false, false, false);
				Options.get.storageData = (Hashtable)Store.Thaw(saved);
				Assert.False(Options.softwareCursor);
				Assert.False(Options.hasChanges);
				Do("key P");
				Assert.True(Options.GetKey("Inventory"));
			} finally {
				Options.Apply(original);
			}
		}
	}
}
