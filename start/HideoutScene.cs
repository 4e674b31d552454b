// The player's hideout: the world manager with the managers of the game world, the lobby camera, the player's spawn point and a floor.
using System.Collections.Generic;
using Enviro;
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class GameScenes
{
	static void BuildHideout()
	{
		GameSettings settings = BuildSettings();
		Add<CursorLockManager>("CursorLockManager");
		Add<EventSystem>("EventSystem");
		Add<BoxCollider>("Floor").size = new Vector3(40f, 0.2f, 40f);

		WorldManager wm = Add<WorldManager>("WorldManager");
		GameObject world = wm.gameObject;
		world.tag = "WorldManager";
		world.AddComponent<NetworkObject>();
		wm.gameSettings = settings;
		wm.saveOnQuit = true;
		wm.networkPrefab = NetworkManagerPrefab();
		wm.loadManager = LoadManagerPrefab();
		wm.PlayerPrefab = PlayerPrefab();
		wm.enviro = Add<EnviroManager>("Enviro");

		wm.lobbyCamera = Child("LobbyCamera", world);
		wm.lobbyCamera.tag = "MainCamera";
		wm.lobbyCamera.AddComponent<Camera>();
		wm.lobbyCamera.AddComponent<AudioListener>();

		var spawn = new LocationSpawnPoint { truckSpawnPoint = Child("TruckSpawn", world).transform, playerSpawns = new List<Transform>() };
		for (int i = 0; i < 4; i++)
		{
			Transform place = Child("PlayerSpawn" + i, world).transform;
			place.position = new Vector3(i * 1.5f, 1f, 0f);
			spawn.playerSpawns.Add(place);
		}
		wm.spawnPoints.Add(spawn);

		wm.gameModes = Add<GameModes>("GameModes", world);
		wm.gameModes.gameModes.Add(StandardMode());
		wm.quotaManager = Add<QuotaManager>("QuotaManager", world);
		wm.difficultyManager = Add<DifficultyManager>("DifficultyManager", world);
		foreach (string name in new[] { "Casual", "Normal", "Hard" }) wm.difficultyManager.presets.Add(new DifficultyPreset { difName = name, descriptions = new List<string>() });
		wm.bonusManager = Add<BonusesManager>("BonusesManager", world);
		wm.furnitureManager = Add<FurnitureManager>("FurnitureManager", world);
		wm.victoryManager = Blanked(Add<VictoryManager>("VictoryManager", world));
		wm.victoryManager.canvasObject.SetActive(false);
		wm.challengesManager = Add<ChallengesManager>("ChallengesManager", world);
		wm.challengesManager.challengesBoard = Blanked(Add<ChallengeBoard>("ChallengeBoard", world));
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
	}
}
