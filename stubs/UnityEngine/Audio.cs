// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource. No sound is played;
// an AudioSource records what it was asked to play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		/// <summary>Seconds: samples / frequency.</summary>
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	/// <summary>isPlaying is true from Play until Stop or Pause (no clock runs out).</summary>
	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f, m_Pitch = 1f;
		[SerializeField] bool m_Loop, m_Mute;
		[NonSerialized] bool playing;
		[NonSerialized] List<AudioClip> played;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool isPlaying { get { return playing && m_Clip != null; } }

		/// <summary>Host/tests: every clip Play and PlayOneShot were asked for, in order.</summary>
		public List<AudioClip> PlayedClips { get { return played ?? (played = new List<AudioClip>()); } }

		public void Play()
		{
			if (m_Clip == null) return;
			playing = true;
			PlayedClips.Add(m_Clip);
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) PlayedClips.Add(clip); }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
	}
}
