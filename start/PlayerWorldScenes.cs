// The player's body, stealth, HUD, ladders and the map's bounds: the revive spot on the ragdoll, the minimap and the markers that face the player,
// the skill that shows an NPC's routines and its book, the residence's garage whose noise alerts the tenant, and the Suburb's far strip
// (z 40..50): bushes on a terrain, a banana, a ladder too short for a barn to carry to a shed, a pit that puts the fallen back and a deadly zone past the map's edge.
using Fusion;
using Micosmo.SensorToolkit;
using MinimapRadar;
using UnityEngine;
using UnityEngine.UI;
using Minimap = MinimapRadar.MinimapRadar;

public static partial class GameScenes
{
	/// <summary>The skill that lets the player mark an NPC to see its routines, and where its book lies in the hideout.</summary>
	public const string RoutinesSkill = "stalkerSkill";
	public static readonly Vector3 RoutinesBookSpot = new Vector3(17f, 0.25f, -17f);
	/// <summary>The residence's garage door and its switch (by the garage's north end), and the marker over the door.</summary>
	public static readonly Vector3 GarageSwitchSpot = new Vector3(-3.8f, 1.5f, 6f), GarageMarkerSpot = new Vector3(-6f, 3f, 6f);
	/// <summary>The Suburb's far strip: the bushes of its terrain, a banana, a low shed and a high barn with a ladder leaning on it, the pit and the deadly zone.</summary>
	public static readonly Vector3 BushTerrainCorner = new Vector3(-15f, 0f, 40f), BananaSpot = new Vector3(0f, 0.25f, 45f);
	public static readonly Vector3 LadderSpot = new Vector3(-32f, 0.1f, 44.7f), Shed = new Vector3(-38f, 1.55f, 47f), Barn = new Vector3(-32f, 3.05f, 47f);
	public static readonly Vector3 FallPit = new Vector3(-97f, -5f, 45f), DeadlyZone = new Vector3(97f, 1f, 45f);

	/// <summary>The player prefab's parts for these jobs: the revive spot of the ragdoll, the bush sounds, the routines skill,
	/// the marker sensor's reach and the minimap of the HUD with its icon prefab.</summary>
	static void BuildPlayerBodyParts(FPP_Player player)
	{
		RessurectTrigger revive = Add<RessurectTrigger>("RessurectTrigger", player.ragdollPrefab);
		revive.body = player.ragdollPrefab.GetComponent<RagdollBody>();
		revive.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.3f, 1.8f);
		player.bushMoveClips.Add(new AudioClip { name = "Bush rustle" });
		player.exclamationSensor.Length = 10f;

		Skill routines = Add<Skill>(RoutinesSkill, player.skillManager.gameObject);
		routines.skillID = RoutinesSkill;
		routines.skillName = "Stalker";
		routines.unlockNPCRoutines = true;
		player.skillManager.skills.Add(routines);

		Minimap radar = Add<Minimap>("Minimap", player.mainCanvas.gameObject);
		radar.mViewAvis = Minimap.ViewAxis.Y;
		radar.mDistanceRadius = 30f;
		radar.mRotateMapFromPlayerOrient = true;
		radar.mItemContainer = Child("Icons", radar.gameObject).AddComponent<RectTransform>();
		radar.mItemContainer.sizeDelta = new Vector2(200f, 200f);
		radar.mDisplayPrefab = Prefab<MinimapItemDisplay>("MinimapIcon");
		radar.mDisplayPrefab.gameObject.AddComponent<Image>();
	}

	/// <summary>An NPC's markers: its floating canvas faces the player and its anger bar grows with the distance; so does the marker of what it gives away.</summary>
	static void BuildNpcMarkers(NPC npc)
	{
		NPC_Canvas canvas = npc.GetComponentInChildren<NPC_Canvas>();
		canvas.canvasObj.AddComponent<LookAtPlayer>();
		canvas.angerUI.AddComponent<RectTransform>().sizeDelta = new Vector2(1f, 0.2f);
		canvas.angerUI.AddComponent<UISizeByDistance>().increaseMagnitude = 0.05f;
		npc.worthwhileMarker.AddComponent<LookAtPlayer>();
		npc.worthwhileMarker.AddComponent<SizeByDistance>().increaseMagnitude = 0.1f;
	}

	/// <summary>In the hideout, the routines skill's book lies on the floor of the back corner.</summary>
	static void BuildHideoutRoutinesBook() => SceneItem(SkillBook(RoutinesSkill, 100), RoutinesBookSpot);

	/// <summary>The residence's garage: its door, whose switch makes a noise that alerts the residence's NPCs in reach, and a marker over it.</summary>
	static void BuildResidenceGarage()
	{
		GarageDoor door = Add<GarageDoor>("Garage door");
		door.gameObject.AddComponent<NetworkObject>();
		door.transform.position = RoofTop + new Vector3(0f, -2f, 3.5f);
		door.alertNPCSound = Noise("Garage noise", 12f);
		Blanked(door).sound.clip = new AudioClip { name = "Garage motor", length = 3f };
		GarageSwitch button = Add<GarageSwitch>("Garage switch");
		button.gameObject.AddComponent<NetworkObject>();
		button.transform.position = GarageSwitchSpot;
		button.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.05f);
		button.garageDoor = door;
		Blanked(button);

		ExclamationMarker marker = Add<ExclamationMarker>("Garage marker");
		marker.transform.position = GarageMarkerSpot;
		marker.display = "garage";
		marker.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
		marker.gameObject.AddComponent<LookAtPlayer>();
		marker.gameObject.AddComponent<SizeByDistance>().increaseMagnitude = 0.1f;
		Blanked(marker);
	}

	/// <summary>A noise: a sphere that, once spawned, alerts the NPCs it reaches of the residence it stands in.</summary>
	static NetworkObject Noise(string name, float radius)
	{
		AlertToLocation noise = Prefab<AlertToLocation>(name);
		RangeSensor sphere = noise.gameObject.AddComponent<RangeSensor>();
		sphere.Sphere.Radius = radius;
		sphere.IgnoreTriggerColliders = false;
		noise.gameObject.AddComponent<NoiseEvents>();
		return noise.gameObject.AddComponent<NetworkObject>();
	}

	/// <summary>The Suburb's far strip (z 40..50): see the positions above.</summary>
	static void BuildSuburbFarStrip()
	{
		BushHide bushTrigger = Prefab<BushHide>("Bush trigger");
		Trigger(bushTrigger.gameObject, new Vector3(2f, 2f, 2f));
		GameObject bushModel = Engine.CreatePrefab("Bush");
		Terrain terrain = Add<Terrain>("Terrain");
		terrain.transform.position = BushTerrainCorner;
		terrain.terrainData = new TerrainData { size = new Vector3(10f, 1f, 10f), treePrototypes = new[] { new TreePrototype { prefab = Engine.CreatePrefab("Tree") }, new TreePrototype { prefab = bushModel } } };
		terrain.terrainData.treeInstances = new[] { new TreeInstance { position = new Vector3(0.2f, 0f, 0.5f), prototypeIndex = 1 }, new TreeInstance { position = new Vector3(0.5f, 0f, 0.9f) }, new TreeInstance { position = new Vector3(0.8f, 0f, 0.5f), prototypeIndex = 1 } };
		TerrainBushes bushes = terrain.gameObject.AddComponent<TerrainBushes>();
		bushes.bushPrefabs.Add(bushModel);
		bushes.bushTrigger = bushTrigger.gameObject;

		Item banana = ItemAsset("Banana");
		Banana peel = banana.itemDropPrefab.AddComponent<Banana>();
		Trigger(Child("Slip zone", peel.gameObject), new Vector3(0.6f, 0.4f, 0.6f));
		Blanked(peel);
		Object.Instantiate(banana.itemDropPrefab, BananaSpot, Quaternion.identity).name = "Banana";

		Item ladderItem = ItemAsset("Ladder");
		ladderItem.onPlaceSetKinematic = true;
		GameObject ladderDrop = ladderItem.itemDropPrefab;
		BoxCollider rails = ladderDrop.GetComponent<BoxCollider>();
		rails.size = new Vector3(0.6f, 3.4f, 0.2f);
		rails.center = new Vector3(0f, 1.7f, 0f);
		Ladder ladder = ladderDrop.AddComponent<Ladder>();
		ladder.startClimbPosition = Child("ClimbStart", ladderDrop).transform;
		ladder.startClimbPosition.localPosition = new Vector3(0f, 0f, 0.5f);
		ladder.endClimbPosition = Child("ClimbEnd", ladderDrop).transform;
		ladder.endClimbPosition.localPosition = new Vector3(0f, 2.9f, 0.5f);
		ladder.fullyClimbPos = Child("Over", ladderDrop).transform;
		ladder.fullyClimbPos.localPosition = new Vector3(0f, 2.9f, -1f);
		ladder.lookAt = ladderDrop.transform;
		ladder.topSensor = Add<RaySensor>("TopSensor", ladderDrop);
		ladder.topSensor.transform.localPosition = new Vector3(0f, 3.3f, 0f);
		ladder.topSensor.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		ladder.topSensor.Length = 1.5f;
		ladder.climbFootsteps.Add(new AudioClip { name = "Ladder step" });
		Object.Instantiate(ladderDrop, LadderSpot, Quaternion.Euler(0f, 180f, 0f)).name = "Ladder";
		foreach (var (name, at, size) in new[] { ("Shed", Shed, new Vector3(4f, 2.9f, 4f)), ("Barn", Barn, new Vector3(6f, 5.9f, 4f)) })
		{
			BoxCollider wall = Add<BoxCollider>(name);
			wall.transform.position = at;
			wall.size = size;
		}

		RespawnTrigger pit = Add<RespawnTrigger>("Fall pit");
		pit.gameObject.AddComponent<NetworkObject>();
		pit.transform.position = FallPit;
		Trigger(pit.gameObject, new Vector3(6f, 10.6f, 10f));
		pit.sensor = pit.gameObject.AddComponent<TriggerSensor>();
		pit.sensor.OnDetected.AddListener(g => pit.Detected());

		KillOutOfMap deadly = Add<KillOutOfMap>("Out of map");
		deadly.gameObject.AddComponent<NetworkObject>();
		deadly.sequence = Voices("turn back or be shot");
		deadly.sequenceAfterRespawn = Voices("shot out of the map");
		Blanked(deadly);
		OutOfMapTrigger zone = Add<OutOfMapTrigger>("Out of map zone", deadly.gameObject);
		zone.transform.position = DeadlyZone;
		zone.mainScript = deadly;
		Trigger(zone.gameObject, new Vector3(6f, 3f, 10f));
	}
}

/// <summary>The noise sensor's detection event calls the noise's SensorDetected(), which takes no argument, so each copy of the prefab wires it on Awake.</summary>
public sealed class NoiseEvents : MonoBehaviour
{
	void Awake()
	{
		AlertToLocation noise = GetComponent<AlertToLocation>();
		GetComponent<RangeSensor>().OnDetected.AddListener(detected => noise.SensorDetected());
	}
}
