// Stand-in for Unity's assets and Resources.Load: text files under Resources/ become TextAssets; a component type asked
// of a prefab path gives a prefab (an object outside the scene) holding it, built the way the host registered for that
// path; art and sound that are not there become blank placeholders named after their path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Internal;

namespace UnityEngine {
	public class Texture : Object {
		public int width = 64, height = 64;
	}
	public class Texture2D : Texture {
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// Apply does nothing in this stub; in Unity it uploads the texture's pixel changes to the
		/// graphics card.
		/// </summary>
		public void Apply() { }
	}
	public class RenderTexture : Texture {
		/// <summary>
		/// The depth argument is ignored in this stub, while Unity's RenderTexture keeps it as the
		/// depth buffer's bit count.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active;
	}
	public class TextAsset : Object {
		public string text = string.Empty;
		public byte[] bytes = new byte[0];
		public override string ToString() { return text; }
	}
	public class Font : Object { }
	public class Shader : Object {
		/// <summary>
		/// Find always returns a new shader in this stub; Unity returns null for a shader name it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; shader = source.shader; foreach (var p in source.properties) properties[p.Key] = p.Value; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(string contents) { }
		public bool HasProperty(string property) { return property == "_Color" || property == "_MainTex" || properties.ContainsKey(property); }
		public Color GetColor(string property) { object v; return property == "_Color" ? color : properties.TryGetValue(property, out v) ? (Color)v : Color.clear; }
		public void SetColor(string property, Color c) { if (property == "_Color") color = c; else properties[property] = c; }
		public void SetTextureOffset(string property, Vector2 offset) { if (property == "_MainTex") mainTextureOffset = offset; else properties[property + "_ST_offset"] = offset; }
		public void SetTextureScale(string property, Vector2 scale) { if (property == "_MainTex") mainTextureScale = scale; else properties[property + "_ST_scale"] = scale; }
		/// <summary>
		/// Always true in this stub; Unity's SetPass returns false when the pass cannot be used for
		/// rendering.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}
	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		int[][] subMeshes = { new int[0] };
		public int subMeshCount { get { return subMeshes.Length; } set { Array.Resize(ref subMeshes, value); for (int i = 0; i < value; i++) if (subMeshes[i] == null) subMeshes[i] = new int[0]; } }
		public int[] triangles { get { return subMeshes.SelectMany(s => s).ToArray(); } set { subMeshes = new[] { value ?? new int[0] }; } }
		public int[] GetTriangles(int submesh) { return subMeshes[submesh]; }
		public void SetTriangles(int[] triangles, int submesh) { subMeshes[submesh] = triangles; }
		public Bounds bounds {
			get {
				if (vertices.Length == 0) return new Bounds();
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}
		public void Clear() { vertices = new Vector3[0]; subMeshes = new[] { new int[0] }; }
	}
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public class AnimationClip : Object {
		public float length = 1;
		public WrapMode wrapMode;
	}
	public class AudioClip : Object {
		public float length = 1;
		internal WWW download;
		public bool isReadyToPlay {
			get {
				if (download == null || !download.isDone) return download == null;
				if (download.error != null) destroyed = true;
				return !destroyed;
			}
		}
	}

	public static class Resources {
		/// <summary>The folder that stands for the project's Resources folders.</summary>
		public static string Root = "Resources";
		/// <summary>How the prefab at a path is built (the values its prefab would hold); registered by the host.</summary>
		public static readonly Dictionary<string, Action<GameObject>> Prefabs = new Dictionary<string, Action<GameObject>>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExt = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".tif", ".tiff", ".exr" };
		static readonly string[] audioExt = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

		// A new run: the loaded assets are gone, so the game's singletons that hold them load them anew.
		internal static void Reset() {
			foreach (Object asset in cache.Values) {
				GameObject go = asset as GameObject;
				if (go != null) foreach (Transform t in go.transform.AllChildren()) { t.gameObject.destroyed = true; foreach (Component c in t.gameObject.components) c.destroyed = true; }
				asset.destroyed = true;
			}
			cache.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type) {
			if (type == null) type = typeof(Object);
			Object asset;
			if (!cache.TryGetValue(path, out asset) || asset.destroyed) {
				asset = FromFile(path);
				if (asset == null && Prefabs.ContainsKey(path)) asset = Prefab(path, null);
				if (asset == null && typeof(Component).IsAssignableFrom(type)) asset = Prefab(path, type);
				if (asset != null) cache[path] = asset;
			}
			if (asset == null) return Blank(path, type == typeof(Texture) ? typeof(Texture2D) : type);
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) {
				Component c = go.GetComponent(type);
				if (c == null) {
					bool was = Engine.creatingAsset;
					Engine.creatingAsset = true;
					try { c = go.AddComponent(type); } finally { Engine.creatingAsset = was; }
				}
				return c;
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		// Art and sound that are not there: a blank one named after its path, one of each type a path.
		static Object Blank(string path, Type type) {
			if (!(typeof(Texture).IsAssignableFrom(type) || type == typeof(AudioClip) || type == typeof(Material) || type == typeof(Mesh)
				|| type == typeof(Font) || type == typeof(AnimationClip) || type == typeof(GUISkin))) return null;
			Object blank;
			string key = path + "|" + type.Name;
			if (!cache.TryGetValue(key, out blank) || blank.destroyed) {
				blank = type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type, true);
				blank.name = path;
				cache[key] = blank;
			}
			return blank;
		}

		static GameObject Prefab(string path, Type type) {
			bool was = Engine.creatingAsset;
			Engine.creatingAsset = true;
			try {
				GameObject go = new GameObject(Path.GetFileName(path));
				Action<GameObject> build;
				if (Prefabs.TryGetValue(path, out build)) build(go);
				if (type != null && go.GetComponent(type) == null) go.AddComponent(type);
				return go;
			} finally {
				Engine.creatingAsset = was;
			}
		}

		static Object FromFile(string path) {
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty), name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (textExt.Contains(ext)) return new TextAsset { name = name, text = File.ReadAllText(file), bytes = File.ReadAllBytes(file) };
			if (imageExt.Contains(ext)) return new Texture2D { name = name };
			if (audioExt.Contains(ext)) return new AudioClip { name = name };
			return null;
		}

		/// <summary>
		/// Does nothing and returns nothing in this stub; Unity's UnloadUnusedAssets unloads unused
		/// assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
