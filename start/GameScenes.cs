// The scenes of the build, and what a scene file would hold: the start builds, in code, the objects that the game's code looks up or that carry its components.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameScenes
{
	public static readonly string[] Build = { "Logos", "MainMenu", "PrisonScene", "Lobby", "PlayerHideout", "Benchmark", Residence, Location };

	/// <summary>What a run of the start goes for: the local player spawned in the hideout, its save loaded.</summary>
	public static string Goal => "PlayerHideout";

	public static bool Reached()
	{
		WorldManager wm = WorldManager.Instance;
		return SceneManager.GetActiveScene().name == Goal && wm != null && wm.localPlayer != null && wm.localPlayer.spawnedAndReady;
	}

	/// <summary>What the player does in the active scene, once a frame (after LateUpdate).</summary>
	static Action s_Player;

	public static void Register()
	{
		Engine.Scenes.Clear();
		Engine.Scenes.AddRange(Build);
		Engine.Resources["Prefabs/LoadCircle"] = Engine.CreatePrefab("LoadCircle");
		s_Player = null;
		Engine.AfterLateUpdate -= Play;
		Engine.AfterLateUpdate += Play;
		Engine.BuildScene = scene =>
		{
			s_Player = null;
			switch (scene.name)
			{
				case "Logos":
					BuildLogos();
					break;
				case "MainMenu":
					BuildMainMenu();
					break;
				case "PrisonScene":
					BuildPrison();
					break;
				case "Lobby":
					BuildLobby();
					break;
				case "PlayerHideout":
					BuildHideout();
					break;
				case Location: BuildSuburb(); break;
				case "Benchmark": BuildBenchmark(); break;
				case Residence: BuildResidence(); break;
			}
		};
	}

	static void Play() => s_Player?.Invoke();

	/// <summary>A component on a new object of the scene (or of a prefab, under its parent).</summary>
	public static T Add<T>(string name, GameObject parent = null) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	/// <summary>A new object, under its parent if one is given.</summary>
	static GameObject Child(string name, GameObject parent, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>A prefab asset with the component on its root.</summary>
	static T Prefab<T>(string name) where T : Component => Engine.CreatePrefab(name).AddComponent<T>();

	static T Blanked<T>(T c) where T : UnityEngine.Object
	{
		Engine.FillBlanks(c);
		return c;
	}

	static List<T> ListOf<T>(params T[] items) => new List<T>(items);

	static GameSettings BuildSettings()
	{
		GameSettings settings = Add<GameSettings>("GameSettings");
		settings.gameObject.tag = "GameSettings";
		settings.volume = SettingsVolume(settings.gameObject);
		return Blanked(settings);
	}

	static void BuildLogos()
	{
		BuildSettings();
		LogosScene logos = Add<LogosScene>("LogosScene");
		for (int i = 0; i < 2; i++)
		{
			logos.logos.Add(Add<CanvasGroup>("Logo" + i, logos.gameObject));
			logos.timePerLogo.Add(1.5f);
		}
	}
}
