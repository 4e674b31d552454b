// Group J content: the routines display of the player (the ghost that walks an NPC's schedule and leaves time-stamped markers),
// the police HUD's wanted stars, and the police that a chase brings besides its cars: the drone, the helicopter and the wandering policeman.
using System.Collections.Generic;
using Fusion;
using HighlightPlus;
using Micosmo.SensorToolkit;
using MinimapRadar;
using Pathfinding;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>Where the wandering policeman walks his beat: the street beyond the residence's grounds.</summary>
	public static readonly Vector3 PoliceBeat = new Vector3(-20f, 0.1f, 24f);

	/// <summary>The player's parts for NPCs and police: the routines display with its ghost walker, and the wanted stars of the HUD.</summary>
	static void BuildPlayerNpcParts(FPP_Player player)
	{
		DisplayRoutines routines = Add<DisplayRoutines>("RoutinesDisplay", player.gameObject);
		routines.player = player;
		routines.npcColor = new Color32(255, 200, 0, 255);
		routines.activateClip = new AudioClip { name = "Routines" };
		RoutineAI ghost = Prefab<RoutineAI>("RoutineAI");
		ghost.myAI = ghost.gameObject.AddComponent<RichAI>();
		ghost.myAI.maxSpeed = 4f;
		ghost.groundSensor = Add<RaySensor>("GroundSensor", ghost.gameObject);
		ghost.groundSensor.transform.localPosition = Vector3.up;
		ghost.groundSensor.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		ghost.groundSensor.Length = 2f;
		ghost.footstepPrefab = Engine.CreatePrefab("Footstep");
		ghost.footstepPrefab.AddComponent<SpriteRenderer>();
		ghost.routineMarker = Blanked(Prefab<RoutineMarker>("RoutineMarker"));
		routines.routineAI = ghost;
		player.routinesDisplayer = routines;

		PoliceUI stars = Blanked(Add<PoliceUI>("PoliceStars", player.mainCanvas.gameObject));
		stars.player = player;
		stars.starsAnim.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
		for (int i = 0; i < 3; i++) stars.starsFilled.Add(Child("Star" + i, stars.starsAnim.gameObject, false));
	}

	/// <summary>The police that a chase brings besides the cars: a drone (at two stars, where the preset allows it), a helicopter
	/// (at three stars) with the spots they come from, and the policeman who walks his beat where the preset or the location's alert has him.</summary>
	static void BuildPoliceAir(PoliceManager police, GameObject world)
	{
		police.droneSpawn = Child("PoliceDroneSpawn", police.gameObject).transform;
		police.droneSpawn.position = PoliceSpawn + new Vector3(0f, 8f, 0f);
		police.heliSpawn = Child("HelicopterSpawn", police.gameObject).transform;
		police.heliSpawn.position = PoliceSpawn + new Vector3(20f, 30f, 0f);

		PoliceDrone drone = Prefab<PoliceDrone>("PoliceDrone");
		drone.gameObject.AddComponent<NetworkObject>();
		drone.gameObject.AddComponent<NetworkTransform>();
		drone.highlight = drone.gameObject.AddComponent<HighlightEffect>();
		drone.groundSensor = Add<RaySensor>("GroundSensor", drone.gameObject);
		drone.groundSensor.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		drone.groundSensor.Length = 30f;
		drone.sightSensor = Add<RaySensor>("SightSensor", drone.gameObject);
		drone.sfxSource = drone.gameObject.AddComponent<AudioSource>();
		drone.yellClips.Add(new AudioClip { name = "Drone yell" });
		drone.minimapIcon = Add<MinimapItem>("MinimapIcon", drone.gameObject);
		drone.minimapIcon.enabled = false;
		police.policeDronePrefab = drone.GetComponent<NetworkObject>();

		PoliceHelicopter heli = Prefab<PoliceHelicopter>("PoliceHelicopter");
		heli.gameObject.AddComponent<NetworkObject>();
		heli.gameObject.AddComponent<NetworkTransform>();
		heli.groundSensor = Add<RaySensor>("GroundSensor", heli.gameObject);
		heli.groundSensor.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		heli.groundSensor.Length = 60f;
		heli.sightSensor = Add<RaySensor>("SightSensor", heli.gameObject);
		heli.shootSensor = Add<RaySensor>("ShootSensor", heli.gameObject);
		heli.shootSensor.Length = 80f;
		heli.groundImpact = Prefab<NetworkObject>("BulletImpact");
		heli.sfx = heli.gameObject.AddComponent<AudioSource>();
		heli.seenPlayerClip = new AudioClip { name = "Get down" };
		heli.gunshotClips.Add(new AudioClip { name = "Rifle shot" });
		police.helicopterPrefab = heli.GetComponent<NetworkObject>();

		WanderingPolice beat = Add<WanderingPolice>("WanderingPolice");
		beat.gameObject.AddComponent<NetworkObject>();
		NPC cop = BuildNpc(Child("Officer on the beat", beat.gameObject), "Officer");
		cop.isWanderingPolice = true; // the beat's policeman keeps his routine; police cars bring the isPolice ones
		cop.hasWeapon = true;
		cop.possesionNumber = "";
		cop.transform.position = PoliceBeat;
		var everyHour = new List<int>();
		for (int hour = 0; hour < 24; hour++) everyHour.Add(hour);
		NpcBehaviour(cop, "street", PoliceBeat, world).hours = everyHour;
		cop.gameObject.SetActive(false);
		beat.policeman = cop.gameObject;
		police.wanderingPoliceman = cop;
	}
}
