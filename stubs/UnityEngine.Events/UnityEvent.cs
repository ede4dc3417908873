// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> calls;
		List<UnityAction> Calls { get { return calls ?? (calls = new List<UnityAction>()); } }

		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveListener(UnityAction call) { Calls.RemoveAll(c => c.Equals(call)); }
		public void RemoveAllListeners() { Calls.Clear(); }

		/// <summary>Calls the listeners present when Invoke starts, in the order they were added.</summary>
		public void Invoke()
		{
			foreach (UnityAction c in Calls.ToArray()) c();
		}
	}
}
