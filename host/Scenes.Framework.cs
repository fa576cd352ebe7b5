using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host {
	// The framework's test room (Scene.GameRoom): a player, items to pick up and use, a chest that lights up and
	// tells what it is under the mouse, and a vase behind a window that blocks the cursor.
	public static partial class Scenes {
		static partial void FrameworkScenes(List<KeyValuePair<string, Action>> scenes) {
			scenes.Add(new KeyValuePair<string, Action>("GameRoom", GameRoom));
		}

		static void GameRoom() {
			CameraRig();
			new GameObject("GameController").AddComponent<GameController>().spawnMissionName = "FindTheKey";
			GameObject player = new GameObject("Player", typeof(CapsuleCollider));
			player.tag = "Player";
			player.layer = 10;
			player.transform.position = new Vector3(0, -1, 4);
			Item("Key", new Vector3(-1, -1, 4.5f), true);
			Item("Lamp", new Vector3(4, -1, 12), true);
			GameObject chest = Item("Chest", new Vector3(1.2f, -1, 4.5f), false);
			chest.AddComponent<MeshRenderer>();
			chest.AddComponent<HighlightOnMouseOver>();
			chest.AddComponent<TooltipOnMouseOver>().tooltipString = "chestTooltip";
			Item("Vase", new Vector3(0, 0.2f, 4.9f), true);
			GameObject window = new GameObject("Window", typeof(BoxCollider));
			window.tag = "BlockCursor";
			window.transform.position = new Vector3(0, 0.2f, 4.55f);
			window.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.05f);
		}

		/// <summary>A scene item of that name: a half-metre box on the clickable layer.</summary>
		public static GameObject Item(string name, Vector3 position, bool canBePickedUp) {
			GameObject go = new GameObject(name);
			go.transform.position = position;
			InventorySceneItem item = go.AddComponent<InventorySceneItem>();
			item._name = name;
			item.canBePickedUp = canBePickedUp;
			go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
			return go;
		}
	}
}
