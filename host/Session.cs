/*
 * Drives a scripted run of the game. Start resets the engine, signs the named player in, registers
 * the scenes and prefabs, and loads the chosen scene. Run then turns each typed command into input
 * or GUI state followed by engine frames, and returns an empty string on success or a message
 * otherwise. Input and GUI hold the pending mouse, key, text and click that the next Engine.Frame
 * uses, so every command sets that state before stepping frames. Screen reports what the last
 * frame left on the GUI and in front of the main camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Internal;

namespace Host {
	/// <summary>One run of the game: starts a scene and carries out the typed commands (the host's and the tests').</summary>
	public static class Session {
		/// <summary>
		/// The most frames Click waits for a control to take the click before it reports failure.
		/// </summary>
		public const int ClickFrames = 600;

		public static void Start(string scene, string player) {
			Engine.Reset();
			SignIn.SignInService.SignInAs(player);
			Scenes.Register();
			Prefabs.Register();
			// An unknown scene name throws, listing the known scenes, before any level is loaded.
			if (!Scenes.Names.Contains(scene)) throw new ArgumentException("no scene '" + scene + "'; scenes: " + string.Join(", ", Scenes.Names));
			Engine.LoadLevel(scene);
		}

		public static string Run(string line) {
			// Splits off only the first word, so "clickat 10 20 1" gives the command "clickat" and
			// the argument "10 20 1".
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0].ToLowerInvariant()) {
				// Blank lines and a lone "#" do nothing; comment words such as "#note" are caught
				// after the switch.
				case "": case "#": return string.Empty;
				case "frames": Frames(arg.Length > 0 ? int.Parse(arg) : 1); return string.Empty;
				case "click": return Click(arg);
				case "clickat": {
					string[] xy = arg.Split(' ');
					int button = xy.Length > 2 ? int.Parse(xy[2]) : 0;
					Input.MoveMouse(float.Parse(xy[0]), float.Parse(xy[1]));
					// Each button state gets its own frame, so one frame sees the button down and
					// the next sees it up.
					Input.Press(button); Frames(1);
					Input.Release(button); Frames(1);
					return string.Empty;
				}
				case "mouse": {
					string[] xy = arg.Split(' ');
					Input.MoveMouse(float.Parse(xy[0]), float.Parse(xy[1]));
					Frames(1);
					return string.Empty;
				}
				case "down": Input.Press(0); Frames(1); return string.Empty;
				case "up": Input.Release(0); Frames(1); return string.Empty;
				case "type": GUI.PendingText = arg; return string.Empty;
				case "key":
					foreach (string k in arg.Split('+')) Input.PressKey(Key(k));
					Frames(1);
					return string.Empty;
				case "screen": return Screen();
				case "quit": Engine.Quit(); return string.Empty;
			}
			if (words[0].StartsWith("#")) return string.Empty;
			return "unknown command: " + words[0] + " (frames N, click TEXT, clickat X Y [BUTTON], mouse X Y, down, up, type TEXT, key KEY, screen, quit)";
		}

		static KeyCode Key(string name) {
			KeyCode k;
			// A name without letters, such as "1", would parse as the enum's numeric value, so it
			// goes to KeyFromName instead.
			return name.Any(char.IsLetter) && Enum.TryParse(name, true, out k) ? k : Input.KeyFromName(name);
		}

		public static void Frames(int n) {
			// Stops early once the engine has been asked to quit.
			for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
		}

		/// <summary>Clicks the control of that text, image or style name on the next frame(s) until one takes it.</summary>
		static string Click(string name) {
			GUI.PendingClick = name;
			GUI.ClickTaken = false;
			for (int i = 0; i < ClickFrames && !GUI.ClickTaken && !Engine.QuitRequested; i++) Engine.Frame();
			bool taken = GUI.ClickTaken;
			// Clears the pending click so that a later frame cannot take it after a failure.
			GUI.PendingClick = null;
			GUI.ClickTaken = false;
			if (!taken) return "nothing on the screen took the click on '" + name + "'";
			// One more frame lets the clicked control's effect show before the next command.
			Frames(1);
			return string.Empty;
		}

		/// <summary>What the last frame drew: the GUI controls, then the objects the main camera sees.</summary>
		public static string Screen() {
			StringBuilder b = new StringBuilder();
			b.AppendLine("--- " + Application.loadedLevelName + ", frame " + Time.frameCount + " ---");
			foreach (GuiControl c in GUI.Controls) b.AppendLine(c.ToString());
			Camera cam = Camera.main;
			if (cam != null) {
				foreach (GameObject go in Engine.Objects.Where(g => g.activeInHierarchy && g.GetComponent<Collider>() != null && g.GetComponent<Collider>().enabled)) {
					Vector3 p = cam.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center);
					// A positive z keeps only objects in front of the camera, and x and y must
					// fall inside the screen.
					if (p.z > 0 && p.x >= 0 && p.y >= 0 && p.x < UnityEngine.Screen.width && p.y < UnityEngine.Screen.height)
						b.AppendLine(string.Format("(object) {0}  at {1:0} {2:0}", go.name, p.x, p.y));
				}
			}
			return b.ToString().TrimEnd();
		}
	}
}
