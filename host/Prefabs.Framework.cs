using UnityEngine;

namespace Host {
	// The framework's prefabs: the inventory's items, the missions, the options' default keys and the shared styles.
	public static partial class Prefabs {
		static partial void Framework() {
			Resources.Prefabs["Standard/EditMode/InventoryController"] = go => {
				InventoryController inventory = go.AddComponent<InventoryController>();
				inventory._items = new[] { Item("Key"), Item("Lamp"), Item("Vase"), Item("Coin") };
				// The key opens the chest: the coin in it goes to the inventory, the key stays in the lock
				BaseItem.Interaction open = inventory._items[0].CreateNewInteraction();
				open.itemName = "Chest";
				open.effects = new[] { "Coin", "ChestOpened" };
				open.effectsType = new[] { BaseItem.Interaction.EffectType.VARIABLE, BaseItem.Interaction.EffectType.SIGNAL };
				open.destroyOther = false;
			};
			Resources.Prefabs["Standard/EditMode/MissionController"] = go => {
				// One mission: a torch that follows the player everywhere, and a coin lying in the game room
				GameObject template = new GameObject("FindTheKey");
				template.transform.parent = go.transform;
				Mission mission = template.AddComponent<Mission>();
				mission.missionName = "FindTheKey";
				mission.startScene = Scene.GameRoom;
				mission.globalPrefabs = new[] { new GameObject("Torch", typeof(Light)) };
				GameObject coin = new GameObject("Coin");
				coin.transform.position = new Vector3(0.5f, -1, 3.2f);
				InventorySceneItem item = coin.AddComponent<InventorySceneItem>();
				item._name = "Coin";
				item.canBePickedUp = true;
				coin.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
				mission.scenePrefabs = new[] { new Mission.ScenePrefabCollection { scene = Scene.GameRoom, prefabs = new[] { coin } } };
				go.AddComponent<MissionController>().missions = new[] { mission };
			};
			Resources.Prefabs["Standard/EditMode/Options"] = go => {
				Options options = go.AddComponent<Options>();
				options.defaultKeyBindings = new[] { Key("Inventory", "i", false), Key("Pause", "p", false), Key("QuickSave", "s", true) };
			};
			Resources.Prefabs["Standard/EditMode/Styles"] = go => go.AddComponent<Styles>().tooltip = new GUIStyle { name = "tooltip" };
			// The scene's in-game GUI, which GameController.ClearScene lets go of
			Resources.Prefabs["Standard/InScene/InGameGUI"] = go => go.AddComponent<InGameGUI>();
		}

		static InventoryItem Item(string name) {
			return new InventoryItem { name = name, image = Scenes.Art("Standard/Items/" + name) };
		}

		static KeyBindingSet.KeyBinding Key(string name, string binding, bool ctrl) {
			return new KeyBindingSet.KeyBinding { name = name, binding = binding, ctrl = ctrl };
		}
	}
}
