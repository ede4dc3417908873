// Base of the tests: each test gets a fresh engine stand-in, event system and PlayerPrefs file, and
// the boot scene of the example host (BootScene) when it asks for a started game.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using WelbeVel.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Support
{
	public abstract class GameTest : IDisposable
	{
		protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N") + ".playerprefs");

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
			EngineHost.Reset();
			typeof(EventSystem).GetField("instanceInternal", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			foreach (string e in new[] { "onBillerReady", "onTransactionsRestored", "onPurchaseCancelled", "onPurchaseFailed", "onPurchaseCompleteEvent" })
				typeof(Unibiller).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		public virtual void Dispose()
		{
			EngineHost.Reset();
			File.Delete(PrefsFile);
		}

		/// <summary>Runs after BootScene.Build inside the boot scene, for a test that gives the game more data.</summary>
		protected Action BootExtra;

		/// <summary>Starts the game as the host does: boot scene, MainManager.Start, until the menu scene is loaded.</summary>
		protected void StartGame(Action menu = null, Action loading = null, Action game = null)
		{
			BootScene.Register(menu, loading, game);
			if (BootExtra != null) EngineHost.RegisterScene(0, () => { BootScene.Build(); BootExtra(); });
			EngineHost.LoadScene(0);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == Constants.MENU_SCREEN_SCENE_NUMBER, 10));
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>Clears the engine and loads the game again in this process from the same PlayerPrefs file.</summary>
		protected void RestartProcess(Action menu = null, Action loading = null, Action game = null)
		{
			EngineHost.Reset();
			typeof(EventSystem).GetField("instanceInternal", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			StartGame(menu, loading, game);
		}

		protected static T Set<T>(T target, string field, object value) { return BootScene.Set(target, field, value); }

		protected internal static object Get(object target, string field)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) return f.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>A scene object built inactive, given its fields, then activated, as a scene load does.</summary>
		protected static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			T c = go.AddComponent<T>();
			if (setup != null) setup(c);
			go.SetActive(true);
			return c;
		}
	}
}
