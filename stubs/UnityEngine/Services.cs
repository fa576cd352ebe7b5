// Stand-in for Unity's static services: Application, Screen, Time, Input, Debug, PlayerPrefs, QualitySettings.
// Time runs in fixed steps and Input is fed by the host, so runs repeat; PlayerPrefs live in a file in the working folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Internal;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer
	}

	public static class Application {
		/// <summary>The one platform the stand-in reports (see the README): the web player, where the game's stats logging posts.</summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsWebPlayer;
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// This stub gives the working folder. Unity gives the location of the game's own data.
		/// </summary>
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
		public static int loadedLevel { get { return Engine.LoadedLevel; } }
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		public static int levelCount { get { return Engine.Scenes.Count; } }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void Quit() { Engine.Quit(); }
		// The web page around the web player: what the game asks of it is written to the log.
		public static void ExternalEval(string script) { Debug.Log("[page] eval: " + script); }
		public static void ExternalCall(string function, params object[] args) { Debug.Log("[page] call: " + function + "(" + string.Join(", ", args) + ")"); }
	}

	public static class Screen {
		public static int width = 1024, height = 768;
		public static bool showCursor = true, fullScreen;
		public static Resolution[] resolutions = {
			new Resolution { width = 800, height = 600, refreshRate = 60 }, new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1280, height = 1024, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 }
		};
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		/// <summary>
		/// The refresh rate argument is ignored here, and currentResolution always reports 60,
		/// whatever Unity would use.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int refreshRate) { SetResolution(w, h, full); }
	}

	public static class Time {
		public static float time, deltaTime, realtimeSinceStartup, unscaledDeltaTime, timeSinceLevelLoad;
		public static float timeScale = 1;
		public static int frameCount;
		internal static void Advance() {
			frameCount++;
			unscaledDeltaTime = Engine.FrameTime;
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			// realtimeSinceStartup counts fixed steps of 1/30 of a second here, not wall-clock
			// time as in Unity.
			realtimeSinceStartup += Engine.FrameTime;
		}
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = unscaledDeltaTime = timeSinceLevelLoad = 0; timeScale = 1; frameCount = 0; }
	}

	public enum KeyCode {
		None, Backspace, Tab, Clear, Return, Pause, Escape, Space, Exclaim, DoubleQuote, Hash, Dollar, Ampersand, Quote, LeftParen, RightParen,
		Asterisk, Plus, Comma, Minus, Period, Slash, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon,
		Semicolon, Less, Equals, Greater, Question, At, LeftBracket, Backslash, RightBracket, Caret, Underscore, BackQuote,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply,
		KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals, UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15, Numlock, CapsLock, ScrollLock, RightShift, LeftShift, RightControl,
		LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr, Help, Print, SysReq, Break, Menu,
		Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input {
		internal static Vector3 mousePositionValue = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		static Vector3 lastMouse;
		static readonly bool[] buttons = new bool[3], down = new bool[3], up = new bool[3];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		static readonly List<KeyValuePair<int, bool>> pendingButtons = new List<KeyValuePair<int, bool>>();
		static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
		static readonly List<KeyCode> releaseNext = new List<KeyCode>();

		public static Vector3 mousePosition { get { return mousePositionValue; } }
		internal static Vector2 GuiMouse { get { return new Vector2(mousePositionValue.x, Screen.height - mousePositionValue.y); } }

		public static bool GetMouseButton(int b) { return buttons[b]; }
		public static bool GetMouseButtonDown(int b) { return down[b]; }
		public static bool GetMouseButtonUp(int b) { return up[b]; }
		public static bool GetKey(KeyCode k) { return keys.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return keysUp.Contains(k); }
		public static bool GetKey(string name) { return keys.Contains(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return keysDown.Contains(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return keysUp.Contains(KeyFromName(name)); }
		public static float GetAxis(string name) {
			switch (name) {
				case "Mouse X": return (mousePositionValue.x - lastMouse.x) * 0.1f;
				case "Mouse Y": return (mousePositionValue.y - lastMouse.y) * 0.1f;
				// Horizontal and Vertical jump straight between -1, 0 and 1 in this stub. Unity's
				// GetAxis eases toward those values using the axis sensitivity and gravity.
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
				// The scroll wheel always reads 0 here, where Unity reports the wheel's movement.
				case "Mouse ScrollWheel": return 0;
			}
			throw new ArgumentException("Input Axis " + name + " is not setup.");
		}

		// Unity's key names ("a", "1", "left shift", "up", "f1", ...) for a key code, and back.
		public static string KeyName(KeyCode k) {
			string s = k.ToString();
			if (s.StartsWith("Alpha")) return s.Substring(5);
			if (s.StartsWith("Keypad") && s.Length == 7) return "[" + s.Substring(6) + "]";
			if (s.EndsWith("Arrow")) return s.Substring(0, s.Length - 5).ToLower();
			s = s.Replace("Control", "Ctrl");
			StringBuilder b = new StringBuilder();
			foreach (char c in s) { if (char.IsUpper(c) && b.Length > 0) b.Append(' '); b.Append(char.ToLower(c)); }
			return b.ToString();
		}
		public static KeyCode KeyFromName(string name) {
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				if (KeyName(k) == name) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// ------------------------------------------------ fed by the host
		public static void MoveMouse(float x, float y) { mousePositionValue = new Vector3(x, y, 0); }
		public static void Press(int button) { pendingButtons.Add(new KeyValuePair<int, bool>(button, true)); }
		public static void Release(int button) { pendingButtons.Add(new KeyValuePair<int, bool>(button, false)); }
		/// <summary>Holds the key down for the next frame; it comes up on the frame after.</summary>
		public static void PressKey(KeyCode k) { pendingKeys.Add(k); }

		internal static void BeginFrame() {
			foreach (KeyCode k in releaseNext) { keys.Remove(k); keysUp.Add(k); GUI.QueueEvent(new Event { type = EventType.KeyUp, keyCode = k, screenMouse = GuiMouse }); }
			releaseNext.Clear();
			foreach (KeyCode k in pendingKeys) {
				keys.Add(k); keysDown.Add(k); releaseNext.Add(k);
				GUI.QueueEvent(new Event { type = EventType.KeyDown, keyCode = k, screenMouse = GuiMouse, shift = GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift), control = GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl), alt = GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt) });
			}
			pendingKeys.Clear();
			foreach (KeyValuePair<int, bool> p in pendingButtons) {
				if (p.Value) { buttons[p.Key] = true; down[p.Key] = true; }
				else { buttons[p.Key] = false; up[p.Key] = true; }
				GUI.QueueEvent(new Event { type = p.Value ? EventType.MouseDown : EventType.MouseUp, button = p.Key, screenMouse = GuiMouse });
			}
			pendingButtons.Clear();
		}
		internal static void EndFrame() {
			for (int i = 0; i < 3; i++) down[i] = up[i] = false;
			keysDown.Clear(); keysUp.Clear();
			lastMouse = mousePositionValue;
		}
		internal static void Reset() {
			for (int i = 0; i < 3; i++) buttons[i] = down[i] = up[i] = false;
			keys.Clear(); keysDown.Clear(); keysUp.Clear(); pendingButtons.Clear(); pendingKeys.Clear(); releaseNext.Clear();
			mousePositionValue = lastMouse = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		}
	}

	public static class Debug {
		public static void Log(object message) { Engine.Write(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Engine.Write("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Engine.Write("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Engine.LogException(e); }
		public static void LogException(Exception e, Object context) { Engine.LogException(e); }
		/// <summary>
		/// The DrawLine overloads and Break do nothing in this stub. Unity draws the lines in the
		/// Scene view, and Break pauses the editor.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
		public static void Break() { }
		static string Text(object m) { return m == null ? "Null" : m.ToString(); }
	}

	/// <summary>Kept in a file in the working folder ("PlayerPrefs.txt"), so that progress lasts from one run to the next.</summary>
	public static class PlayerPrefs {
		public static string FilePath = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) {
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) { i++; b.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); } else b.Append(s[i]);
			}
			return b.ToString();
		}
		/// <summary>
		/// Every set rewrites the whole file at once. Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value))); }
		internal static void Reset() { values = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue) {
			string v; float f;
			return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public static class QualitySettings {
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		/// <summary>
		/// The level is only stored, clamped into the range of names, and applyExpensiveChanges is
		/// ignored. Unity applies the chosen quality settings.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}
}
