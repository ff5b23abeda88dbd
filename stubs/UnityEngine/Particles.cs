// Stand-in for Unity's ParticleSystem: play state, emission rate and start size held; emitted particles counted (no simulation).
using System;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

	public sealed class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = 0f; constantMax = constant; }
			public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
			/// <summary>The constant value; shares its storage with constantMax, as in Unity.</summary>
			public float constant { get { return constantMax; } set { constantMax = value; } }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		/// <summary>A view on the system's emission settings; changes made through a copy reach the system.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }
			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rate { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
		}

		internal MinMaxCurve m_Rate = new MinMaxCurve(10f);
		internal bool m_EmissionEnabled = true;
		internal float m_StartSize = 1f;
		[NonSerialized] bool m_Playing, m_Paused;
		[NonSerialized] int m_ParticleCount;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public float emissionRate { get { return m_Rate.constantMax; } set { m_Rate = value; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public bool isPlaying { get { return m_Playing; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing && !m_Paused; } }
		public int particleCount { get { return m_ParticleCount; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForEach(withChildren, ps => { ps.m_Playing = true; ps.m_Paused = false; }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { ForEach(withChildren, ps => { ps.m_Playing = false; ps.m_Paused = false; }); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { ForEach(withChildren, ps => { if (ps.m_Playing) { ps.m_Playing = false; ps.m_Paused = true; } }); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { ForEach(withChildren, ps => ps.m_ParticleCount = 0); }
		/// <summary>Emits count particles at once; they are only counted.</summary>
		public void Emit(int count) { if (count > 0) m_ParticleCount += count; }

		void ForEach(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren) { action(this); return; }
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) action(ps);
		}
	}
}
