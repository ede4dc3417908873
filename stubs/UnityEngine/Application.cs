// Stand-in for the Unity engine (UnityEngine): Application (scene loading, OpenURL, Quit), Time and Screen.
namespace UnityEngine
{
	public static class Application
	{
		/// <summary>The last scene loaded with LoadLevel/LoadLevelAsync (additive loads leave it).</summary>
		public static int loadedLevel { get; internal set; }
		/// <summary>Scenes registered by the host (EngineHost.RegisterScene): highest index + 1.</summary>
		public static int levelCount { get { return EngineHost.LevelCount; } }

		/// <summary>Done at the end of the current frame (or of the next one, if called between frames).</summary>
		public static void LoadLevel(int index) { EngineHost.QueueLoad(index, false, null); }
		public static void LoadLevelAdditive(int index) { EngineHost.QueueLoad(index, true, null); }
		/// <summary>Progress stays at 0.9 while allowSceneActivation is false; once true the scene loads at a frame end.</summary>
		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation op = new AsyncOperation();
			return EngineHost.QueueLoad(index, false, op) ? op : null;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			EngineHost.OpenedUrls.Add(url);
		}

		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	/// <summary>The frame clock, advanced by EngineHost.Frame.</summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)EngineHost.Clock; } }
		public static int frameCount { get; internal set; }
	}

	/// <summary>Host-settable screen size (default 1280x720).</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
