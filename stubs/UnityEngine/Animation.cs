// Stand-in for the Unity engine (UnityEngine): legacy Animation and AnimationClip. Nothing moves;
// a played clip counts as playing for its length on Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Legacy animation clips that never animate: a played clip counts as playing until its length
	/// has passed on Time.time, and unlike in Unity, a clip's length can be set.
	/// </summary>
	public sealed class AnimationClip : Object
	{
		[SerializeField] float m_Length;
		/// <summary>Seconds; settable so that hosts can make clips.</summary>
		public float length { get { return m_Length; } set { m_Length = value; } }
	}

	public sealed class Animation : Behaviour
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] List<string> m_StateNames = new List<string>();
		[SerializeField] List<AnimationClip> m_StateClips = new List<AnimationClip>();
		[NonSerialized] AnimationClip playingClip;
		[NonSerialized] string playingName;
		[NonSerialized] float playStart;

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		public bool isPlaying { get { return playingClip != null && Time.time < playStart + playingClip.length; } }
		public bool IsPlaying(string name) { return isPlaying && playingName == name; }

		public void AddClip(AnimationClip clip, string newName)
		{
			int i = m_StateNames.IndexOf(newName);
			if (i >= 0) m_StateClips[i] = clip;
			else { m_StateNames.Add(newName); m_StateClips.Add(clip); }
		}

		public AnimationClip GetClip(string name)
		{
			int i = m_StateNames.IndexOf(name);
			if (i >= 0) return m_StateClips[i];
			return m_Clip != null && m_Clip.name == name ? m_Clip : null;
		}

		public bool Play()
		{
			return m_Clip != null && Begin(m_Clip.name, m_Clip);
		}

		public bool Play(string animation)
		{
			AnimationClip c = GetClip(animation);
			if (c == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return Begin(animation, c);
		}

		/// <summary>
		/// Switches clips at once, without the fade Unity gives.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		bool Begin(string name, AnimationClip c)
		{
			playingName = name;
			playingClip = c;
			playStart = Time.time;
			return true;
		}

		public void Stop() { playingClip = null; playingName = null; }
		public void Stop(string name) { if (playingName == name) Stop(); }
	}
}
