/*
 * Drives the GameRoom scene with simulated clicks, keys and frames, then checks the results
 * through scene objects, InfoController variables, the Screen text and the Log. Many tests first
 * pick up the Key by clicking its point and waiting eight frames, so that its item is in the
 * inventory. Tests that change the process culture or the options put them back in finally blocks,
 * so later tests don't inherit them.
 */
using System.Collections;
using System.Globalization;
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
			Do("frames 60", "clickat 364 236", "frames 8");
			InfoController.get.SetVariable("Score", 7);
			// Freeze writes plist text, as the DTD check shows. Thaw gives back nested Hashtables,
			// with the level name at the top and the variables under infoController.
			string saved = Store.Freeze(GameController.get);
			Assert.Contains("-//Apple Computer//DTD PLIST 1.0//EN", saved);
			Hashtable thawed = (Hashtable)Store.Thaw(saved);
			Assert.Equal("GameRoom", thawed["loadedLevelName"]);
			Assert.Equal(7f, ((Hashtable)((Hashtable)thawed["infoController"])["variables"])["Score"]);

			// Moving to the Hub and zeroing Score first shows that the restore comes from the
			// thawed table: setting storageData loads GameRoom again, and sixty frames later it is
			// no longer loading.
			LevelLoader.get.Load("Hub");
			Do("frames 60");
			InfoController.get.SetVariable("Score", 0);
			GameController.get.storageData = thawed;
			Do("frames 60");
			Assert.Equal("GameRoom", Application.loadedLevelName);
			Assert.False(GameController.get.isLoading);
			Assert.Equal("FindTheKey", GameController.get.currentMissionName);
			Assert.Single(Object.FindObjectsOfType<Light>());
			Assert.Equal(7f, InfoController.get.GetVariable<float>("Score"));
			Assert.True(InfoController.get.IsVariableSet("Inventory_Key"));
			// The picked Key stays out of the restored scene, while the Lamp, never touched, is
			// back.
			Assert.Null(GameObject.Find("Key"));
			Assert.NotNull(GameObject.Find("Lamp"));

			// An unknown tag makes Thaw return null and log the tag instead of throwing.
			Assert.Null(Store.Thaw("<plist version=\"1.0\"><savegame/></plist>"));
			Assert.Contains("Unknown tag: savegame", Log);

			// A component is saved as its path; doubles and decimals saved in a Danish culture
			Renderer chest = GameObject.Find("Chest").GetComponent<Renderer>();
			CultureInfo culture = CultureInfo.CurrentCulture;
			// Danish writes numbers with a decimal comma, so the round trip shows that doubles and
			// decimals come back equal under that culture. The component comes back as the same
			// Renderer, found again by its path.
			CultureInfo.CurrentCulture = new CultureInfo("da-DK");
			try {
				ArrayList things = (ArrayList)Store.Thaw(Store.Freeze(new ArrayList { chest, 2.5, 1.5m }));
				Assert.Equal(new object[] { chest, 2.5, 1.5m }, things.ToArray());
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void SpawnedMissionBringsItsPrefabsKeepsPickedItemsGoneAndHearsTheDebriefSignal() {
			Start("GameRoom");
			Do("frames 3");
			Assert.Equal("FindTheKey", GameController.get.currentMissionName);
			// The mission's prefabs are spawned as clones under the mission's own clone, and
			// Screen lists the coin at the point clicked next.
			Assert.NotNull(GameObject.Find("FindTheKey(Clone)/Torch(Clone)"));
			Assert.Contains("(object) Coin(Clone)  at 616 176", Screen);
			Do("clickat 616 176", "frames 8");
			Assert.True(InfoController.get.IsVariableSet("Inventory_Coin"));

			// On a reload the torch and the Key come back, but the coin picked before does not.
			LevelLoader.get.Load("GameRoom");
			Do("frames 60");
			Assert.NotNull(GameObject.Find("Torch(Clone)"));
			Assert.NotNull(GameObject.Find("Key"));
			Assert.Null(GameObject.Find("Coin(Clone)"));
			GameController.get.SendSignal("_ShowDebrief");
			Assert.Contains("GOTO DEBRIEF", Log);

			// An unknown mission name is logged and the load still finishes.
			GameController.get.spawnMissionName = "NoSuchMission";
			LevelLoader.get.Load("GameRoom");
			Do("frames 60");
			Assert.Contains("No mission named NoSuchMission found in mission controller", Log);

			// A mission slot left empty
			MissionController.get.missions = new[] { null, MissionController.get.missions[0] };
			Mission spawned = MissionController.get.currentMission;
			GameController.get.spawnMissionName = "FindTheKey";
			LevelLoader.get.Load(Scene.GameRoom);
			Do("frames 60");
			Assert.NotSame(spawned, MissionController.get.currentMission);

			// Scene.MainMenu loads the TitleScreen scene.
			LevelLoader.get.Load(Scene.MainMenu);
			Do("frames 40");
			Assert.Equal("TitleScreen", Application.loadedLevelName);
		}

		[Fact]
		public void OptionsApplyRebindSwappingConflictsFollowModifiersAndRoundTripThroughStore() {
			Start("GameRoom");
			// The finally block applies this fresh set, so the resolution, quality and bindings
			// set here don't carry over to other tests.
			Options.OptionsSet original = new Options.OptionsSet();
			try {
				Options.softwareCursor = false;
				Assert.False(Options.softwareCursor);
				Do("frames 2");
				// With the software cursor off, no cursor texture is drawn.
				Assert.DoesNotContain("Cursors/normal", Screen);

				Options.ResetShadow();
				Options.OptionsSet set = Options.shadow;
				set.resolution = new Resolution { width = 800, height = 600, refreshRate = 60 };
				set.qualityLevel = 1;
				// Pause takes i, which Inventory had, so Inventory gets Pause's old p: a clash
				// swaps the two keys instead of leaving both actions on one key.
				set.keyBindings.ChangeKeyBinding("Pause", "i", false, false, false);
				Assert.Equal("p", set.keyBindings["Inventory"].binding);
				// Changes in the shadow set count as pending until they are applied and the shadow
				// is reset.
				Assert.True(Options.hasChanges);
				Options.Apply(set);
				Options.ResetShadow();
				Assert.False(Options.hasChanges);
				Assert.Equal(800, UnityEngine.Screen.width);
				Assert.Equal(1, QualitySettings.GetQualityLevel());

				Do("key P");
				Assert.True(Options.GetKey("Inventory"));
				Assert.False(Options.GetKey("Pause"));
				// S alone does not fire QuickSave but LeftControl+S does, so the binding needs its
				// modifier. An action with no binding reads false and is logged.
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
				// Loading the saved data brings back the cursor setting and the bindings. It also
				// drops the reset and the unapplied change to o, so P fires Inventory again and
				// nothing is pending.
				Options.get.storageData = (Hashtable)Store.Thaw(saved);
				Assert.False(Options.softwareCursor);
				Assert.False(Options.hasChanges);
				Do("key P");
				Assert.True(Options.GetKey("Inventory"));
				// Only after Apply does the new key 1 fire Inventory.
				Options.shadow.keyBindings.ChangeKeyBinding("Inventory", "1", false, false, false);
				Options.Apply(Options.shadow);
				Do("key 1");
				Assert.True(Options.GetKey("Inventory"));
			} finally {
				Options.Apply(original);
			}
		}

		[Fact]
		public void MouseRoutesSingleDoubleAndHeldClicksToItemsInReachBehindNoBlockingGlass() {
			Start("GameRoom");
			// A single click waits 0.15 s for a second one; the double and the hold timings are the wall clock's
			Do("frames 3", "clickat 364 236", "frames 2");
			Assert.NotNull(GameObject.Find("Key"));
			Do("frames 4");
			Assert.Null(GameObject.Find("Key"));
			Assert.True(InfoController.get.IsVariableSet("Inventory_Key"));

			// From the starting position neither the Lamp nor the Vase is taken. The Lamp goes
			// only after the player moves near it and double-clicks. The Vase goes only once the
			// player has moved and the Window is off, with a press held for 80 ms.
			Do("clickat 512 411", "frames 8", "clickat 734 329", "frames 8");
			Assert.NotNull(GameObject.Find("Vase"));
			Assert.NotNull(GameObject.Find("Lamp"));

			Transform player = GameObject.Find("Player").transform;
			player.position = new Vector3(4, -1, 11);
			// The 300 ms sleeps let the last click's wall-clock timing run out, so the next clicks
			// are not paired with it.
			Thread.Sleep(300);
			Do("clickat 734 329", "clickat 734 329");
			Assert.Null(GameObject.Find("Lamp"));

			player.position = new Vector3(0, -1, 4);
			GameObject.Find("Window").SetActive(false);
			Thread.Sleep(300);
			Do("mouse 512 411", "down");
			Thread.Sleep(80);
			Do("frames 2");
			Assert.Null(GameObject.Find("Vase"));
			Do("up");

			InventoryController.get.selectedItem = InventoryController.get["Key"];
			// A one-frame press of mouse button 1 clears the selected item.
			Input.Press(1);
			Do("frames 1");
			Input.Release(1);
			Assert.Null(InventoryController.get.selectedItem);
		}

		[Fact]
		public void SelectedItemUsedOnASceneItemRunsTheInteractionsEffects() {
			Start("GameRoom");
			string heard = string.Empty;
			Do("frames 3", "clickat 364 236", "frames 8");
			GameController.get.signalEvent += s => heard += s;
			InventoryItem key = InventoryController.get["Key"];
			Assert.True(key.unlocked);

			InventoryController.get.selectedItem = key;
			// Used on the Lamp, the Key does nothing: it stays selected and no signal comes. On
			// the Chest the interaction sends ChestOpened, adds the Coin, uses up the Key and
			// clears the selection, while the Chest stays in the scene.
			Do("clickat 734 329", "frames 8");
			Assert.Same(key, InventoryController.get.selectedItem);
			Assert.Equal(string.Empty, heard);

			Do("clickat 689 236", "frames 8");
			Assert.Null(InventoryController.get.selectedItem);
			Assert.Equal("ChestOpened", heard);
			Assert.True(InfoController.get.IsVariableSet("Inventory_Coin"));
			Assert.False(key.unlocked);
			Assert.NotNull(GameObject.Find("Chest"));
		}

		[Fact]
		public void ChestLightsUpAndShowsItsTooltipUnderTheMouseUnlessTheGuiWaitsForTheUser() {
			Start("GameRoom");
			Material material = GameObject.Find("Chest").GetComponent<Renderer>().material;
			material.color = Color.red;
			Do("frames 2", "mouse 689 236", "frames 1");
			// Hovering sets the colour to (2,2,2,1) and shows the tooltip; leaving puts back the
			// red set before.
			Assert.Equal(new Color(2, 2, 2, 1), material.color);
			Assert.Contains(GUI.Controls, c => c.text == "An old chest with a lock" && c.style == "tooltip");
			Do("mouse 100 100", "frames 1");
			Assert.Equal(Color.red, material.color);
			Assert.DoesNotContain("An old chest", Screen);

			// While a notification waits for the user, hovering the Chest shows no tooltip.
			GUIController.get.ShowNotification("Paused");
			Do("mouse 689 236", "frames 2");
			Assert.Contains("\"Paused\"", Screen);
			Assert.DoesNotContain("An old chest", Screen);
		}

		/// <summary>
		/// A small Timeline whose ChangeState only records the state, so currentState shows where
		/// each signal left it.
		/// </summary>
		class Door : Timeline {
			protected override void ChangeState(string state) { currentState = state; }
		}

		[Fact]
		public void TimelineKeepsItsStatesAndSignalsMoveItToKnownOnes() {
			Start("GameRoom");
			Door door = new GameObject("Door").AddComponent<Door>();
			door.transform.position = new Vector3(1, 0, 5);
			door.AddState("Open");
			door.AddState("Closed");
			// A name already there is logged and ignored, which leaves two states. The first
			// action of a state holds the door's position at the time the state was added.
			door.AddState("Open");
			Assert.Contains("Door already contains a state named Open", Log);
			Assert.Equal(2, door.states.Length);
			TimelineInitComponent start = (TimelineInitComponent)door.GetState("Open").actions[0];
			Assert.Equal(new Vector3(1, 0, 5), start.position);

			door.Signal("Open");
			// A signal with no matching state leaves the current state as it is.
			door.Signal("Ajar");
			Assert.Equal("Open", door.currentState);
			door.Signal("Closed");

			door.DeleteState("Open");
			Assert.False(door.HasState("Open"));
			Assert.Equal(new[] { "Closed" }, System.Array.ConvertAll(door.states, st => st.name));
			// Deleting the state destroys its start component, so the Unity object tests false.
			// After that a signal to the deleted name leaves Closed, and a second delete is
			// logged.
			Assert.False(start);
			door.Signal("Open");
			Assert.Equal("Closed", door.currentState);
			door.DeleteState("Open");
			Assert.Contains("Door doesn't contain a state named Open", Log);
		}
	}
}
