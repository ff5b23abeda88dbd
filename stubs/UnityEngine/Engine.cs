// Stand-in for Unity's player loop: which objects are in the loaded scenes, the lifecycle messages
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) found by name,
// coroutines, Invoke, deferred Destroy and the frame step the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_Roots = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyLater = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
		static int s_BuildDepth;

		/// <summary>True while a frame runs; scene loads asked for then happen at its end.</summary>
		public static bool InFrame { get; private set; }
		/// <summary>Exceptions thrown by game code during messages, as Unity logs them and goes on.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		class Invocation { public MonoBehaviour owner; public string method; public float time; public float repeat; }

		// ---- scene membership ----
		internal static void Register(GameObject go) { s_Roots.Add(go); }
		internal static void Unroot(GameObject go) { s_Roots.Remove(go); }
		internal static void Reroot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
		internal static IEnumerable<GameObject> SceneRoots() { return s_Roots.Where(r => Object.IsAlive(r) && !r.m_IsAsset).ToList(); }
		/// <summary>The root objects of the loaded scenes (active or not), in order.</summary>
		public static IEnumerable<GameObject> AllRoots() { return SceneRoots(); }
		/// <summary>The live GameObjects and components of the loaded scenes that are active.</summary>
		internal static IEnumerable<Object> SceneObjects()
		{
			foreach (var root in SceneRoots())
				foreach (var go in root.Descendants(false))
				{
					yield return go;
					foreach (var c in go.Alive()) yield return c;
				}
		}
		static List<MonoBehaviour> Behaviours() { return SceneObjects().OfType<MonoBehaviour>().ToList(); }

		/// <summary>While a build scope is open (a scene or asset being built, an Instantiate), no Awake runs; closing the outermost wakes what is active.</summary>
		public static IDisposable Building() { s_BuildDepth++; return new BuildScope(); }
		sealed class BuildScope : IDisposable
		{
			bool m_Done;
			public void Dispose()
			{
				if (m_Done) return;
				m_Done = true;
				if (--s_BuildDepth == 0)
					foreach (var root in SceneRoots()) Activate(root);
			}
		}

		// ---- lifecycle ----
		internal static void ComponentAdded(Component c)
		{
			if (s_BuildDepth == 0 && c.gameObject.activeInHierarchy && !c.gameObject.IsAssetTree) Wake(c);
		}
		static void Wake(Component c)
		{
			if (!(c is MonoBehaviour mb) || !Object.IsAlive(mb)) return;
			// OnEnable follows Awake: an Instantiate inside Awake wakes the scene without reaching it early.
			if (!mb.m_Awoken) { mb.m_Awoken = mb.m_InAwake = true; Send(mb, "Awake"); mb.m_InAwake = false; }
			if (mb.m_Enabled && !mb.m_InAwake && !mb.m_OnEnableCalled && Object.IsAlive(mb) && mb.gameObject.activeInHierarchy) { mb.m_OnEnableCalled = true; Send(mb, "OnEnable"); }
		}
		internal static void Activate(GameObject go)
		{
			if (s_BuildDepth > 0 || go.IsAssetTree || !go.activeInHierarchy) return;
			foreach (var g in go.Descendants(false).ToList())
				foreach (var c in g.m_Components.ToList())
					if (g.activeInHierarchy) Wake(c);
		}
		internal static void Deactivating(GameObject go, bool alreadyInactive = false)
		{
			foreach (var g in go.Descendants(true).ToList())
				foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToList())
					if (mb.m_OnEnableCalled) Disable(mb, true);
		}
		static void Disable(MonoBehaviour mb, bool stopCoroutines)
		{
			mb.m_OnEnableCalled = false;
			Send(mb, "OnDisable");
			if (stopCoroutines) StopCoroutines(mb, c => true);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || !mb.m_Awoken || s_BuildDepth > 0 || !mb.gameObject.activeInHierarchy) return;
			if (mb.m_Enabled && !mb.m_OnEnableCalled) { mb.m_OnEnableCalled = true; Send(mb, "OnEnable"); }
			else if (!mb.m_Enabled && mb.m_OnEnableCalled) Disable(mb, false);
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o) { s_DestroyQueue.Add(o); if (!InFrame && s_BuildDepth == 0 && !(o is GameObject) && !(o is Component)) DestroyNow(o); }
		internal static void DestroyLater(Object o, float time) { s_DestroyLater.Add(new KeyValuePair<Object, float>(o, time)); }
		internal static void DestroyNow(Object o)
		{
			if (!Object.IsAlive(o)) return;
			if (o is GameObject go)
			{
				var all = go.Descendants(true).ToList();
				foreach (var g in all)
					foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToList())
						if (mb.m_OnEnableCalled) Disable(mb, true);
				foreach (var g in all)
					foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToList())
						if (mb.m_Awoken && Object.IsAlive(mb)) Send(mb, "OnDestroy");
				if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
				s_Roots.Remove(go);
				foreach (var g in all)
				{
					foreach (var c in g.m_Components) Kill(c);
					Kill(g);
				}
			}
			else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.m_OnEnableCalled) Disable(mb, true);
					if (mb.m_Awoken) Send(mb, "OnDestroy");
				}
				Kill(c);
				c.gameObject?.m_Components.Remove(c);
			}
			else { Send(o, "OnDestroy"); Kill(o); }
		}
		static void Kill(Object o)
		{
			o.m_Destroyed = true;
			if (o is MonoBehaviour mb) { s_Coroutines.RemoveAll(c => c.m_Owner == mb); s_Invokes.RemoveAll(i => i.owner == mb); }
		}

		// ---- messages by name ----
		static MethodInfo[] Methods(Type type, string name)
		{
			lock (s_Methods)
			{
				if (s_Methods.TryGetValue((type, name), out var ms)) return ms;
				var list = new List<MethodInfo>();
				for (Type t = type; t != null; t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
				ms = list.ToArray();
				s_Methods[(type, name)] = ms;
				return ms;
			}
		}
		/// <summary>Calls the most-derived method of that name (private ones too) with no argument or the one given; true when one was found.</summary>
		public static bool Send(object target, string method, object arg = null)
		{
			if (target == null) return false;
			var ms = Methods(target.GetType(), method);
			if (ms.Length == 0) return false;
			Call(target, method, arg, false);
			return true;
		}
		internal static object Call(object target, string method, object arg, bool wantEnumerator)
		{
			var ms = Methods(target.GetType(), method);
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1) && (!wantEnumerator || x.ReturnType == typeof(IEnumerator)))
				?? ms.FirstOrDefault(x => !wantEnumerator || x.ReturnType == typeof(IEnumerator));
			if (m == null) { if (wantEnumerator) Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object r = m.Invoke(target, args);
				// Here an Awake or OnEnable that returns an IEnumerator is started as a coroutine
				// too, unlike Unity, which runs only Start of these three as a coroutine.
				if (!wantEnumerator && r is IEnumerator e && target is MonoBehaviour mb && (method == "Start" || method == "Awake" || method == "OnEnable")) StartCoroutine(mb, e, method);
				return r;
			}
			catch (TargetInvocationException ex) { Report(ex.InnerException); return null; }
		}
		public static void Report(Exception ex)
		{
			Exceptions.Add(ex);
			Debug.LogException(ex);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = name };
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}
		static void Step(Coroutine c)
		{
			object y;
			try
			{
				if (!c.m_Routine.MoveNext()) { Finish(c); return; }
				y = c.m_Routine.Current;
			}
			catch (Exception ex) { Report(ex); Finish(c); return; }
			c.m_Waiting = y;
			c.m_WaitUntil = Time.frameCount + 1;
			if (y is WaitForSeconds ws) c.m_WaitUntil = Time.time + ws.m_Seconds;
			else if (y is IEnumerator e)
			{
				var child = StartCoroutine(c.m_Owner, e, null);
				c.m_Waiting = child;
			}
		}
		static void Finish(Coroutine c) { c.m_Done = true; s_Coroutines.Remove(c); }
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Waiting;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil - 1e-4f;
			if (w is Coroutine other) return other.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			return Time.frameCount >= c.m_WaitUntil;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in s_Coroutines.ToList())
			{
				if (c.m_Done || !s_Coroutines.Contains(c)) continue;
				if (!Object.IsAlive(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in s_Coroutines.Where(c => c.m_Owner == owner && which(c)).ToList()) Finish(c);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) { s_Invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method)); }
		static void RunInvokes()
		{
			foreach (var i in s_Invokes.ToList())
			{
				if (!Object.IsAlive(i.owner)) { s_Invokes.Remove(i); continue; }
				if (!i.owner.gameObject.activeInHierarchy || Time.time < i.time - 1e-4f) continue;
				if (i.repeat > 0f) i.time += i.repeat; else s_Invokes.Remove(i);
				Send(i.owner, i.method);
			}
		}

		// ---- the frame ----
		/// <summary>Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy, scene loads.</summary>
		public static void Frame()
		{
			InFrame = true;
			try
			{
				Time.Advance();
				RunStarts();
				// FixedUpdate and the AnimatePhysics animators run exactly once per frame in this
				// stub, whatever Time.fixedDeltaTime is. Unity instead runs them zero or more
				// times per frame to keep pace with the fixed time step.
				Phase("FixedUpdate");
				Animator.EvaluateAll(true);
				Phase("Update");
				RunInvokes();
				RunCoroutines(false);
				Animator.EvaluateAll(false);
				Phase("LateUpdate");
				// Objects enabled during the frame start before its end, as in Unity.
				RunStarts();
				RunCoroutines(true);
				foreach (var p in s_DestroyLater.Where(p => Time.time >= p.Value).ToList()) { s_DestroyLater.Remove(p); Object.Destroy(p.Key); }
				while (s_DestroyQueue.Count > 0)
				{
					var o = s_DestroyQueue[0];
					s_DestroyQueue.RemoveAt(0);
					DestroyNow(o);
				}
				Input.EndFrame();
			}
			finally { InFrame = false; }
			SceneManagement.SceneManager.RunPending();
		}
		static void RunStarts()
		{
			foreach (var mb in Behaviours())
				if (mb.m_Awoken && !mb.m_Started && mb.isActiveAndEnabled && Object.IsAlive(mb)) { mb.m_Started = true; Send(mb, "Start"); }
		}
		static void Phase(string message)
		{
			foreach (var mb in Behaviours())
				if (mb.m_Started && mb.isActiveAndEnabled && Object.IsAlive(mb)) Send(mb, message);
		}

		/// <summary>Ends the whole game: every object, kept or asset, is destroyed and the registries emptied (a new run in the same process).</summary>
		public static void Reset()
		{
			foreach (var root in s_Roots.ToList()) DestroyNow(root);
			s_Roots.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear(); s_DestroyLater.Clear(); Exceptions.Clear();
			Resources.Clear();
			SceneManagement.SceneManager.Clear();
			Time.timeScale = 1f;
		}

		/// <summary>Destroys every scene object that is not kept across loads (a Single scene load).</summary>
		internal static void UnloadScenes()
		{
			foreach (var root in SceneRoots().Where(r => !r.m_DontDestroy).ToList()) DestroyNow(root);
			s_DestroyQueue.Clear();
		}
	}
}
