// Stand-in for Unity's animation: Animator (float, int, bool and trigger parameters; the state machine
// of the RuntimeAnimatorController the start builds: states with a length, transitions on parameters
// and normalizedTime, evaluated after the frame's Updates, or after FixedUpdate with AnimatePhysics),
// AnimatorStateInfo, and the legacy Animation component. No clips run; only the states' times move.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;

		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
		public float normalizedTime { get { return m_NormalizedTime; } }
	}

	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
	/// <summary>The condition modes of UnityEditor.Animations.AnimatorConditionMode.</summary>
	public enum AnimatorConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

	/// <summary>A controller asset: its first state is the default one; a transition from null leaves any state.</summary>
	public class RuntimeAnimatorController : Object
	{
		internal sealed class State { public string name; public float length = 1f; }
		internal sealed class Condition { public string parameter; public AnimatorConditionMode mode; public float threshold; }
		internal sealed class Transition { public string from, to; public float exitTime = -1f; public List<Condition> conditions = new List<Condition>(); }

		internal readonly List<State> m_States = new List<State>();
		internal readonly List<Transition> m_Transitions = new List<Transition>();

		internal void AddState(string name, float length) { m_States.Add(new State { name = name, length = length }); }
		/// <summary>A transition taken when every condition holds and, with an exitTime of 0 or more, the state's normalizedTime reached it.</summary>
		internal void AddTransition(string from, string to, string parameter, AnimatorConditionMode mode, float threshold, float exitTime = -1f)
		{
			var t = new Transition { from = from, to = to, exitTime = exitTime };
			if (parameter != null) t.conditions.Add(new Condition { parameter = parameter, mode = mode, threshold = threshold });
			m_Transitions.Add(t);
		}
	}

	public sealed class Animator : Behaviour
	{
		internal float m_Speed = 1f;
		internal RuntimeAnimatorController m_Controller;
		internal AnimatorUpdateMode m_UpdateMode;
		[NonSerialized] Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[NonSerialized] Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		[NonSerialized] HashSet<string> m_Triggers = new HashSet<string>();
		[NonSerialized] Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
		public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetInteger(string name, int value) { m_Floats[name] = value; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }
		/// <summary>As in Unity, a trigger needs a controller to be held.</summary>
		public void SetTrigger(string name) { if (m_Controller != null) m_Triggers.Add(name); }
		public void ResetTrigger(string name) { m_Triggers.Remove(name); }

		public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }

		/// <summary>Jumps to a state; normalizedTime NegativeInfinity starts it from 0.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			m_States[Math.Max(layer, 0)] = new AnimatorStateInfo { m_Name = stateName, m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (layerIndex == 0 && !m_States.ContainsKey(0) && m_Controller != null && m_Controller.m_States.Count > 0) Play(m_Controller.m_States[0].name, 0);
			return m_States.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : default(AnimatorStateInfo);
		}

		/// <summary>What `show` prints: the current state and the triggers still set.</summary>
		internal string Describe()
		{
			if (m_Controller == null && !m_States.ContainsKey(0)) return null;
			string s = "state " + (GetCurrentAnimatorStateInfo(0).m_Name ?? "none");
			return m_Triggers.Count > 0 ? s + ", triggers " + string.Join(" ", m_Triggers.OrderBy(t => t)) : s;
		}

		/// <summary>Moves the base layer's state on by dt and takes the first transition whose conditions hold (triggers it uses are consumed).</summary>
		internal void Evaluate(float dt)
		{
			if (m_Controller == null || m_Controller.m_States.Count == 0) return;
			var info = GetCurrentAnimatorStateInfo(0);
			var state = m_Controller.m_States.FirstOrDefault(s => s.name == info.m_Name);
			if (state != null) info.m_NormalizedTime += dt * m_Speed / Mathf.Max(state.length, 1e-4f);
			m_States[0] = info;
			foreach (var t in m_Controller.m_Transitions)
			{
				if (t.from != null && t.from != info.m_Name || t.to == info.m_Name && t.from == null) continue;
				if (t.exitTime >= 0f && info.m_NormalizedTime < t.exitTime) continue;
				if (!t.conditions.All(Holds)) continue;
				foreach (var c in t.conditions) m_Triggers.Remove(c.parameter);
				Play(t.to, 0, 0f);
				return;
			}
		}

		bool Holds(RuntimeAnimatorController.Condition c)
		{
			float f = GetFloat(c.parameter);
			bool b = m_Triggers.Contains(c.parameter) || GetBool(c.parameter);
			switch (c.mode)
			{
				case AnimatorConditionMode.If: return b;
				case AnimatorConditionMode.IfNot: return !b;
				case AnimatorConditionMode.Greater: return f > c.threshold;
				case AnimatorConditionMode.Less: return f < c.threshold;
				case AnimatorConditionMode.Equals: return f == c.threshold;
				default: return f != c.threshold;
			}
		}

		/// <summary>Called by the frame loop: every active Animator of the given update mode.</summary>
		internal static void EvaluateAll(bool physics)
		{
			foreach (var a in Engine.SceneObjects().OfType<Animator>().ToList())
				if (a && a.isActiveAndEnabled && (a.m_UpdateMode == AnimatorUpdateMode.AnimatePhysics) == physics)
					a.Evaluate(a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : physics ? Time.fixedDeltaTime : Time.deltaTime);
		}
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>The legacy Animation component: no clips run, so Play starts nothing.</summary>
	public sealed class Animation : Behaviour
	{
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) { return true; }
	}
}
