// The player's break-in tools and gadgets: the stun gun, taser, crossbow with its darts, blowtorch, scanner, thermal goggles and invisibility cloak;
// where they lie in the hideout with a fence to vault, what the blowtorch cuts open in the Suburb, and the heat that thermal goggles show.
using Battlehub.MeshDeformer2;
using Fusion;
using HighlightPlus;
using Micosmo.SensorToolkit;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>What lies in the hideout's back row for the player to take: the gadgets, the ammunition packs and the drone.</summary>
	static readonly string[] s_GadgetsLying =
	{
		"Stun Gun", "Stun Gun Cartridge", "Taser", "Crossbow", "Sleep Dart", "Hack Dart", "Diversion Dart",
		"Blowtorch", "Scanner", "Thermal Goggles", "Invisibility Cloak", "Drone"
	};

	/// <summary>The gadgets in the player's hands, each a tool whose hands' model carries the script that its use (the weapon's use event or the script's own input) calls.</summary>
	static void BuildPlayerGadgets(FPP_Player player)
	{
		WeaponManager weapons = player.weaponManager;
		weapons.bodyImpactSoundPrefab = Prefab<NetworkObject>("Body Impact").gameObject;
		weapons.throwWeaponPos.localPosition = new Vector3(0f, 0f, 0.6f);
		RaySensor shot = weapons.GetComponentInChildren<SilencedPistol>(true).shotSensor;

		Weapon stun = Tool(weapons, "Stun Gun");
		stun.oneClick = true;
		stun.externalScriptAttack = true;
		stun.canZoomIn = true;
		stun.attackSensorRange = 8f;
		stun.ammoTypes.Add(AmmoPack("Stun Gun Cartridge", 3));
		StunGun gun = Blanked(stun.FPP_Object.AddComponent<StunGun>());
		gun.weaponManager = weapons;
		gun.cameraForce = Recoil(stun, player);
		gun.sparkPrefab = Prefab<NetworkObject>("Stun Sparks");
		gun.tazeImpactAudio = Prefab<NetworkObject>("Taze Impact");
		gun.shotSensor = shot;
		stun.triggerEventOnUse.AddListener(gun.TriggerAttack);

		Weapon taser = Tool(weapons, "Taser");
		taser.attacks = 1;
		taser.attackTimes = ListOf(0.8f);
		taser.attackDamageToNPC = 50f;
		taser.spawnBlood = false;
		Swing(taser, player);
		Taser sparks = Blanked(taser.FPP_Object.AddComponent<Taser>());
		sparks.manager = weapons;
		sparks.networkObj = player.GetComponent<NetworkObject>();

		Weapon crossbow = Tool(weapons, "Crossbow");
		crossbow.oneClick = true;
		crossbow.externalScriptAttack = true;
		crossbow.canZoomIn = true;
		crossbow.attackSensorRange = 30f;
		foreach (string dart in new[] { "Sleep Dart", "Hack Dart", "Diversion Dart" })
		{
			AmmoType darts = AmmoPack(dart, 3);
			darts.sleep = dart == "Sleep Dart";
			darts.hackElectronic = dart == "Hack Dart";
			darts.diversion = dart == "Diversion Dart";
			darts.shotPrefab = darts.diversion ? DiversionNoise() : Prefab<NetworkObject>(dart + " Stuck").gameObject;
			crossbow.ammoTypes.Add(darts);
		}
		Crossbow bow = Blanked(crossbow.FPP_Object.AddComponent<Crossbow>());
		bow.wepManager = weapons;
		bow.weapon = crossbow;
		bow.meshRebuilder = crossbow.FPP_Object.AddComponent<MeshDeformer>();
		bow.shootSound = Prefab<NetworkObject>("Crossbow Shot");
		bow.hackDartSound = Prefab<NetworkObject>("Hack Dart Beep");
		bow.cameraForce = Recoil(crossbow, player);
		bow.shotSensor = shot;
		crossbow.triggerEventOnUse.AddListener(bow.TriggerShot);
		DroneUpgrades(player, crossbow.ammoTypes.Find(darts => darts.diversion).shotPrefab);

		Weapon blowtorch = Tool(weapons, "Blowtorch");
		blowtorch.continousUse = true;
		Blowtorch torch = Blanked(blowtorch.FPP_Object.AddComponent<Blowtorch>());
		torch.manager = weapons;
		torch.networkObj = player.GetComponent<NetworkObject>();
		torch.blowtorchSensor = Sensor("BlowtorchSensor", player.cameraObject);
		torch.blowtorchSensor.Length = 1.5f;
		torch.blowtorchSensor.enabled = false;

		Weapon scanner = Tool(weapons, "Scanner");
		scanner.canAttack = false;
		Scanner scan = Blanked(scanner.FPP_Object.AddComponent<Scanner>());
		scan.player = player;
		scan.scannerSensor = Add<RangeSensor>("ScannerSensor", scanner.FPP_Object);
		scan.scannerSensor.enabled = false;
		scan.selectCategoryPage.AddComponent<RefreshLayoutUI>();
		scan.scanningPage.AddComponent<RefreshLayoutUI>();
		scan.objDetectedInfo.AddComponent<CanvasGroup>();
		scan.objDetectedInfo.AddComponent<FadeCanvasGroup>();
		scan.scanCategories.Add(new ScanType { displayName = "money", itemType = "money" });
		scan.scanCategories.Add(new ScanType { displayName = "notes", itemType = "notes" });
		scan.scanCategories.Add(new ScanType { displayName = "vip items", itemType = "vip item", needsUpgrade = true });

		Weapon goggles = Tool(weapons, "Thermal Goggles");
		goggles.continousUse = true;
		ThermalVision vision = player.thermalVision;
		vision.thermalEffect = player.cameraObject.AddComponent<CameraFilterPack_Colors_Adjust_ColorRGB>();
		vision.thermalEffect.enabled = false;
		vision.handSway = weapons.handSway;
		GadgetEvents putOn = player.gameObject.AddComponent<GadgetEvents>();
		putOn.goggles = goggles;
		putOn.vision = vision;
		goggles.triggerEventOnStopUsing.AddListener(vision.DisableVision);

		Weapon cloak = Tool(weapons, "Invisibility Cloak");
		cloak.canAttack = false;
		InvisibilityTool invisibility = Blanked(cloak.FPP_Object.AddComponent<InvisibilityTool>());
		invisibility.player = player;
		invisibility.timeTxt.gameObject.SetActive(false);
	}

	/// <summary>The drone's upgrade modules, which the drone's manager knows by their IDs: loot held in the hand whose use installs it into the drone in the inventory.
	/// The beeper lets the drone sound a noise (a diversion dart's) that draws the NPCs within earshot; the scanner (with its sweep on the drone's camera) marks what lies around the drone.</summary>
	static void DroneUpgrades(FPP_Player player, GameObject noise)
	{
		Item drone = s_Items["Drone"];
		DroneController flying = drone.droneSpawnPrefab.GetComponent<DroneController>();
		flying.beeperAlertPrefab = noise.GetComponent<NetworkObject>();
		flying.scannerEffect = flying.camTransform.gameObject.AddComponent<TerrainScannerDEMO.SensorDetector>();
		foreach (string kind in new[] { "beeper", "scanner" })
		{
			Item module = HideoutItem("Drone " + kind + " module", 300);
			module.isLoot = module.isItemUpgrade = true;
			module.itemToUpgrade = drone;
			module.upgradeID = "drone_" + kind;
			player.droneManager.allUpgrades.Add(new DroneUpgrade { upgradeID = module.upgradeID, upgradeName = "drone " + kind, upgradeDesc = "", unlockBeeper = kind == "beeper", unlockScanner = kind == "scanner" });
		}
	}

	/// <summary>An ammunition item, picked up as a pack of the given count for the weapons that fire it.</summary>
	static AmmoType AmmoPack(string name, int count)
	{
		Item ammo = ItemAsset(name);
		ammo.isAmmo = true;
		ammo.itemDropPrefab.GetComponent<Pickupable>().addAmount = count;
		return new AmmoType { ammoItem = ammo };
	}

	/// <summary>The kick of a shot, which the gun's script plays on the player's camera.</summary>
	static AddForceToCamera Recoil(Weapon tool, FPP_Player player)
	{
		AddForceToCamera force = tool.FPP_Object.AddComponent<AddForceToCamera>();
		force.viaScript = true;
		force.cameraShake = player.cameraShake;
		return force;
	}

	/// <summary>What a diversion dart leaves where it lands: a noise that draws the NPCs within earshot to the spot.</summary>
	static GameObject DiversionNoise()
	{
		AlertToLocation noise = Prefab<AlertToLocation>("Diversion Noise");
		noise.gameObject.AddComponent<NetworkObject>();
		RangeSensor earshot = noise.gameObject.AddComponent<RangeSensor>();
		earshot.Sphere.Radius = 12f;
		earshot.IgnoreTriggerColliders = false;
		noise.gameObject.AddComponent<GadgetEvents>().noise = noise;
		noise.destroyTime = 2f;
		return noise.gameObject;
	}

	/// <summary>The heat that thermal goggles outline.</summary>
	static HighlightProfile ThermalProfile()
	{
		HighlightProfile heat = ScriptableObject.CreateInstance<HighlightProfile>();
		heat.name = "Thermal";
		heat.outlineColor = new Color(1f, 0.4f, 0f, 1f);
		return heat;
	}

	/// <summary>The hideout's back row: the gadgets lying on the floor (for a new save), and a garden fence that the player vaults by jumping at it.</summary>
	static void BuildHideoutGadgets()
	{
		if (NewHideout) for (int i = 0; i < s_GadgetsLying.Length; i++)
		{
			Vector3 at = new Vector3(3f + (i % 6) * 1.5f, 0.25f, i < 6 ? -16f : -18f);
			Object.Instantiate(s_Items[s_GadgetsLying[i]].itemDropPrefab, at, Quaternion.identity).name = s_GadgetsLying[i];
		}

		BoxCollider fence = Add<BoxCollider>("Garden Fence");
		fence.gameObject.tag = "Fence";
		fence.transform.position = new Vector3(14f, 0.8f, -18.5f);
		fence.size = new Vector3(0.1f, 1.4f, 1f);
	}

	/// <summary>At the Suburb's far end, a garden shed whose door is padlocked: only a blowtorch cuts the lock.</summary>
	static void BuildSuburbShed()
	{
		Openable door = Add<Openable>("Shed door");
		door.transform.position = new Vector3(0f, 1.1f, 60f);
		door.gameObject.AddComponent<NetworkObject>();
		door.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
		door.gameObject.AddComponent<AudioSource>();
		door.isLocked = true;
		door.openByRotation = true;
		door.openedEulerAngles = new Vector3(0f, 90f, 0f);
		Blanked(door).windowEnterables = null;
		BlowtorchObject padlock = door.gameObject.AddComponent<BlowtorchObject>();
		padlock.unlockSound = new AudioClip { name = "Lock falls" };
	}
}

/// <summary>The gadgets' persistent calls that take a fixed argument or none, which a scene holds but Instantiate can't copy from a lambda: each copy wires its own on Awake.
/// The thermal goggles' use puts them on (ActivateVision with its delay); the diversion noise's sensor alerts on its first detection;
/// the drone's spot sensor marks what it sees and its interact sensor finds what it can hack or take back.</summary>
public sealed class GadgetEvents : MonoBehaviour
{
	public Weapon goggles;
	public ThermalVision vision;
	public AlertToLocation noise;
	public DroneController drone;

	void Awake()
	{
		if (goggles != null) goggles.triggerEventOnUse.AddListener(() => vision.ActivateVision());
		if (noise != null) noise.GetComponent<RangeSensor>().OnDetected.AddListener(g => noise.SensorDetected());
		if (drone == null) return;
		drone.sensor.OnDetected.AddListener(g => drone.SpotSensorDetected());
		drone.interactSensor.OnDetected.AddListener(g => drone.InteractDetected());
		drone.interactSensor.OnLostDetection.AddListener(g => drone.InteractLost());
	}
}
