// Stand-in for the Unity player loop: the host (host/) and the tests drive it frame by frame. It keeps the scene's
// objects, calls the messages by name (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnLevelWasLoaded, ...),
// steps coroutines and invokes, destroys objects, sends mouse and trigger messages and loads levels from the
// host's scene list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Internal {
	public static class Engine {
		/// <summary>
		/// Each frame advances time by a fixed 1/30 of a second here, unlike Unity, where deltaTime
		/// follows how long the real frame took.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static bool creatingAsset, loadingScene;
		public static readonly List<string> Log = new List<string>();
		public static bool QuitRequested;
		public static bool Echo = true;

		/// <summary>The scenes the game can load by name or index, in build order.</summary>
		public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
		public static int LoadedLevel = -1;
		public static string LoadedLevelName = string.Empty;
		static object pendingLoad;
		static readonly List<Action> deferred = new List<Action>();

		/// <summary>Runs an action at the start of the next frame (messages the engine sends after a call returns).</summary>
		public static void Defer(Action action) { deferred.Add(action); }

		public class Invocation { public string method; public float time; }

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static IEnumerable<GameObject> Live() { return objects.Where(o => !o.destroyed).ToList(); }
		public static IEnumerable<GameObject> Objects { get { return Live(); } }

		/// <summary>Destroys every object and forgets all state, for a new run in the same process.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToList()) if (!go.destroyed) Kill(go);
			objects.Clear(); pendingAwake.Clear(); doomed.Clear(); Log.Clear();
			pendingLoad = null; QuitRequested = false; deferred.Clear(); Network.Reset(); LoadedLevel = -1; LoadedLevelName = string.Empty;
			Time.Reset(); Input.Reset(); GUI.Reset(); Resources.Reset(); Physics.Reset(); PlayerPrefs.Reset();
			AudioListener.volume = 1; Random.seed = 0;
		}

		// The game's worker threads log too
		internal static void Write(string line) {
			lock (Log) Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}

		/// <summary>Builds objects the way a loaded scene is built: Awake and OnEnable run once everything is made.</summary>
		public static void Build(Action build) {
			bool was = loadingScene;
			loadingScene = true;
			try { build(); } finally { loadingScene = was; }
			if (!was) AwakePending();
		}

		static void AwakePending() {
			List<Behaviour> list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (Behaviour b in list) Wake(b);
		}

		internal static void ComponentAdded(Component c) {
			Behaviour b = c as Behaviour;
			if (b == null || c.owner.isAsset) return;
			if (loadingScene) pendingAwake.Add(b);
			else Wake(b);
		}

		static void Wake(Behaviour b) {
			if (b.destroyed || b.awoken || !b.owner.activeInHierarchy) return;
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabled && !b.destroyed && b.owner.activeInHierarchy) Send(b, "OnEnable");
		}

		internal static void Activate(GameObject go) {
			foreach (Behaviour b in go.Behaviours(true)) {
				if (!b.owner.activeInHierarchy) continue;
				if (!b.awoken) Wake(b);
				else if (b.enabled) Send(b, "OnEnable");
			}
		}

		// ---------------------------------------------------------------- messages

		internal static MethodInfo FindMethod(Type type, string name, int args) {
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
				if (m == null && args > 0) m = FindMethod(type, name, 0);
				methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls a message on a behaviour when it has a method of that name; exceptions are logged, as the engine does.</summary>
		public static object Send(Behaviour b, string method, params object[] args) {
			MethodInfo m = FindMethod(b.GetType(), method, args.Length);
			if (m == null) return null;
			object result = Call(b, m, m.GetParameters().Length == 0 ? null : args);
			if (result is IEnumerator && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, (IEnumerator)result, method);
			return result;
		}

		internal static object Call(object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException);
			}
			return null;
		}

		public static void LogException(Exception e) {
			string trace = string.Join("\n", (e.StackTrace ?? string.Empty).Split('\n').Where(l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub_")));
			Write(e.GetType().Name + ": " + e.Message + "\n" + trace.TrimEnd());
		}

		internal static Type FindType(string name) {
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			return null;
		}

		static List<Behaviour> Running() {
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in objects.ToList())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToList())
						if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed) list.Add((Behaviour)c);
			return list;
		}

		public static void SendToAll(string method, params object[] args) {
			foreach (Behaviour b in Running()) if (!b.destroyed && b.isActiveAndEnabled) Send(b, method, args);
		}

		// ---------------------------------------------------------------- the frame

		/// <summary>Runs one frame of the game.</summary>
		public static void Frame() {
			Time.Advance();
			foreach (Action a in deferred.ToList()) { deferred.Remove(a); try { a(); } catch (Exception e) { LogException(e); } }
			Input.BeginFrame();
			Physics.SendMouseMessages();
			Physics.SendTriggerMessages();
			foreach (Behaviour b in Running())
				if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
			foreach (Behaviour b in Running()) if (!b.destroyed && b.isActiveAndEnabled && b.started) Send(b, "Update");
			StepCoroutines();
			RunInvokes();
			Network.Pump();
			foreach (Behaviour b in Running()) if (!b.destroyed && b.isActiveAndEnabled && b.started) Send(b, "LateUpdate");
			DestroyDue();
			foreach (Camera cam in Camera.allCameras) foreach (Behaviour b in cam.gameObject.Behaviours(false)) if (b.isActiveAndEnabled) Send(b, "OnPostRender");
			GUI.RunPasses(Running().Where(b => FindMethod(b.GetType(), "OnGUI", 0) != null).ToList());
			DestroyDue(); // what OnGUI destroyed is gone at the end of the frame too, before a level loads
			if (pendingLoad != null) DoLoad();
			Input.EndFrame();
		}

		// ---------------------------------------------------------------- coroutines and invokes

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			if (routine == null) { c.done = true; return c; }
			if (owner.owner == null || !owner.owner.activeInHierarchy || owner.owner.isAsset) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			owner.routines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c) {
			c.steppedFrame = Time.frameCount;
			try {
				if (!c.routine.MoveNext()) { c.Stop(); return; }
			} catch (Exception e) {
				LogException(e);
				c.Stop();
				return;
			}
			object y = c.routine.Current;
			if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator) y = StartCoroutine(c.owner, (IEnumerator)y, null);
			c.waitingFor = y;
		}

		static bool Ready(Coroutine c) {
			object w = c.waitingFor;
			if (w is WaitForSeconds) return Time.time >= c.resumeTime;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			// Any yield not matched above resumes at the next frame's coroutine step, after
			// Update. Unity resumes WaitForEndOfFrame at the end of the same frame instead.
			return true;
		}

		static void StepCoroutines() {
			foreach (GameObject go in objects.ToList()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					foreach (Coroutine c in mb.routines.ToList())
						if (!c.done && c.steppedFrame != Time.frameCount && Ready(c)) Step(c);
			}
		}

		static void RunInvokes() {
			foreach (GameObject go in objects.ToList()) {
				if (go.destroyed) continue;
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					foreach (Invocation i in mb.invokes.ToList())
						if (Time.time >= i.time && mb.invokes.Remove(i) && !mb.destroyed) Send(mb, i.method);
			}
		}

		// ---------------------------------------------------------------- destruction

		internal static void Destroy(Object o, float delay, bool now) {
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (now) Kill(o);
			else doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		}

		static void DestroyDue() {
			foreach (KeyValuePair<Object, float> d in doomed.ToList())
				if (Time.time >= d.Value) { doomed.Remove(d); Kill(d.Key); }
		}

		static void Kill(Object o) {
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			// Destroying a Transform destroys its whole game object in this stub. Unity refuses to
			// destroy a Transform component and logs an error.
			if (comp is Transform) go = comp.gameObject;
			if (go != null) {
				List<Transform> all = go.transform.AllChildren().ToList();
				foreach (Transform t in all) foreach (Behaviour b in t.gameObject.Behaviours(false)) Retire(b);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				foreach (Transform t in all) {
					t.gameObject.destroyed = true;
					foreach (Component c in t.gameObject.components) c.destroyed = true;
				}
			} else if (comp != null) {
				if (comp is Behaviour) Retire((Behaviour)comp);
				comp.destroyed = true;
				comp.owner.components.Remove(comp);
			} else {
				o.destroyed = true;
			}
		}

		static void Retire(Behaviour b) {
			if (b.destroyed) return;
			if (b.awoken && b.isActiveAndEnabled) Send(b, "OnDisable");
			if (b.awoken) Send(b, "OnDestroy");
			if (b is MonoBehaviour) { ((MonoBehaviour)b).StopAllCoroutines(); ((MonoBehaviour)b).invokes.Clear(); }
		}

		// ---------------------------------------------------------------- levels

		internal static void RequestLoad(object level) { pendingLoad = level; }

		/// <summary>Loads a level of the scene list now (the host's start, and Application.LoadLevel at the end of its frame).</summary>
		public static void LoadLevel(object level) {
			pendingLoad = level;
			DoLoad();
		}

		static void DoLoad() {
			object level = pendingLoad;
			pendingLoad = null;
			int index = level is int ? (int)level : Scenes.FindIndex(s => s.Key == (string)level);
			if (index < 0 || index >= Scenes.Count) {
				Debug.LogError("Level '" + level + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToList())
				if (!go.destroyed && go.transform.parent == null && !go.keep) Kill(go);
			objects.RemoveAll(g => g.destroyed);
			doomed.RemoveAll(d => d.Key.destroyed);
			LoadedLevel = index;
			LoadedLevelName = Scenes[index].Key;
			Network.SceneLoaded();
			Build(Scenes[index].Value);
			SendToAll("OnLevelWasLoaded", index);
		}

		/// <summary>Ends the run: OnApplicationQuit to every object.</summary>
		public static void Quit() {
			SendToAll("OnApplicationQuit");
			QuitRequested = true;
		}
	}
}
