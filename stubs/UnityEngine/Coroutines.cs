// Stand-in for the Unity engine (UnityEngine): coroutines and what they wait on (YieldInstruction, Coroutine,
// WaitForSeconds, AsyncOperation), run once per frame after Update on the frame clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>A scene load in progress (Application.LoadLevelAsync). Held at 0.9 until allowSceneActivation.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Waiting;	// what the last yield returned
		internal int m_Frame;		// frame of the last yield
		internal double m_Until;	// clock time a WaitForSeconds ends
		internal bool m_Done;
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		/// <summary>Runs the routine at once up to its first yield, as Unity does.</summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
		{
			if (routine == null) return null;
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
			running.Add(co);
			if (parent != null) parent.m_Waiting = co;
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception e) { EngineHost.LogException(e); more = false; }
			if (co.m_Done) return;
			if (!more) { Finish(co); return; }
			object y = co.m_Routine.Current;
			co.m_Waiting = y;
			co.m_Frame = Time.frameCount;
			if (y is WaitForSeconds) co.m_Until = EngineHost.Clock + ((WaitForSeconds)y).m_Seconds;
			else if (y is IEnumerator) Start(co.m_Owner, (IEnumerator)y, co);
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			running.Remove(co);
			foreach (Coroutine w in running.ToArray())	// whoever waits on it goes on at once
				if (!w.m_Done && ReferenceEquals(w.m_Waiting, co)) Advance(w);
		}

		static bool Ready(Coroutine co)
		{
			object y = co.m_Waiting;
			if (y is WaitForSeconds) return EngineHost.Clock >= co.m_Until - 1e-6;
			if (y is Coroutine) return ((Coroutine)y).m_Done;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			if (y is WWW) return ((WWW)y).isDone;
			return Time.frameCount > co.m_Frame;
		}

		/// <summary>One pass per frame; a coroutine stops when its object is deactivated or destroyed.</summary>
		internal static void Step()
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.m_Done) continue;
				if (!co.m_Owner || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; running.Remove(co); }
				else if (Ready(co)) Advance(co);
			}
		}

		/// <summary>Stops one routine (by Coroutine or IEnumerator) or, with null, all of the owner's.</summary>
		internal static void Stop(MonoBehaviour owner, object which)
		{
			foreach (Coroutine co in running.ToArray())
				if (ReferenceEquals(co.m_Owner, owner) && (which == null || ReferenceEquals(co, which) || ReferenceEquals(co.m_Routine, which)))
				{
					co.m_Done = true;
					running.Remove(co);
				}
		}

		internal static void Clear() { running.Clear(); }
	}
}
