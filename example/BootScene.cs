// The host's part of the boot scene: it builds the objects that the boot scene and its assets hold
// (the engine would load them from the scene file) and says what each scene index holds.
using System;
using System.Reflection;
using Traffic;
using UnityEngine;

/// <summary>
/// Builds in code the objects the boot scene and its assets would hold: each manager is a new
/// GameObject carrying one component, and its data is made from ScriptableObjects and prefabs
/// passed to EngineHost.MakePrefab. Set fills serialized fields, private ones included, through
/// reflection. Register maps scene 0 to Build, and the menu, loading and game indexes to the given
/// builders. Build creates SaveScore first and MainManager last, after every other manager has its
/// data.
/// </summary>
public static class BootScene
{
	/// <summary>Sets a serialized field, private ones too, as the scene file would.</summary>
	public static T Set<T>(T target, string field, object value)
	{
		// The loop climbs from the runtime type through its base types because GetField with
		// NonPublic does not return private fields that a base class declares.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(target, value); return target; }
		}
		// Thrown when no type in the chain declares the field, so a misspelled name fails at once
		// instead of leaving the field at its default.
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>Registers the boot scene and empty builders for the menu, loading and game scenes.</summary>
	public static void Register(Action menu = null, Action loading = null, Action game = null)
	{
		EngineHost.RegisterScene(0, Build);
		// A null builder becomes an empty one, so the index is still registered and loads with
		// nothing in it.
		EngineHost.RegisterScene(Constants.MENU_SCREEN_SCENE_NUMBER, menu ?? (() => { }));
		EngineHost.RegisterScene(Constants.LOADING_SCREEN_SCENE_NUMBER, loading ?? (() => { }));
		EngineHost.RegisterScene(Constants.GAME_LEVEL_1_SCENE_NUMBER, game ?? (() => { }));
	}

	public static T Manager<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>A level prefab with no parts yet; the first level of a pack comes unlocked.</summary>
	public static Level LevelPrefab(string name, bool unlocked = false)
	{
		var go = new GameObject(name);
		var level = go.AddComponent<Level>();
		var spawn = new GameObject("SpawnPoint").transform;
		// Passing false keeps the child's local position at zero, so the spawn point sits at the
		// level root.
		spawn.SetParent(go.transform, false);
		level.spawnPoint = spawn;
		level.TheLevelParts = new System.Collections.Generic.List<LevelPart>();
		level.MyDifficulty = ScriptableObject.CreateInstance<Difficulty>();
		level.Unlocked = unlocked;
		EngineHost.MakePrefab(go);
		return level;
	}

	public static Mission DailyMission(int index, string title, Mission.MissionGoal.TypeOfMissionGoal goal, int border, int gold)
	{
		var m = new Mission(index);
		// These three lists get empty arrays rather than being left null.
		Set(m, "notAvailableWhenTheseMissionsAreCurrentlyPlayed", new int[0]);
		Set(m, "notAvailableWhenTheseMissionsHaveBeenPlayed", new int[0]);
		Set(m, "notAvailableWhenTheseMissionsHaveNotBeenPlayed", new int[0]);
		m.DailyMission = true;
		m.NameOfMission = title;
		m.MissionDescription = title + " in one level";
		m.CompleteDescription = title + ": done";
		// Each daily mission has exactly one goal and one reward. For "Speedster", the goal border
		// is 40 and the reward is 150 gold, which Program prints as element [0].
		m.AllMissionGoalsOfThisMission = new[] { new Mission.MissionGoal { MyTypeOfMission = goal, MissionBorder = border } };
		m.AllMissionRewardsOfThisMission = new[] { new Mission.MissionReward { MyTypeOfReward = Mission.MissionReward.TypeOfReward.Gold, AmountOrIndex = gold } };
		m.CheckThisMissionAtThisTime = Mission.CheckTime.CheckAtEndOfLevel;
		m.TheMissionGoalsShouldBeMatchedDuringThisDuration = Mission.Duration.Once;
		return m;
	}

	/// <summary>The boot scene: MainManager and the managers with their data.</summary>
	public static void Build()
	{
		Manager<SaveScore>("SaveScore");

		var pack = ScriptableObject.CreateInstance<LevelPack>();
		Set(pack, "nameOfPack", "City");
		Set(pack, "colorOfPack", Color.yellow);
		Set(pack, "pictureOfPack", new Texture2D(4, 4));
		// Only "Level 1" starts unlocked.
		Set(pack, "levelsOfThisPack", new[] { LevelPrefab("Level 1", true), LevelPrefab("Level 2") });
		Set(Manager<GameManager>("GameManager"), "allLevelPacks", new[] { pack });

		var carPrefab = new GameObject("Truck");
		// RCCCarControllerV2.Initialize takes this Rigidbody through GetComponent, and its Update
		// does nothing while playerRigid is null.
		carPrefab.AddComponent<Rigidbody>();
		var controller = carPrefab.AddComponent<RCCCarControllerV2>();
		EngineHost.MakePrefab(carPrefab);
		var car = ScriptableObject.CreateInstance<CarCustomization>();
		Set(car, "nameOfTheCar", "Truck");
		Set(car, "carPrefab", controller);
		car.Unlocked = true;
		var driverPrefab = new GameObject("Driver");
		driverPrefab.AddComponent<Animation>();
		var person = driverPrefab.AddComponent<AnimatedPerson>();
		EngineHost.MakePrefab(driverPrefab);
		var driver = ScriptableObject.CreateInstance<DriverCustomization>();
		Set(driver, "driver", person);
		driver.Unlocked = true;
		var customization = Manager<CustomizationManager>("CustomizationManager");
		Set(customization, "carData", new[] { car });
		Set(customization, "drivers", new[] { driver });

		var audio = Manager<AudioManager>("AudioManager");
		// Two distinct sources are set, so AudioManager's MusicSource and EffectsSource getters
		// find both fields filled and add no components.
		Set(audio, "musicSource", audio.gameObject.AddComponent<AudioSource>());
		Set(audio, "effectsSource", audio.gameObject.AddComponent<AudioSource>());
		// Each name matches an AudioClip field of AudioManager. Each clip has 44100 samples in one
		// channel at 44100 Hz, so it lasts one second.
		foreach (string clip in new[] { "music", "clickSound", "buySound", "checkPointSound", "levelCompleteSound", "audienceScreamSound" })
			Set(audio, clip, AudioClip.Create(clip, 44100, 1, 44100, false));

		// The index given to each mission equals its position in the array.
		Set(Manager<MissionManager>("MissionManager"), "allMissions", new[] {
			DailyMission(0, "Careful driver", Mission.MissionGoal.TypeOfMissionGoal.Less_Than_This_Mistakes, 1, 100),
			DailyMission(1, "Speedster", Mission.MissionGoal.TypeOfMissionGoal.More_Than_This_Speed, 40, 150),
			DailyMission(2, "On time", Mission.MissionGoal.TypeOfMissionGoal.More_Than_This_Time_Left_For_Level, 10, 200),
		});

		Manager<UnibillManager>("UnibillManager");
		Manager<MainManager>("MainManager");
	}
}
