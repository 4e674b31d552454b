// The player's hideout: the world manager with the managers of the game world, the lobby camera, the player's spawn point and a floor.
using System.Collections.Generic;
using Enviro;
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class GameScenes
{
	/// <summary>What every scene of the game world holds: the settings, the cursor lock, the event system, the ground, and the world manager with its managers, lobby camera and one spawn point of <paramref name="places"/> places.</summary>
	static WorldManager BuildWorld(string ground, float size, Vector3 firstPlace, int places)
	{
		GameSettings settings = BuildSettings();
		Add<CursorLockManager>("CursorLockManager");
		Add<EventSystem>("EventSystem");
		BoxCollider floor = Add<BoxCollider>(ground);
		floor.size = new Vector3(size, 0.2f, size);
		floor.gameObject.isStatic = true;
		UICursor();

		WorldManager wm = Add<WorldManager>("WorldManager");
		GameObject world = wm.gameObject;
		world.tag = "WorldManager";
		world.AddComponent<NetworkObject>();
		wm.gameSettings = settings;
		wm.networkPrefab = NetworkManagerPrefab();
		wm.loadManager = LoadManagerPrefab();
		wm.PlayerPrefab = PlayerPrefab();
		wm.enviro = Add<EnviroManager>("Enviro");

		wm.lobbyCamera = Child("LobbyCamera", world);
		wm.lobbyCamera.tag = "MainCamera";
		wm.lobbyCamera.AddComponent<Camera>();
		wm.lobbyCamera.AddComponent<AudioListener>();

		var spawn = new LocationSpawnPoint { truckSpawnPoint = Child("TruckSpawn", world).transform, playerSpawns = new List<Transform>() };
		for (int i = 0; i < places; i++)
		{
			Transform place = Child(places == 1 ? "PlayerSpawn" : "PlayerSpawn" + i, world).transform;
			place.position = firstPlace + new Vector3(i * 1.5f, 0f, 0f);
			spawn.playerSpawns.Add(place);
		}
		wm.spawnPoints.Add(spawn);

		wm.gameModes = Add<GameModes>("GameModes", world);
		wm.gameModes.gameModes.Add(StandardMode());
		wm.quotaManager = Add<QuotaManager>("QuotaManager", world);
		wm.difficultyManager = Add<DifficultyManager>("DifficultyManager", world);
		wm.bonusManager = Add<BonusesManager>("BonusesManager", world);
		BuildBonuses(wm.bonusManager);
		wm.furnitureManager = Add<FurnitureManager>("FurnitureManager", world);
		wm.victoryManager = Blanked(Add<VictoryManager>("VictoryManager", world));
		wm.victoryManager.canvasObject.SetActive(false);
		wm.challengesManager = Add<ChallengesManager>("ChallengesManager", world);
		wm.challengesManager.challengesBoard = Blanked(Add<ChallengeBoard>("ChallengeBoard", world));
		return wm;
	}

	/// <summary>The bonuses of the game world: a golden card's, put in the delivery box, and the military receiver's, standing in the hideout.</summary>
	static void BuildBonuses(BonusesManager bonuses)
	{
		foreach (string name in new[] { "Golden card", "Police radio" })
		{
			BonusPenalty bonus = Add<BonusPenalty>(name, bonuses.gameObject);
			bonus.bonusName = name;
			bonus.bonusDesc = name + " desc";
			bonuses.allBonuses.Add(Blanked(bonus));
		}
		bonuses.allBonuses[0].freeFastDelivery = true;
		bonuses.allBonuses[1].reducePoliceSearchPointsBy = 1;
	}

	/// <summary>The virtual cursor that menus and screens of a scene switch on.</summary>
	static UICursorManager UICursor()
	{
		UICursorManager cursor = Add<UICursorManager>("UICursorManager");
		cursor.cursorCanvas = Child("CursorCanvas", cursor.gameObject, false);
		cursor.cursorController = Blanked(cursor.cursorCanvas.AddComponent<UICursorController>());
		return cursor;
	}

	const string HideoutSaveKey = "HideoutObjects";

	/// <summary>A new save: the hideout's saver has kept nothing yet, so the hideout's starting items are laid; afterwards the saver brings back what lay there.</summary>
	static bool NewHideout => !ES3.KeyExists(HideoutSaveKey, new ES3Settings(ES3.Location.File));

	static void BuildHideout()
	{
		WorldManager wm = BuildWorld("Floor", 40f, new Vector3(0f, 1f, 0f), 4);
		wm.saveOnQuit = true;
		// the saver keeps what the players placed and what lies there (moved over the network); the scene's own machines are built with it, its starting items only for a new save
		wm.sceneSaver = Add<SaveSceneObjects>("SceneSaver", wm.gameObject);
		wm.sceneSaver.saveKey = HideoutSaveKey;
		wm.sceneSaver.saveOnlyOfType = true;
		wm.sceneSaver.toSaveType = "NetworkTransform";
		foreach (string name in new[] { "Casual", "Normal", "Hard" }) wm.difficultyManager.presets.Add(new DifficultyPreset { difName = name, descriptions = new List<string>() });
		Blanked(wm);
		BuildHideoutSnipers(wm);
		BuildHideoutScoreboard(wm);

		DroneDeliverySystem delivery = Blanked(Add<DroneDeliverySystem>("DroneDelivery"));
		delivery.gameObject.tag = "DroneDelivery";
		BuildShop(wm);
		BuildRunHideout(wm);
		BuildHideoutExtras(wm);
		BuildHideoutMinigames(wm);
		BuildHideoutItems();
		BuildHideoutRoutinesBook();
	}
}
