// A heist location with a residence and its tenant, a ladder, the map's edge and the police that a call brings; the hideout's snipers;
// and the player's parts for the world: residence collider and panel, death and its camera, the drone.
using System.Collections.Generic;
using Enviro;
using Fusion;
using HighlightPlus;
using Micosmo.SensorToolkit;
using MinimapRadar;
using Pathfinding;
using TMPro;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class GameScenes
{
	/// <summary>The residence's number, its tenant's home spot (the tenant stands there facing away from the player's spawn), and the police cars' spawn.</summary>
	public const string ResidenceNumber = "010";
	/// <summary>The residence's grounds (its trigger volume), with the player's spawn inside.</summary>
	public static readonly Vector3 ResidenceCenter = new Vector3(0f, 2f, 4f), ResidenceSize = new Vector3(24f, 6f, 24f);
	public static readonly Vector3 TenantHome = new Vector3(0f, 0.1f, 8f);
	public static readonly Vector3 TenantKitchen = new Vector3(6f, 0.1f, 8f);
	public const int KitchenHour = 13;
	public static readonly Vector3 PoliceSpawn = new Vector3(40f, 0.1f, 0f);
	/// <summary>The foot of the garage ladder (its rungs face -z) and the roof it leads to.</summary>
	public static readonly Vector3 LadderFoot = new Vector3(-6f, 0.1f, 0f);
	public static readonly Vector3 RoofTop = new Vector3(-6f, 4.1f, 2f);
	/// <summary>The strip past the edge of the map, whose trigger is tagged MapExit.</summary>
	public static readonly Vector3 MapEdge = new Vector3(0f, 0.1f, -30f);
	/// <summary>The crew's truck, behind the player's spawn and outside the grounds; the run pinboard stands beside it.</summary>
	public static readonly Vector3 ResidenceTruck = new Vector3(0f, 0f, -12f);

	static void BuildResidence()
	{
		WorldManager wm = BuildWorld("Ground", 200f, new Vector3(0f, 1f, 0f), 1);
		GameObject world = wm.gameObject;
		Add<AstarPath>("Pathfinding");
		wm.difficultyManager.presets.AddRange(DifficultyPresets());
		wm.musicManager = Blanked(Add<MusicManager>("MusicManager", world));
		wm.musicManager.suspenseMusic.Add(new AudioClip { name = "Suspense" });
		wm.musicManager.volumesPerMusic.Add(0.2f);
		wm.policeManager = BuildPolice(world);
		wm.thermalProfile = ThermalProfile();
		wm.gameModes.sequenceOnMapBounds = Voices("map bounds warning");
		wm.gameModes.sequenceOnMapBoundsDeath = Voices("map bounds sniper");
		wm.setLocationSecurityPref = "residence_security";
		wm.spawnPoints[0].lobbyCamPosOnLeave = Child("LeaveCamera", world).transform;
		Blanked(wm);
		Blanked(Add<DroneDeliverySystem>("DroneDelivery")).gameObject.tag = "DroneDelivery";

		Posession home = Add<Posession>("Residence " + ResidenceNumber);
		home.gameObject.tag = "PosessionScript";
		home.gameObject.AddComponent<NetworkObject>();
		home.posessionNumber = ResidenceNumber;
		home.maxSecurityLevel = 3;
		Blanked(home);
		PosessionTrigger area = Add<PosessionTrigger>("ResidenceArea", home.gameObject);
		area.possesion = home;
		area.transform.position = ResidenceCenter;
		Trigger(area.gameObject, ResidenceSize);
		PosessionTrigger info = Add<PosessionTrigger>("ResidenceInfo", home.gameObject);
		info.possesion = home;
		info.isInfo = true;
		info.transform.position = ResidenceCenter;
		Trigger(info.gameObject, ResidenceSize);
		JobInstance job = Add<JobInstance>("Job: plant the package", home.gameObject); // the house's first job, saved by its number as the Suburb's side of the house saves it
		job.jobDesc = "plant the package";
		job.failOnMessage.Add("owner saw player");
		home.jobs.Add(job);

		NPC tenant = BuildNpc(Child("NPC Dave", null), "Dave");
		tenant.transform.position = TenantHome;
		tenant.messageOnSawPlayer = "owner saw player";
		var everyHourButLunch = new List<int>();
		for (int hour = 0; hour < 24; hour++) if (hour != KitchenHour) everyHourButLunch.Add(hour);
		NpcBehaviour(tenant, "living room", TenantHome, world).hours = everyHourButLunch;
		NpcBehaviour(tenant, "kitchen", TenantKitchen, world).hours = ListOf(KitchenHour);
		Pickupable key = SceneItem(HideoutItem("House key", 0), TenantKitchen + new Vector3(1f, 0.9f, 0f));
		key.assignedItem.isKey = true;
		tenant.worthwhileObjects.Add(key.gameObject);

		Ladder ladder = Add<Ladder>("GarageLadder");
		ladder.gameObject.AddComponent<NetworkObject>();
		ladder.transform.position = LadderFoot + new Vector3(0f, 2f, 0f);
		BoxCollider rails = ladder.gameObject.AddComponent<BoxCollider>();
		rails.size = new Vector3(0.6f, 5f, 0.2f);
		rails.center = new Vector3(0f, 0.5f, 0f);
		ladder.startClimbPosition = Child("ClimbStart", ladder.gameObject).transform;
		ladder.startClimbPosition.position = LadderFoot + new Vector3(0f, 0f, -0.5f);
		ladder.endClimbPosition = Child("ClimbEnd", ladder.gameObject).transform;
		ladder.endClimbPosition.position = LadderFoot + new Vector3(0f, 3.5f, -0.5f);
		ladder.fullyClimbPos = Child("OnRoof", ladder.gameObject).transform;
		ladder.fullyClimbPos.position = RoofTop;
		ladder.lookAt = ladder.transform;
		ladder.climbFootsteps.Add(new AudioClip { name = "Ladder step" });
		BoxCollider roof = Add<BoxCollider>("GarageRoof");
		roof.transform.position = RoofTop + new Vector3(0f, -0.1f, 1f);
		roof.size = new Vector3(4f, 0.2f, 5f);

		GameObject mapExit = Child("MapExit", null);
		mapExit.tag = "MapExit";
		mapExit.transform.position = MapEdge;
		Trigger(mapExit, new Vector3(200f, 10f, 10f));

		SummaryManager summary = Blanked(Add<SummaryManager>("SummaryManager"));
		summary.gameObject.AddComponent<NetworkObject>();
		summary.allDeadAnim.clip = new AnimationClip { name = "AllDead" };
		summary.truckItems = Add<SaveTruckItems>("TruckItems", summary.gameObject);
		summary.truckItems.sensor = summary.truckItems.gameObject.AddComponent<TriggerSensor>();
		summary.truckItems.transform.position = ResidenceTruck;
		Trigger(summary.truckItems.gameObject, new Vector3(2f, 3f, 4f));
		wm.truckItemsSaver = summary.truckItems; // the crew's truck, whose loot the run pinboard counts
		summary.canvasObj.SetActive(false);
		wm.locations.Add(RunLocation(Residence, "residence", Residence));
		RunPinboard(ResidenceTruck + new Vector3(6f, 1.6f, 0f));
		BuildResidenceGarage();
	}

	/// <summary>A trigger volume on the object, its centre off the object's by the given offset.</summary>
	static void Trigger(GameObject owner, Vector3 size, Vector3 center = default)
	{
		BoxCollider box = owner.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = center;
		box.size = size;
	}

	/// <summary>The difficulty presets of the pinboard, Casual to Hard: what each does to the NPCs and the police.</summary>
	static List<DifficultyPreset> DifficultyPresets() => ListOf(
		new DifficultyPreset { difName = "Casual", descriptions = new List<string>(), npcSightAngle = 60f, hearDistanceMultiplier = 0.75f, npcSpotMultiplier = 0.75f, npcHearMultiplier = 0.75f, minWantedLevel = 1, maxWantedLevel = 2 },
		new DifficultyPreset { difName = "Normal", descriptions = new List<string>(), npcSightAngle = 75f, minWantedLevel = 1, maxWantedLevel = 3 },
		new DifficultyPreset { difName = "Hard", descriptions = new List<string>(), npcSightAngle = 85f, hearDistanceMultiplier = 1.5f, npcSpotMultiplier = 1.5f, npcHearMultiplier = 1.5f, minWantedLevel = 2, maxWantedLevel = 3, spawnPoliceDrones = true, policemanWander = true });

	/// <summary>An NPC as its prefab holds it: the AI agent, the head and spine bones, the sensors that LoadNPC looks up, the floating canvas, the minimap icon, its voices and the attack clips whose hit strikes the player.</summary>
	static NPC BuildNpc(GameObject root, string firstName)
	{
		root.tag = "NPC";
		root.AddComponent<NetworkObject>();
		root.AddComponent<NetworkTransform>();
		root.AddComponent<HighlightEffect>();
		root.AddComponent<Seeker>();
		LookAtIK look = root.AddComponent<LookAtIK>();
		NPC npc = root.AddComponent<NPC>();
		npc.firstName = firstName;
		npc.possesionNumber = ResidenceNumber;
		npc.AI = root.AddComponent<RichAI>();
		npc.animator = root.AddComponent<Animator>();
		Transform spine = Child("Spine", root).transform;
		spine.localPosition = new Vector3(0f, 1.1f, 0f);
		Transform head = Child("Head", spine.gameObject).transform;
		head.localPosition = new Vector3(0f, 0.5f, 0f);
		look.solver.head.transform = head;
		look.solver.spine = new[] { new IKSolverLookAt.LookAtBone { transform = spine } };

		foreach (string sensor in new[] { "SightSensor", "AttackSensor", "DroneSensor" }) Add<RaySensor>(sensor, root).transform.localPosition = head.localPosition + spine.localPosition;
		root.transform.Find("SightSensor").GetComponent<RaySensor>().DetectsOnLayers = 1 << 0 | 1 << PlayerLayer; // sees the world (Default) and the player, not Ignore Raycast
		npc.doorSensor = Add<RaySensor>("DoorSensor", root);
		npc.doorSensor.transform.localPosition = spine.localPosition;
		npc.doorCloseSensor = Add<RangeSensor>("DoorCloseSensor", root);
		npc.backSensor = Add<RaySensor>("BackSensor", root);
		npc.backSensor.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);

		Blanked(Add<NPC_Canvas>("Canvas", root));
		Add<ThermalObject>("Heat", root);
		Add<MinimapItem>("MinimapIcon", root).enabled = false;

		npc.voiceAsset = ScriptableObject.CreateInstance<NPC_Voices>();
		foreach (List<AudioClip> voices in new[] { npc.voiceAsset.randomAmbientVoices, npc.voiceAsset.startledVoices, npc.voiceAsset.beginChaseVoices, npc.voiceAsset.checkOutRandomVoices, npc.voiceAsset.endChaseVoices, npc.voiceAsset.takeOutPlayerVoices, npc.voiceAsset.scaredVoices, npc.voiceAsset.hurtVoices, npc.voiceAsset.interrogationSuccessVoices, npc.voiceAsset.interrogationFailVoices })
		{
			voices.Add(new AudioClip { name = firstName + " voice" });
		}
		npc.worthwhileMarker = Engine.CreatePrefab("WorthwhileMarker");
		Blanked(npc.worthwhileMarker.AddComponent<ExclamationMarker>());
		Blanked(npc);
		npc.weaponObject.SetActive(false);
		NpcAttackClip swing = root.AddComponent<NpcAttackClip>();
		swing.npc = npc;
		swing.hit = Child("AttackHit", root, false);
		swing.hit.AddComponent<AttackSensor>().npc = npc;
		BuildNpcMarkers(npc);
		return npc;
	}

	/// <summary>One routine of an NPC: a spot in the residence that it goes to at every hour.</summary>
	static NPC_Behaviour NpcBehaviour(NPC npc, string location, Vector3 point, GameObject parent)
	{
		NPC_Behaviour behaviour = Add<NPC_Behaviour>(npc.firstName + " " + location, parent);
		behaviour.locationName = location;
		behaviour.idle1 = true;
		behaviour.chance = 100;
		behaviour.pointToReach = behaviour.transform;
		behaviour.pointToReach.position = point;
		behaviour.pointToReach.rotation = npc.transform.rotation;
		npc.allBehaviours.Add(behaviour);
		return behaviour;
	}

	/// <summary>The police of the location: cars that come from the edge of the map with a policeman each, the dispatch radio, the search area on the minimap,
	/// and the drone, helicopter and wandering policeman (start/NpcExtras.cs).</summary>
	static PoliceManager BuildPolice(GameObject world)
	{
		PoliceManager police = Add<PoliceManager>("PoliceManager", world);
		police.gameObject.AddComponent<NetworkObject>();
		Transform carSpawn = Child("PoliceSpawn", police.gameObject).transform;
		carSpawn.position = PoliceSpawn;
		police.spawnPoints.Add(carSpawn);
		foreach (List<AudioClip> clips in new[] { police.policeCalledClips, police.policeDownClips, police.policeLeaveClips }) clips.Add(new AudioClip { name = "Dispatch" });

		PoliceCar car = Prefab<PoliceCar>("PoliceCar");
		GameObject body = car.gameObject;
		body.AddComponent<NetworkObject>();
		body.AddComponent<NetworkTransform>();
		body.AddComponent<NavmeshCut>();
		car.myAI = body.AddComponent<RichAI>();
		car.spotSensor = Add<RaySensor>("SpotSensor", body);
		car.spotSensor.transform.localPosition = new Vector3(0f, 1.5f, 0f);
		car.otherCarsSensor = Add<RangeSensor>("OtherCarsSensor", body);
		car.otherCarsSensor.transform.localPosition = new Vector3(0f, 0.8f, 2.5f);
		car.otherCarsSensor.Sphere.Radius = 0.5f;
		car.policemanSpawnPosition = Child("PolicemanSpawn", body).transform;
		car.policemanSpawnPosition.localPosition = new Vector3(2f, 0f, 0f);
		NPC cop = BuildNpc(Engine.CreatePrefab("Policeman"), "Officer");
		cop.isPolice = true;
		cop.hasWeapon = true; // armed, the policeman fights where a tenant flees
		car.policemen.Add(cop.GetComponent<NetworkObject>());
		Blanked(car);
		police.policeCar = car.GetComponent<NetworkObject>();
		BuildPoliceAir(police, world);
		Blanked(police);
		police.minimapSearchArea.gameObject.SetActive(false);
		return police;
	}

	/// <summary>The player's parts for the world outside the hideout: the residence collider and panel, the pain and blood of a hit,
	/// the drone and thermal vision that a death closes, the ragdoll and death camera of a death, the revived body, the ladder footsteps and the map-bounds sniper.</summary>
	static void BuildPlayerWorldParts(FPP_Player player)
	{
		GameObject root = player.gameObject;
		root.AddComponent<PlayerPosessionCollider>().player = player;
		player.painGruntClips.Add(new AudioClip { name = "Pain grunt" });
		player.bloodSpawner = Add<SpawnBlood>("BloodSpawner", root);
		player.bloodSpawner.groundSensor = Add<RaySensor>("GroundSensor", player.bloodSpawner.gameObject);
		player.bloodSpawner.groundSensor.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		player.bloodSpawner.bloodObjects.Add(Engine.CreatePrefab("Blood"));
		player.droneManager = Add<DroneManager>("DroneManager", root);
		player.droneManager.player = player;
		player.thermalVision = Blanked(Add<ThermalVision>("ThermalVision", player.cameraObject));
		player.thermalVision.player = player;
		player.climbLadderFootstep = Blanked(Add<PlaySound>("LadderFootsteps", root));
		player.climbLadderFootstep.gameObject.SetActive(false);

		PosessionUI panel = Blanked(Add<PosessionUI>("ResidencePanel", player.mainCanvas.gameObject));
		panel.player = player;
		panel.refreshLayout = panel.gameObject.AddComponent<RefreshLayoutUI>();
		panel.personInfo = Blanked(Add<PersonInfoUI>("PersonInfo", panel.gameObject));
		panel.personInfo.mainScript = panel;
		panel.personInfo.gameObject.SetActive(false);
		panel.posessionHintObj = Child("Hint", panel.gameObject, false);
		Add<TextMeshProUGUI>("Text", panel.posessionHintObj);
		player.posessionUI = panel;

		RagdollBody ragdoll = Prefab<RagdollBody>("Ragdoll");
		ragdoll.gameObject.AddComponent<NetworkObject>();
		ragdoll.pelvis = Add<Rigidbody>("Pelvis", ragdoll.gameObject);
		ragdoll.pelvis.transform.localPosition = new Vector3(0f, 1f, 0f);
		ragdoll.pelvis.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.35f, 0.25f, 0.2f);
		ragdoll.head = Add<Rigidbody>("Head", ragdoll.pelvis.gameObject);
		ragdoll.head.transform.localPosition = new Vector3(0f, 0.6f, 0f);
		ragdoll.head.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		ragdoll.cameraFollow = ragdoll.head.transform;
		player.ragdollPrefab = ragdoll.gameObject;
		SpectateManager spectate = Prefab<SpectateManager>("DeathCamera");
		spectate.gameObject.tag = "MainCamera";
		spectate.cam = spectate.gameObject.AddComponent<Camera>();
		spectate.camOrbit = spectate.gameObject.AddComponent<CameraOrbit>();
		Blanked(spectate);
		spectate.nicknameObjUI.AddComponent<RefreshLayoutUI>();
		player.DeathCamera = spectate.gameObject;
		RessurectedAnimator standUp = Prefab<RessurectedAnimator>("RessurectedBody");
		standUp.gameObject.AddComponent<NetworkObject>();
		standUp.cameraFollow = Child("CameraFollow", standUp.gameObject).transform;
		standUp.groundSensor = Add<RaySensor>("GroundSensor", standUp.gameObject);
		player.ressurectBody = standUp.GetComponent<NetworkObject>();

		BuildPlayerDrone(player);

		BoundsSniper sniper = Prefab<BoundsSniper>("BoundsSniper");
		sniper.gameObject.AddComponent<NetworkObject>();
		player.boundsSniper = Blanked(sniper).gameObject;
		BuildPlayerBodyParts(player);
	}

	/// <summary>The hideout's snipers, on the hill over it: they shoot the players once the quota is failed.</summary>
	static void BuildHideoutSnipers(WorldManager wm)
	{
		if (wm.gameModes.quotaFailSequences.Count == 0) wm.gameModes.quotaFailSequences = Voices("quota failed");
		NPC_Sniper sniper = Add<NPC_Sniper>("Sniper");
		sniper.gameObject.AddComponent<NetworkObject>();
		sniper.transform.position = new Vector3(0f, 8f, 40f);
		sniper.sightSensor = Add<RaySensor>("SightSensor", sniper.gameObject);
		sniper.sniperSensor = Add<RaySensor>("SniperSensor", sniper.gameObject);
		sniper.sightSensor.Length = sniper.sniperSensor.Length = 150f;
		sniper.shootClips.Add(new AudioClip { name = "Sniper shot" });
		sniper.impactObj = Engine.CreatePrefab("BulletImpact");
		sniper.impactObj.AddComponent<NetworkObject>();
		Blanked(sniper);
		sniper.sniperFlare.SetActive(false);
	}

	/// <summary>The drone in the player's hands (its item, whose use launches the drone, and its drop prefab left where a far drone is called back), the markers that it places and the gamepad held while flying it.</summary>
	static void BuildPlayerDrone(FPP_Player player)
	{
		Item item = ItemAsset("Drone");
		item.isWeapon = true;
		DroneController drone = Prefab<DroneController>("Drone");
		drone.gameObject.AddComponent<NetworkObject>();
		drone.gameObject.AddComponent<Rigidbody>().useGravity = false;
		drone.camTransform = Add<Camera>("DroneCamera", drone.gameObject).transform;
		drone.sensor = Add<RaySensor>("SpotSensor", drone.camTransform.gameObject);
		drone.sensor.Length = 30f;
		drone.frontSensor = Add<RaySensor>("FrontSensor", drone.gameObject);
		drone.backSensor = Add<RaySensor>("BackSensor", drone.gameObject);
		drone.backSensor.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		drone.interactSensor = Add<RaySensor>("InteractSensor", drone.camTransform.gameObject);
		drone.interactSensor.Length = 2.5f;
		drone.gameObject.AddComponent<GadgetEvents>().drone = drone;
		drone.scannerSensor = Add<RangeSensor>("ScannerSensor", drone.gameObject);
		drone.noiseEffect = drone.camTransform.gameObject.AddComponent<CameraFilterPack_NewGlitch4>();
		drone.glitchEffect = drone.camTransform.gameObject.AddComponent<CameraFilterPack_FX_Glitch1>();
		drone.prompt = Blanked(Add<InteractPrompt>("Prompt", drone.gameObject));
		drone.refreshControlsLayout = Add<RefreshLayoutUI>("Controls", drone.gameObject);
		Blanked(drone);
		drone.upgradesObject.AddComponent<RefreshLayoutUI>();
		drone.upgradesObject.SetActive(false);
		DroneMarker marker = Prefab<DroneMarker>("DroneMarker");
		marker.gameObject.tag = "DroneMarker";
		marker.gameObject.AddComponent<NetworkObject>();
		marker.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		drone.markerPrefab = Blanked(marker).gameObject;
		drone.markerColors.AddRange(new Color32[] { Color.red, Color.green, Color.blue });
		drone.droneScannerIndicator = Prefab<Waypoint_Indicator>("Waypoint_Indicator"); // what the scanner marks, each replaced by the next scan
		drone.droneScannerIndicator.gameObject.tag = "DroneWaypoint";
		item.droneSpawnPrefab = drone.gameObject;

		Weapon hands = Add<Weapon>("Drone", player.weaponManager.gameObject);
		hands.assignedItem = item;
		hands.oneClick = true;
		hands.externalScriptAttack = true;
		hands.triggerEventOnUse.AddListener(player.droneManager.ActivateDrone);
		player.weaponManager.weapons.Add(hands);
		Weapon gamepad = Add<Weapon>("Drone Gamepad", player.weaponManager.gameObject);
		gamepad.canAttack = false;
		player.weaponManager.weapons.Add(gamepad);
	}
}

/// <summary>An NPC's attack clips: while its melee attack lasts, each swing (as long as an attack at speed 1) turns on the hit object at its hit time, as the clip's keyframe does.</summary>
public sealed class NpcAttackClip : MonoBehaviour
{
	public NPC npc;
	public GameObject hit;
	public float hitTime = 0.3f, swingTime = 0.5f;
	float m_Swing;

	void Update()
	{
		m_Swing = npc.meleeAttack ? m_Swing + Time.deltaTime * npc.attackSpeed : 0f;
		if (m_Swing >= swingTime) m_Swing -= swingTime;
		hit.SetActive(m_Swing >= hitTime);
	}
}
