// Stand-in for Unity's animation: Animator (parameters, layers and a small state machine described by the RuntimeAnimatorController), AnimatorStateInfo, and the legacy Animation component.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// An animator controller asset. As Unity's editor would have baked it, the stand-in describes its layers,
	/// states (length in seconds, speed, an optional speed-multiplier parameter, looping) and the transitions between
	/// them (conditions on parameters and an optional exit time); the host builds these for the prefabs that need them.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		public enum ConditionMode { If = 1, IfNot = 2, Greater = 3, Less = 4, Equals = 6, NotEqual = 7 }

		[Serializable]
		public class State
		{
			public string name = "";
			public int layer;
			public float length = 1f;
			public float speed = 1f;
			/// <summary>A float parameter that multiplies the speed (empty for none).</summary>
			public string speedParameter = "";
			public bool loop;
		}

		[Serializable]
		public class Condition
		{
			public string parameter = "";
			public ConditionMode mode;
			public float threshold;
		}

		[Serializable]
		public class Transition
		{
			/// <summary>The state it leaves; empty means any state of the layer.</summary>
			public string from = "";
			public string to = "";
			public int layer;
			/// <summary>Normalized time the source state must reach first; negative for none.</summary>
			public float exitTime = -1f;
			public List<Condition> conditions = new List<Condition>();
		}

		public List<string> layers = new List<string> { "Base Layer" };
		/// <summary>The first state listed for a layer is its default state.</summary>
		public List<State> states = new List<State>();
		public List<Transition> transitions = new List<Transition>();

		internal State FindState(int layer, string name)
		{
			foreach (var s in states) if (s.layer == layer && s.name == name) return s;
			return null;
		}
		internal State DefaultState(int layer)
		{
			foreach (var s in states) if (s.layer == layer) return s;
			return null;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal string m_LayerName;
		internal float m_NormalizedTime;
		internal float m_Length;
		internal float m_Speed;

		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == m_LayerName + "." + m_Name); }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return m_Speed; } }
	}

	public sealed class Animator : Behaviour
	{
		sealed class LayerState
		{
			internal string m_State;
			internal float m_NormalizedTime;
		}

		internal RuntimeAnimatorController m_Controller;
		internal float m_Speed = 1f;
		[NonSerialized] Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[NonSerialized] Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		[NonSerialized] Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		[NonSerialized] HashSet<string> m_Triggers = new HashSet<string>();
		[NonSerialized] Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
		[NonSerialized] float m_LastTime = float.NaN;

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; m_Layers.Clear(); } }
		public float speed { get { return m_Speed; } set { Advance(); m_Speed = value; } }

		// ---- parameters: time runs up to each change with the old values ----
		public void SetFloat(string name, float value) { Advance(); m_Floats[name] = value; }
		public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetInteger(string name, int value) { Advance(); m_Ints[name] = value; }
		public void SetBool(string name, bool value) { Advance(); m_Bools[name] = value; }
		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }
		public void SetTrigger(string name) { Advance(); m_Triggers.Add(name); Advance(); }
		public void ResetTrigger(string name) { Advance(); m_Triggers.Remove(name); }

		public int GetLayerIndex(string layerName)
		{
			if (m_Controller != null) return m_Controller.layers.IndexOf(layerName);
			return layerName == "Base Layer" ? 0 : -1;
		}

		/// <summary>Jumps to a state. Layer -1 means the first layer that has the state; normalizedTime NegativeInfinity keeps the time.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Advance();
			if (layer < 0)
			{
				layer = 0;
				if (m_Controller != null)
					foreach (var s in m_Controller.states) if (s.name == stateName) { layer = s.layer; break; }
			}
			if (m_Controller != null && m_Controller.FindState(layer, stateName) == null)
			{
				Debug.LogWarning("Animator.Play: state could not be found: " + stateName);
				return;
			}
			LayerState ls = Layer(layer);
			ls.m_State = stateName;
			ls.m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			LayerState ls = Layer(layerIndex);
			RuntimeAnimatorController.State st = m_Controller != null ? m_Controller.FindState(layerIndex, ls.m_State) : null;
			string layerName = m_Controller != null && layerIndex >= 0 && layerIndex < m_Controller.layers.Count ? m_Controller.layers[layerIndex] : layerIndex == 0 ? "Base Layer" : "";
			return new AnimatorStateInfo
			{
				m_Name = ls.m_State,
				m_LayerName = layerName,
				m_NormalizedTime = ls.m_NormalizedTime,
				m_Length = st != null ? st.length : 1f,
				m_Speed = st != null ? st.speed : 1f
			};
		}

		LayerState Layer(int layer)
		{
			if (!m_Layers.TryGetValue(layer, out LayerState ls))
			{
				ls = new LayerState();
				RuntimeAnimatorController.State def = m_Controller != null ? m_Controller.DefaultState(layer) : null;
				ls.m_State = def != null ? def.name : null;
				m_Layers[layer] = ls;
			}
			return ls;
		}

		float Value(string parameter)
		{
			if (m_Floats.TryGetValue(parameter, out float f)) return f;
			if (m_Ints.TryGetValue(parameter, out int i)) return i;
			return m_Bools.TryGetValue(parameter, out bool b) && b || m_Triggers.Contains(parameter) ? 1f : 0f;
		}

		bool Holds(RuntimeAnimatorController.Condition c)
		{
			float v = Value(c.parameter);
			switch (c.mode)
			{
				case RuntimeAnimatorController.ConditionMode.If: return v != 0f;
				case RuntimeAnimatorController.ConditionMode.IfNot: return v == 0f;
				case RuntimeAnimatorController.ConditionMode.Greater: return v > c.threshold;
				case RuntimeAnimatorController.ConditionMode.Less: return v < c.threshold;
				case RuntimeAnimatorController.ConditionMode.Equals: return v == c.threshold;
				default: return v != c.threshold;
			}
		}

		/// <summary>Runs the state machine from the last call up to now: time moves on in each layer's state, then transitions whose conditions hold are taken.</summary>
		void Advance()
		{
			float now = Time.time;
			float dt = float.IsNaN(m_LastTime) ? 0f : now - m_LastTime;
			m_LastTime = now;
			if (m_Controller == null || !isActiveAndEnabled) return;
			for (int layer = 0; layer < m_Controller.layers.Count; layer++)
			{
				LayerState ls = Layer(layer);
				RuntimeAnimatorController.State st = m_Controller.FindState(layer, ls.m_State);
				if (st != null && dt > 0f && st.length > 0f)
				{
					float mul = string.IsNullOrEmpty(st.speedParameter) ? 1f : GetFloat(st.speedParameter);
					ls.m_NormalizedTime += dt * m_Speed * st.speed * mul / st.length;
					if (!st.loop) ls.m_NormalizedTime = Mathf.Clamp01(ls.m_NormalizedTime);
				}
				for (int guard = 0; guard < 8; guard++)
				{
					RuntimeAnimatorController.Transition taken = null;
					foreach (var t in m_Controller.transitions)
					{
						if (t.layer != layer || t.to == ls.m_State && string.IsNullOrEmpty(t.from)) continue;
						if (!string.IsNullOrEmpty(t.from) && t.from != ls.m_State) continue;
						if (t.exitTime >= 0f && ls.m_NormalizedTime < t.exitTime) continue;
						bool ok = true;
						foreach (var c in t.conditions) if (!Holds(c)) { ok = false; break; }
						if (ok) { taken = t; break; }
					}
					if (taken == null) break;
					foreach (var c in taken.conditions) m_Triggers.Remove(c.parameter);
					ls.m_State = taken.to;
					ls.m_NormalizedTime = 0f;
				}
			}
		}
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>The legacy Animation component: which clip is playing.</summary>
	public sealed class Animation : Behaviour
	{
		[NonSerialized] string m_Playing;

		public bool isPlaying { get { return m_Playing != null; } }
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) { m_Playing = animation; return true; }
		public void Stop() { m_Playing = null; }
	}
}
