// Stand-in for the analytics plug-in: each event hit is logged and kept, in order, in Analytics.gua.Hits.
// Nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public static class Analytics {

	public static readonly Tracker gua = new Tracker();

	public class Tracker {
		public readonly List<(string category, string action, string label, int value)> Hits = new List<(string, string, string, int)>();

		public void sendEventHit (string category, string action, string label, int value) {
			Hits.Add((category, action, label, value));
			Debug.Log("Analytics hit: " + category + " / " + action + " / " + label + " / " + value);
		}
	}
}
