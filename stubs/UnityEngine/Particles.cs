// Stand-in for Unity's ParticleSystem: play state, emission rate and start size held (no simulation).
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant) { constantMin = 0f; constantMax = constant; }
		}

		/// <summary>A view on the system's emission settings; changes made through a copy reach the system.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }
			public MinMaxCurve rate { get { return m_System.m_Rate; } set { m_System.m_Rate = value; } }
		}

		internal MinMaxCurve m_Rate = new MinMaxCurve(10f);
		internal float m_StartSize = 1f;
		[NonSerialized] bool m_Playing, m_Paused;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public float emissionRate { get { return m_Rate.constantMax; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public bool isPlaying { get { return m_Playing; } }
		public bool isPaused { get { return m_Paused; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { ForEach(withChildren, ps => { ps.m_Playing = true; ps.m_Paused = false; }); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { ForEach(withChildren, ps => { ps.m_Playing = false; ps.m_Paused = false; }); }
		/// <summary>Emits count particles at once; nothing is simulated, so they leave no trace.</summary>
		public void Emit(int count) { }

		void ForEach(bool withChildren, Action<ParticleSystem> action)
		{
			if (!withChildren) { action(this); return; }
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) action(ps);
		}
	}
}
