// Stand-in for Unity's animation: Animator (bool parameters held, the state last played and its time),
// AnimatorStateInfo, and the legacy Animation component. No clips run, so no state changes by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;

		public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
		public float normalizedTime { get { return m_NormalizedTime; } }
	}

	public sealed class Animator : Behaviour
	{
		internal float m_Speed = 1f;
		[NonSerialized] Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		[NonSerialized] Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		public void SetFloat(string name, float value) { }
		public void SetInteger(string name, int value) { }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }
		public void SetTrigger(string name) { }
		public void ResetTrigger(string name) { }

		public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }

		/// <summary>Jumps to a state; normalizedTime NegativeInfinity starts it from 0.</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			m_States[Math.Max(layer, 0)] = new AnimatorStateInfo { m_Name = stateName, m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return m_States.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : default(AnimatorStateInfo);
		}
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>The legacy Animation component: no clips run, so Play starts nothing.</summary>
	public sealed class Animation : Behaviour
	{
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) { return true; }
	}
}
