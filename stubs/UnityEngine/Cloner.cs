// Stand-in for Unity's Instantiate: copies an object with its children and components, carrying the values the engine
// would serialize (public and [SerializeField] fields, arrays, lists and [Serializable] classes) and pointing references
// inside the copied hierarchy at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Internal {
	static class Cloner {
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) {
				Object copy = (Object)CopyObject(original, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool asset = Engine.creatingAsset;
			Engine.creatingAsset = false;
			GameObject clone;
			try {
				clone = MakeObjects(source, null, map);
				clone.name = source.name + "(Clone)";
				if (source.isAsset || source.transform.parent == null) {
					clone.transform.localPosition = source.transform.position;
					clone.transform.localRotation = source.transform.rotation;
				}
				foreach (KeyValuePair<object, object> pair in map.ToList())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			} finally {
				Engine.creatingAsset = asset;
			}
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			foreach (Transform t in clone.transform.AllChildren())
				foreach (Component c in t.gameObject.components) Engine.ComponentAdded(c);
			return go != null ? (Object)clone : (Object)map[comp];
		}

		static GameObject MakeObjects(GameObject source, Transform parent, Dictionary<object, object> map) {
			GameObject copy = new GameObject(source.name);
			copy.activeSelfValue = source.activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.owner = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children) MakeObjects(child.gameObject, copy.transform, map);
			return copy;
		}

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		static IEnumerable<FieldInfo> Fields(Type type) {
			for (Type t = type; t != null && Array.IndexOf(engineBases, t) < 0 && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					bool engineField = t.Assembly == typeof(Object).Assembly;
					if (engineField || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
				}
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map) {
			foreach (FieldInfo f in Fields(from.GetType())) {
				object v = f.GetValue(from);
				if (Serialized(f.FieldType, v) || f.DeclaringType.Assembly == typeof(Object).Assembly) f.SetValue(to, Copy(v, map));
			}
		}

		static bool Serialized(Type t, object v) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsArray) return Serialized(t.GetElementType(), null);
			// Element types are checked recursively, so a list of lists or an array of arrays is
			// copied here, while Unity does not serialize nested collections and leaves them out
			// of a clone.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0], null);
			return t.IsClass && OwnSerializable(t);
		}

		static bool OwnSerializable(Type t) {
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object Copy(object v, Dictionary<object, object> map) {
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Array) {
				Array a = (Array)v, b = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = b;
				for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList a = (IList)v, b = (IList)Activator.CreateInstance(t);
				map[v] = b;
				foreach (object o in a) b.Add(Copy(o, map));
				return b;
			}
			if (OwnSerializable(t)) return CopyObject(v, map);
			return v;
		}

		static object CopyObject(object v, Dictionary<object, object> map) {
			// Copies every instance field of the object, private and [NonSerialized] ones
			// included, whereas Unity copies only the fields it serializes.
			object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			map[v] = n;
			for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(n, Copy(f.GetValue(v), map));
			if (n is Object) ((Object)n).id = Object.NewId();
			return n;
		}
	}
}
