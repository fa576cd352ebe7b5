using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Internal;

namespace Host {
	/// <summary>
	/// The scenes of the build, in build order: each method makes the scene's objects with the game's components and
	/// the values the Unity inspector would hold. Art is blank.
	/// </summary>
	public static partial class Scenes {
		static readonly List<KeyValuePair<string, Action>> list = new List<KeyValuePair<string, Action>> {
			new KeyValuePair<string, Action>("TitleScreen", TitleScreen),
			new KeyValuePair<string, Action>("Hub", Hub),
		};

		// Each part of the game adds its scenes in its own file (Scenes.<Part>.cs)
		static partial void FrameworkScenes(List<KeyValuePair<string, Action>> scenes);
		static partial void MediaScenes(List<KeyValuePair<string, Action>> scenes);
		static partial void TheatreScenes(List<KeyValuePair<string, Action>> scenes);
		static partial void VillageScenes(List<KeyValuePair<string, Action>> scenes);

		static List<KeyValuePair<string, Action>> All() {
			List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>(list);
			FrameworkScenes(scenes);
			MediaScenes(scenes);
			TheatreScenes(scenes);
			VillageScenes(scenes);
			return scenes;
		}

		public static IEnumerable<string> Names { get { return All().Select(s => s.Key); } }

		public static void Register() {
			Engine.Scenes.Clear();
			Engine.Scenes.AddRange(All());
		}

		/// <summary>Level 0: Initialize loads level 1 through the LevelLoader.</summary>
		static void TitleScreen() {
			CameraRig();
			new GameObject("Initialize", typeof(Initialize));
		}

		/// <summary>The main camera with its CameraController and the black camera under it, as every scene has.</summary>
		public static GameObject CameraRig() {
			GameObject go = new GameObject("Main Camera");
			go.tag = "MainCamera";
			Camera camera = go.AddComponent<Camera>();
			go.AddComponent<AudioListener>();
			GameObject black = new GameObject("BlackCamera");
			black.transform.parent = go.transform;
			Camera blackCamera = black.AddComponent<Camera>();
			blackCamera.depth = -1;
			CameraController controller = go.AddComponent<CameraController>();
			controller.blackCamera = blackCamera;
			controller._perspectiveCameras = new[] { camera };
			controller.aspectMode = AspectMode.NORMAL;
			MouseController mouse = go.AddComponent<MouseController>();
			mouse.normalCursor = Cursor(go, "normal");
			mouse.talkCursor = Cursor(go, "talk");
			mouse.walkCursor = Cursor(go, "walk");
			mouse.unavailableCursor = Cursor(go, "unavailable");
			mouse.loadingCursor = Cursor(go, "loading");
			return go;
		}

		static MouseCursor Cursor(GameObject parent, string name) {
			GameObject go = new GameObject(name + "Cursor");
			go.transform.parent = parent.transform;
			MouseCursor cursor = go.AddComponent<MouseCursor>();
			cursor.cursor = Art("Standard/Cursors/" + name);
			return cursor;
		}

		/// <summary>A blank texture named after the art's path.</summary>
		public static Texture2D Art(string path) {
			return Resources.Load(path, typeof(Texture2D)) as Texture2D;
		}
	}
}
