// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixers): sources keep their settings and playing state; nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		/// <summary>Seconds; 0 for a clip whose length is unknown (a blank placeholder). Settable in the stand-in only.</summary>
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		[SerializeField] float m_Volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float spatialBlend;
		public float spread;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		public AudioMixerGroup outputAudioMixerGroup;
		[NonSerialized] bool m_Playing, m_Paused;
		[NonSerialized] float m_Start, m_PausedAt, m_OneShotEnd;
		[NonSerialized] AudioClip m_LastOneShot;

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		/// <summary>The clip last given to PlayOneShot (stand-in only).</summary>
		public AudioClip lastOneShot => m_LastOneShot;

		static float Now => Time.unscaledTime;

		bool Ended => !loop && clip != null && clip.length > 0f && (m_Paused ? m_PausedAt : Now) - m_Start >= clip.length;

		public bool isPlaying => isActiveAndEnabled && ((m_Playing && !m_Paused && !Ended) || Now < m_OneShotEnd);

		bool CanPlay()
		{
			if (isActiveAndEnabled) return true;
			Debug.LogWarning("Can not play a disabled audio source");
			return false;
		}

		public void Play()
		{
			if (!CanPlay() || clip == null) return;
			m_Playing = true;
			m_Paused = false;
			m_Start = Now;
		}

		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
				return;
			}
			if (!CanPlay()) return;
			m_LastOneShot = clip;
			// volumeScale is ignored here; in Unity it scales the one-shot's loudness.
			m_OneShotEnd = Mathf.Max(m_OneShotEnd, Now + clip.length);
		}

		public void Stop()
		{
			m_Playing = m_Paused = false;
			m_OneShotEnd = 0f;
		}

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_Paused = true;
			m_PausedAt = Now;
		}

		public void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_Start += Now - m_PausedAt;
		}
	}

	public class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		static AudioListener() => Engine.OnReset += () => s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = value; }
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		[NonSerialized] readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			// Always true here; Unity returns false when no exposed parameter has that name.
			m_Values[name] = value;
			return true;
		}
	}

	public class AudioMixerGroup : Object
	{
		[SerializeField] AudioMixer m_AudioMixer;

		public AudioMixer audioMixer
		{
			get
			{
				if (m_AudioMixer == null) m_AudioMixer = new AudioMixer { name = name };
				return m_AudioMixer;
			}
		}
	}
}
