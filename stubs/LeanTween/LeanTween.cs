// Stand-in for the tweening library: move() slides a RectTransform's localPosition from where it is to a target
// over a time, frame by frame on the engine clock (Time.deltaTime), as a coroutine on a hidden runner object
// that is kept across scene loads and made again when it is gone; cancel() stops the slides of an object.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween {

	class Runner : MonoBehaviour { }

	static Runner runner;
	static readonly List<KeyValuePair<GameObject, Coroutine>> tweens = new List<KeyValuePair<GameObject, Coroutine>>();

	public static void move (RectTransform rt, Vector3 to, float time) {
		if (runner == null) {
			GameObject go = new GameObject();
			go.name = "LeanTween";
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
			tweens.Clear();
		}
		tweens.Add(new KeyValuePair<GameObject, Coroutine>(rt.gameObject, runner.StartCoroutine(Move(rt, rt.localPosition, to, time))));
	}

	public static void cancel (GameObject go) {
		foreach (KeyValuePair<GameObject, Coroutine> t in tweens.FindAll(t => t.Key == go))
			runner.StopCoroutine(t.Value);
		tweens.RemoveAll(t => t.Key == go);
	}

	static IEnumerator Move (RectTransform rt, Vector3 from, Vector3 to, float time) {
		for (float t = 0f; t < time; ) {
			yield return null;
			if (rt == null)
				yield break;
			t += Time.deltaTime;
			rt.localPosition = Vector3.Lerp(from, to, Mathf.Clamp(t / time, 0f, 1f));
		}
		if (rt != null)
			rt.localPosition = to;
	}
}
