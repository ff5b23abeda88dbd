// Stand-in for Unity's object model: UnityEngine.Object (destroyed-equals-null, Instantiate cloning,
// Destroy at the end of the frame, finding objects), ScriptableObject and the HideFlags enum.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	public class Object
	{
		static int s_NextId = 1;
		readonly int m_InstanceID = s_NextId++;
		[NonSerialized] string m_Name;
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal bool m_DestroyPending;

		public virtual string name { get { return m_Name ?? ""; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }
		/// <summary>
		/// Only the short type name is printed here, e.g. "Cube (GameObject)", whereas Unity prints
		/// the full type name, e.g. "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
		public override int GetHashCode() { return m_InstanceID; }

		internal static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }
		public static implicit operator bool(Object o) { return IsAlive(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool aa = IsAlive(a), ba = IsAlive(b);
			if (!aa || !ba) return aa == ba;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// ---- destruction ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj) || obj.m_DestroyPending) return;
			if (t > 0f) { Engine.DestroyLater(obj, Time.time + t); return; }
			obj.m_DestroyPending = true;
			Engine.QueueDestroy(obj);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// This stub ignores allowDestroyingAssets and destroys any live object. Unity refuses to
		/// destroy an asset unless that flag is true, and logs an error instead.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (IsAlive(obj)) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		// ---- finding ----
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.SceneObjects().Where(o => type.IsInstanceOfType(o)).ToList();
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		// ---- cloning ----
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, position, rotation, true); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.FillDefaults(so);
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	/// <summary>What Unity's serializer does for the stand-in: which fields are serialized, filling them and deep copies.</summary>
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>Engine-side types (Transform, colliders, renderers, ...) keep all their state; scripts and UI widgets (MonoBehaviours) only their serialized fields.</summary>
		internal static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && !typeof(MonoBehaviour).IsAssignableFrom(t); }

		/// <summary>Fields copied by Instantiate: every field of engine types, serialized fields of scripts.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					bool engine = IsEngineType(t);
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsNotSerialized || f.IsInitOnly && !engine || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
					}
				}
				fs = list.ToArray();
				s_Fields[type] = fs;
				return fs;
			}
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Namespace != "System" && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		/// <summary>Null serialized strings, lists, arrays and [Serializable] class fields become empty, as Unity leaves them.</summary>
		internal static void FillDefaults(object obj) { FillDefaults(obj, 0); }
		static void FillDefaults(object obj, int depth)
		{
			// Nested [Serializable] fields are filled only down to a depth of 6 here, while
			// Unity's serializer follows them down to a depth of 10.
			if (obj == null || depth > 6) return;
			foreach (var f in Fields(obj.GetType()))
			{
				if (IsEngineType(f.DeclaringType) || f.IsInitOnly) continue;
				object v = f.GetValue(obj);
				Type ft = f.FieldType;
				if (v == null)
				{
					if (ft == typeof(string)) f.SetValue(obj, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
					else if (IsList(ft)) f.SetValue(obj, Activator.CreateInstance(ft));
					else if (IsSerializableClass(ft) && ft != obj.GetType()) { v = Activator.CreateInstance(ft, true); f.SetValue(obj, v); FillDefaults(v, depth + 1); }
				}
				else if (IsSerializableClass(ft) && !(v is Object)) FillDefaults(v, depth + 1);
			}
		}

		/// <summary>Copies the serialized state of <paramref name="src"/> into <paramref name="dst"/>, pointing references through map.</summary>
		internal static void CopyFields(object src, object dst, Func<Object, Object> map)
		{
			foreach (var f in Fields(src.GetType()))
			{
				if (f.IsInitOnly && !IsEngineType(f.DeclaringType)) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), map, IsEngineType(f.DeclaringType)));
			}
		}

		internal static object CopyValue(object v, Func<Object, Object> map, bool engine)
		{
			if (v == null) return null;
			if (v is Object o) return map(o);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (t.IsValueType && !IsEngineType(t) && t.IsDefined(typeof(SerializableAttribute), false)) { CopyFields(v, v, map); return v; }
			if (t.IsValueType) return v;
			if (v is Delegate) return null;
			if (t.IsArray)
			{
				var a = (Array)v;
				var b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, engine), i);
				return b;
			}
			if (IsList(t))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) l.Add(CopyValue(e, map, engine));
				return l;
			}
			if (IsSerializableClass(t) || engine && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object c = Activator.CreateInstance(t, true);
				CopyFields(v, c, map);
				return c;
			}
			return engine ? v : null;
		}
	}

	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				Serialization.CopyFields(so, copy, o => o);
				copy.name = so.name + "(Clone)";
				return copy;
			}
			if (original is Mesh mesh) return mesh.Copy();
			if (original is Material mat) return new Material(mat);
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);

			var map = new Dictionary<Object, Object>();
			GameObject root;
			using (Engine.Building())
			{
				root = CloneTree(srcGo, map);
				Func<Object, Object> remap = o => o != null && map.TryGetValue(o, out var c) ? c : o;
				foreach (var pair in map.ToList())
					if (pair.Key is Component sc)
					{
						Serialization.CopyFields(sc, pair.Value, remap);
						if (sc is Transform st) ((Transform)pair.Value).CopyLocal(st);
					}
				root.name = srcGo.name + "(Clone)";
				Transform rt = root.transform;
				if (parent != null)
				{
					rt.SetParent(parent, false);
					if (worldSpace && !position.HasValue) { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
				}
				if (position.HasValue) rt.position = position.Value;
				if (rotation.HasValue) rt.rotation = rotation.Value;
			}
			return original is Component comp ? (Object)map[comp] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			foreach (var c in src.m_Components)
			{
				if (c is Transform) { map[c] = go.transform; continue; }
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.Children())
			{
				var cgo = CloneTree(child.gameObject, map);
				cgo.transform.SetParent(go.transform, false);
			}
			return go;
		}
	}
}
