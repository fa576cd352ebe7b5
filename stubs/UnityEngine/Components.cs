// Stand-in for Unity's built-in components. Colliders answer raycasts against their shape in world space and cameras
// project between screen and world, as the game's clicks need; renderers, lights, audio, animation and particles only
// hold their values and report them (nothing is drawn or played; a playing source stops after its clip's length).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Internal;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public Material[] sharedMaterials = { new Material((Shader)null) };
		public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; } }
		/// <summary>
		/// Returns the shared material itself, so a change made through it reaches every renderer
		/// using that material; the same holds for materials below. Unity instead gives this
		/// renderer its own copy on first access.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		/// <summary>
		/// A box at the transform's position sized by its lossy scale, not the world-space box
		/// around the rendered mesh that Unity reports.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
	public class LineRenderer : Renderer {
		public Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}
	public class ParticleSystem : Component {
		public Color startColor = Color.white;
		public bool isPlaying, loop = true;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
	public class MeshFilter : Component {
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself; Unity's mesh getter gives this filter its own copy of
		/// the shared mesh.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
	public class TextMesh : Component {
		public string text = string.Empty;
		public Color color = Color.white;
		public int fontSize;
		public Font font;
	}
	public class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1, range = 10, spotAngle = 30;
	}

	// --------------------------------------------------------------- colliders

	public class Collider : Component {
		public bool enabled = true, isTrigger;
		internal bool Live { get { return enabled && !destroyed && gameObject.live && gameObject.activeInHierarchy; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Vector3 ClosestPointOnBounds(Vector3 p) { Bounds b = bounds; return Vector3.Max(b.min, Vector3.Min(b.max, p)); }
		/// <summary>The first point where the ray meets this collider within maxDistance.</summary>
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit();
			if (!Live) return false;
			Ray local = new Ray(transform.InverseTransformPoint(ray.origin), transform.InverseTransformPoint(ray.origin + ray.direction) - transform.InverseTransformPoint(ray.origin));
			Vector3 point, normal;
			int triangle;
			if (!LocalHit(local, out point, out normal, out triangle)) return false;
			Vector3 world = transform.TransformPoint(point);
			float distance = Vector3.Dot(world - ray.origin, ray.direction);
			if (distance < 0 || distance > maxDistance) return false;
			hit.point = world; hit.normal = transform.TransformDirection(normal).normalized; hit.distance = distance;
			hit.triangleIndex = triangle; hit.hitCollider = this;
			return true;
		}
		internal virtual bool LocalHit(Ray ray, out Vector3 point, out Vector3 normal, out int triangle) {
			point = normal = Vector3.zero; triangle = -1;
			return false;
		}
		protected Bounds WorldBounds(Bounds local) {
			Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
			Vector3 e = local.extents;
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return WorldBounds(new Bounds(center, size)); } }
		internal override bool LocalHit(Ray ray, out Vector3 point, out Vector3 normal, out int triangle) {
			float d;
			point = normal = Vector3.zero; triangle = -1;
			if (!new Bounds(center, size).IntersectRay(ray, out d)) return false;
			point = ray.GetPoint(d);
			// The hit normal faces back along the ray rather than out of the struck face as in
			// Unity.
			normal = -ray.direction;
			return true;
		}
	}
	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds { get { return WorldBounds(new Bounds(center, Vector3.one * radius * 2)); } }
		internal override bool LocalHit(Ray ray, out Vector3 point, out Vector3 normal, out int triangle) {
			point = normal = Vector3.zero; triangle = -1;
			Vector3 oc = ray.origin - center;
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - radius * radius, disc = b * b - c;
			if (disc < 0) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0) t = -b + Mathf.Sqrt(disc);
			if (t < 0) return false;
			point = ray.GetPoint(t);
			normal = (point - center).normalized;
			return true;
		}
	}
	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		public override Bounds bounds { get { return WorldBounds(new Bounds(center, new Vector3(radius * 2, height, radius * 2))); } }
		internal override bool LocalHit(Ray ray, out Vector3 point, out Vector3 normal, out int triangle) {
			float d;
			point = normal = Vector3.zero; triangle = -1;
			// The capsule is tested as its bounding box, so the corners beyond its rounded ends
			// count as hits and the normal faces back along the ray, unlike Unity's true capsule
			// shape.
			if (!new Bounds(center, new Vector3(radius * 2, height, radius * 2)).IntersectRay(ray, out d)) return false;
			point = ray.GetPoint(d); normal = -ray.direction;
			return true;
		}
	}
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
		public override Bounds bounds { get { return sharedMesh == null ? base.bounds : WorldBounds(sharedMesh.bounds); } }
		// The nearest triangle the ray crosses, from either side.
		internal override bool LocalHit(Ray ray, out Vector3 point, out Vector3 normal, out int triangle) {
			point = normal = Vector3.zero; triangle = -1;
			if (sharedMesh == null) return false;
			int[] tris = sharedMesh.triangles;
			Vector3[] v = sharedMesh.vertices;
			float best = float.PositiveInfinity;
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
				Vector3 p = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-9f) continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0 || u > 1) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(ray.direction, q) / det;
				if (w < 0 || u + w > 1) continue;
				float t = Vector3.Dot(e2, q) / det;
				if (t >= 0 && t < best) { best = t; triangle = i / 3; normal = Vector3.Cross(e1, e2).normalized; }
			}
			if (triangle < 0) return false;
			point = ray.GetPoint(best);
			return true;
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0, IgnoreRaycastLayer = 1 << 2;
		static Collider hovered, pressed;
		static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		internal static void Reset() { hovered = pressed = null; touching.Clear(); }

		static IEnumerable<Collider> Colliders() { return Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.Live); }

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) {
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders().ToList()) {
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out h, distance)) hits.Add(h);
			}
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return RaycastAll(new Ray(origin, direction), distance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
			RaycastHit[] all = RaycastAll(ray, distance, layerMask);
			hit = all.OrderBy(h => h.distance).FirstOrDefault();
			return all.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hit, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(new Ray(origin, direction), out hit, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(new Ray(origin, direction), out hit); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(new Ray(origin, direction), distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(new Ray(origin, direction)); }

		// OnMouseEnter/Over/Exit/Down/Up for the collider under the mouse, as the engine sends them.
		internal static void SendMouseMessages() {
			Camera cam = Camera.main;
			Collider now = null;
			if (cam != null) {
				RaycastHit hit;
				if (Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane, DefaultRaycastLayers)) now = hit.collider;
			}
			// OnMouseDrag is never sent, unlike Unity, which sends it each frame while the button
			// stays down after an OnMouseDown.
			if (hovered != now) {
				if (hovered != null) Send(hovered, "OnMouseExit");
				hovered = now;
				if (now != null) Send(now, "OnMouseEnter");
			}
			if (now != null) Send(now, "OnMouseOver");
			if (Input.GetMouseButtonDown(0) && now != null) { pressed = now; Send(now, "OnMouseDown"); }
			if (Input.GetMouseButtonUp(0) && pressed != null) {
				Send(pressed, "OnMouseUp");
				if (pressed == now) Send(pressed, "OnMouseUpAsButton");
				pressed = null;
			}
		}

		// OnTriggerEnter/Exit when a trigger collider and another collider start or stop overlapping.
		internal static void SendTriggerMessages() {
			List<Collider> all = Colliders().ToList();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			// A pair counts as touching when their world boxes overlap, with no Rigidbody needed
			// and no OnTriggerStay sent, where Unity tests the true shapes, needs a Rigidbody on
			// one of the two and sends OnTriggerStay each physics step.
			foreach (Collider t in all.Where(c => c.isTrigger))
				foreach (Collider o in all)
					if (o != t && o.gameObject != t.gameObject && t.bounds.Intersects(o.bounds)) now.Add(new KeyValuePair<Collider, Collider>(t, o));
			foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) { Send(p.Key, "OnTriggerEnter", p.Value); Send(p.Value, "OnTriggerEnter", p.Key); }
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
				if (!p.Key.destroyed && !p.Value.destroyed) { Send(p.Key, "OnTriggerExit", p.Value); Send(p.Value, "OnTriggerExit", p.Key); }
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Send(Collider c, string message, params object[] args) {
			if (c.destroyed) return;
			foreach (Behaviour b in c.gameObject.Behaviours(false)) if (b.isActiveAndEnabled) Engine.Send(b, message, args);
		}
	}

	// --------------------------------------------------------------- camera

	public class Camera : Behaviour {
		public float fieldOfView = 60, farClipPlane = 1000, orthographicSize = 5, depth;
		public bool orthographic;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public Rect rect = new Rect(0, 0, 1, 1);
		float aspectValue = -1;

		public static Camera main { get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); } }
		public static Camera mainCamera { get { return main; } }
		public static Camera current { get { return main ?? allCameras.FirstOrDefault(); } }
		public static Camera[] allCameras { get { return Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); } }

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return aspectValue > 0 ? aspectValue : pixelWidth / Mathf.Max(pixelHeight, 1); } set { aspectValue = value; } }
		public void ResetAspect() { aspectValue = -1; }
		public void Render() { }

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Rect px = pixelRect;
			float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * local.z, halfW = halfH * aspect;
			if (Mathf.Abs(halfH) < 1e-6f) halfH = halfW = 1e-6f;
			return new Vector3(px.x + (local.x / halfW + 1) / 2 * px.width, px.y + (local.y / halfH + 1) / 2 * px.height, local.z);
		}
		public Ray ScreenPointToRay(Vector3 screen) {
			Rect px = pixelRect;
			float nx = (screen.x - px.x) / px.width * 2 - 1, ny = (screen.y - px.y) / px.height * 2 - 1;
			if (orthographic) {
				Vector3 o = transform.position + transform.rotation * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0);
				return new Ray(o, transform.forward);
			}
			float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Ray(transform.position, transform.rotation * new Vector3(nx * t * aspect, ny * t, 1));
		}
	}

	public static class Gizmos {
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}

	public static class GL {
		public const int QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadIdentity() { }
		public static void LoadPixelMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}

	// --------------------------------------------------------------- audio and animation

	public class AudioListener : Behaviour {
		public static float volume = 1;
		public static bool pause;
	}
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, panLevel = 1;
		public bool loop, mute, playOnAwake = true;
		float startedAt, pausedAt = -1;
		bool playing;
		/// <summary>Playing from the time it started until its clip's length has passed (or for ever when looping).</summary>
		public bool isPlaying {
			get {
				if (!playing || pausedAt >= 0 || clip == null) return false;
				if (!loop && Time.time - startedAt >= clip.length) playing = false;
				return playing;
			}
		}
		public float time {
			get { float t = !playing ? 0 : (pausedAt >= 0 ? pausedAt : Time.time) - startedAt; return clip == null ? 0 : loop ? Mathf.Repeat(t, clip.length) : t; }
			set { startedAt = Time.time - value; }
		}
		/// <summary>Plays from the start, or on from where it was paused.</summary>
		public void Play() { if (pausedAt >= 0) UnPause(); else { startedAt = Time.time; playing = true; } }
		/// <summary>
		/// The delay is ignored and playback starts at once, while Unity holds back the start by
		/// that delay.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; pausedAt = -1; }
		public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.time; }
		public void UnPause() { if (pausedAt >= 0) { startedAt += Time.time - pausedAt; pausedAt = -1; } }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Debug.Log("[audio] " + name + " plays " + c.name); }
	}

	public class AnimationState {
		public string name;
		public AnimationClip clip;
		public float speed = 1, time, weight, length;
		public bool enabled;
		public WrapMode wrapMode;
	}
	public enum PlayMode { StopSameLayer, StopAll }
	public class Animation : Behaviour, IEnumerable<AnimationState> {
		public AnimationClip clip;
		public WrapMode wrapMode;
		public List<AnimationClip> clips = new List<AnimationClip>();
		string playing;
		float playedAt;
		/// <summary>
		/// Builds a new state on each call, so setting its speed, time or weight changes nothing;
		/// Unity returns the same live state that drives playback.
		/// </summary>
		public AnimationState this[string name] { get { AnimationClip c = GetClip(name); return c == null ? null : new AnimationState { name = name, clip = c, length = c.length, wrapMode = c.wrapMode, enabled = playing == name }; } }
		public AnimationClip GetClip(string name) { return clips.FirstOrDefault(c => c != null && c.name == name); }
		public void AddClip(AnimationClip c, string name) { if (c != null) { c.name = name; clips.Add(c); } }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { if (GetClip(name) == null && (clip == null || clip.name != name)) return false; playing = name; playedAt = Time.time; return true; }
		public bool Play(string name, PlayMode mode) { return Play(name); }
		/// <summary>
		/// Switches to the clip at once with no blend, unlike Unity's fade over fadeLength; the
		/// play mode is ignored too.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public void Rewind() { playedAt = Time.time; }
		public void Rewind(string name) { if (playing == name) playedAt = Time.time; }
		public bool IsPlaying(string name) {
			AnimationClip c = GetClip(name) ?? clip;
			return playing == name && c != null && (c.wrapMode == WrapMode.Loop || c.wrapMode == WrapMode.ClampForever || Time.time - playedAt < c.length);
		}
		public bool isPlaying { get { return playing != null && IsPlaying(playing); } }
		public IEnumerator<AnimationState> GetEnumerator() { return clips.Select(c => this[c.name]).GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
