// Stand-in for Unity's audio: AudioSource (playback state only, no sound) and AudioClip (sample data held).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples, m_Channels, m_Frequency;
		float[] m_Data = new float[0];

		AudioClip() { }

		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (channels <= 0 || frequency <= 0 || lengthSamples < 0) throw new ArgumentException("AudioClip.Create: invalid length, channels or frequency");
			var clip = new AudioClip { m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
			clip.m_Data = new float[lengthSamples * channels];
			clip.name = name;
			return clip;
		}

		/// <summary>Copies interleaved samples out, starting at sample frame offsetSamples.</summary>
		public bool GetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * m_Channels;
			int n = Math.Max(0, Math.Min(data.Length, m_Data.Length - start));
			Array.Copy(m_Data, start, data, 0, n);
			return true;
		}
		/// <summary>Copies interleaved samples in, starting at sample frame offsetSamples.</summary>
		public bool SetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * m_Channels;
			int n = Math.Max(0, Math.Min(data.Length, m_Data.Length - start));
			Array.Copy(data, 0, m_Data, start, n);
			return true;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		internal AudioClip m_Clip;
		internal float m_Volume = 1f;
		internal float m_Pitch = 1f;
		internal bool m_Loop;
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_StartTime;

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		/// <summary>True from Play until Stop, or until a non-looping clip has run its length at the current pitch.</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_Playing) return false;
				if (!m_Loop && m_Clip != null && m_Pitch > 0f && (Time.time - m_StartTime) * m_Pitch >= m_Clip.length) m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled || m_Clip == null) return;
			m_Playing = true;
			m_StartTime = Time.time;
		}
		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
