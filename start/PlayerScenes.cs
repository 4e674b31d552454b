// The player's hands and tools, and the things in the hideout that the player handles: items to pick up, a crate to break and a music box.
using System.Collections.Generic;
using ES3Internal;
using Fusion;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>The item assets of the player's prefab, by name; the hideout's items are copies of their drop prefabs.</summary>
	static readonly Dictionary<string, Item> s_Items = new Dictionary<string, Item>();

	static void BuildPlayerTools(FPP_Player player)
	{
		player.GetComponent<CapsuleCollider>().center = Vector3.up;
		InteractPrompt prompt = Blanked(Add<InteractPrompt>("Prompt", Child("Prompts", player.interactUI.gameObject)));
		prompt.player = player;
		prompt.gameObject.SetActive(false);
		player.interactUI.prompt = prompt;
		player.messageAnimation.gameObject.AddComponent<RefreshLayoutUI>();
		player.cameraShake = Add<CameraShake>("CameraShake", player.cameraObject);
		player.footstepManager = Blanked(Add<FootstepManager>("Footsteps", player.gameObject));
		player.footstepManager.player = player;
		player.footstepManager.groundTypes.Add(new GroundSoundType { groundTag = "Concrete" });
		Aim(player.groundSensor, 0.5f, 90f);
		Aim(player.roofSensor, 1.8f, -90f);
		Aim(player.lowLedgeSensor, 0.35f, 0f);
		Aim(player.highLedgeSensor, 1.9f, 0f);

		PlayerInventory inventory = player.inventory;
		inventory.refreshLayoutInfo = inventory.itemInfoObj.AddComponent<RefreshLayoutUI>();
		inventory.itemPlacementSensor.Length = 2.5f;
		inventory.dropPosition.SetParent(player.cameraTransform, false);
		inventory.dropPosition.localPosition = new Vector3(0f, -0.3f, 0.5f);

		WeaponManager weapons = player.weaponManager;
		foreach (List<AudioClip> clips in new[] { weapons.equipClips, weapons.throwClips, weapons.rigidbodyImpactClips, player.dodgeClips }) clips.Add(new AudioClip());
		weapons.weapons[0].attacks = 0;
		weapons.attackSensor = Sensor("AttackSensor", player.cameraObject);
		foreach (string name in new[] { "Loot", "Loot Alternative", "Heavy Loot" }) weapons.weapons.Add(Add<Weapon>(name, weapons.gameObject));

		LootItem("Golden Watch", 250, false);
		LootItem("Television", 600, true);
		player.firstAidItem = ItemAsset("First Aid Kit");
		player.firstAidItem.isFirstAid = true;
		player.zipTies = ItemAsset("Zip Ties");
		player.masterKey = ItemAsset("Master Key");
		player.hackingUSB = ItemAsset("Hacking USB");

		Weapon crowbar = Tool(weapons, "Crowbar");
		crowbar.attacks = 2;
		crowbar.attackTimes = ListOf(0.6f, 0.6f);
		crowbar.canDodge = true;
		crowbar.canThrowHard = true;
		Child("Spin", crowbar.assignedItem.itemDropPrefab).AddComponent<ThrownRotate>().enabled = false;
		Swing(crowbar, player);

		Weapon pistol = Tool(weapons, "Silenced Pistol");
		pistol.oneClick = true;
		pistol.externalScriptAttack = true;
		pistol.attackSensorRange = 25f;
		pistol.canZoomIn = true;
		Item ammo = ItemAsset("Pistol Ammo");
		ammo.isAmmo = true;
		ammo.itemDropPrefab.GetComponent<Pickupable>().addAmount = 6;
		pistol.ammoTypes.Add(new AmmoType { ammoItem = ammo });
		SilencedPistol gun = Blanked(pistol.FPP_Object.AddComponent<SilencedPistol>());
		gun.weaponManager = weapons;
		gun.cameraForce = pistol.FPP_Object.AddComponent<AddForceToCamera>();
		gun.cameraForce.viaScript = true;
		gun.cameraForce.cameraShake = player.cameraShake;
		gun.muzzlePrefab = Prefab<NetworkObject>("Muzzle Flash");
		gun.shotSensor = Sensor("ShotSensor", player.cameraObject);

		Weapon skimmer = Tool(weapons, "Credit Card Skimmer");
		player.creditCardStealerItem = skimmer.assignedItem;
		CreditCardStealer stealer = Blanked(skimmer.FPP_Object.AddComponent<CreditCardStealer>());
		stealer.player = player;
		stealer.cardRenderer.gameObject.AddComponent<Animation>();
		for (int i = 0; i < 3; i++) stealer.pages.Add(Child("Page" + i, skimmer.FPP_Object, i == 0));
		player.creditCardStealer = stealer;
		Item card = ItemAsset("Credit Card");
		card.isCreditCard = true;
		card.creditCardValue = 100;
		card.itemDropPrefab.AddComponent<MeshRenderer>();

		pistol.triggerEventOnUse.AddListener(pistol.FPP_Object.GetComponent<SilencedPistol>().TriggerAttack);
		player.gameObject.AddComponent<PlayerEvents>().player = player;
		BuildPlayerGadgets(player);
	}

	/// <summary>A melee weapon's attack clip on its hands: at each attack's time its hit strikes what it touches.</summary>
	static void Swing(Weapon weapon, FPP_Player player)
	{
		AttackClip clip = weapon.FPP_Object.AddComponent<AttackClip>();
		clip.hands = player.weaponManager.handAnimator;
		clip.hit = Child("Hit", weapon.FPP_Object, false);
		clip.hit.AddComponent<TriggerAttack>().player = player;
	}

	static void Aim(Component sensor, float height, float pitch)
	{
		sensor.transform.localPosition = new Vector3(0f, height, 0f);
		sensor.transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
	}

	/// <summary>A tool that the hands hold: a weapon named as its item, with the hands' model that shows while it is held.</summary>
	static Weapon Tool(WeaponManager weapons, string name)
	{
		Weapon weapon = Add<Weapon>(name, weapons.gameObject);
		weapon.assignedItem = ItemAsset(name);
		weapon.assignedItem.isWeapon = true;
		weapon.assignedItem.value = 200;
		weapon.attacks = 0;
		weapon.FPP_Object = Child(name + " Hands", weapon.gameObject, false);
		weapons.weapons.Add(weapon);
		return weapon;
	}

	static void LootItem(string name, int value, bool heavy)
	{
		Item item = ItemAsset(name);
		item.isLoot = true;
		item.value = value;
		item.hasToBeCarried = heavy;
		item.itemHoldingPrefab = Engine.CreatePrefab(name + " Held");
		item.itemHoldingPrefab.AddComponent<CarriedLoot>();
		Engine.Resources["LootHandPrefabs/" + item.itemHoldingPrefab.name] = item.itemHoldingPrefab;
	}

	/// <summary>An item asset with its drop prefab: a small networked box that can be picked up, known to the save's prefab list, moved over the network (so the hideout's saver keeps it).</summary>
	static Item ItemAsset(string name)
	{
		Item item = ScriptableObject.CreateInstance<Item>();
		item.name = name;
		item.itemName = name;
		Pickupable drop = Prefab<NetworkObject>(name).gameObject.AddComponent<Pickupable>();
		drop.assignedItem = item;
		drop.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		drop.gameObject.AddComponent<Rigidbody>();
		drop.gameObject.AddComponent<NetworkTransform>();
		ES3ReferenceMgrBase.AddPrefab(drop.gameObject.AddComponent<ES3Prefab>());
		item.itemDropPrefab = drop.gameObject;
		s_Items[name] = item;
		return item;
	}

	/// <summary>Behind the spawn points: the items lying on the floor in a row (for a new save), a wooden crate and a music box on a shelf.</summary>
	static void BuildHideoutItems()
	{
		string[] lying = { "Golden Watch", "Television", "Crowbar", "Silenced Pistol", "Pistol Ammo", "First Aid Kit", "Credit Card Skimmer", "Credit Card" };
		if (NewHideout) for (int i = 0; i < lying.Length; i++)
		{
			GameObject placed = Object.Instantiate(s_Items[lying[i]].itemDropPrefab, new Vector3(-6f + i * 1.5f, 0.25f, -4f), Quaternion.identity);
			placed.name = lying[i];
		}

		Destroyable crate = Add<Destroyable>("Wooden Crate");
		crate.gameObject.AddComponent<NetworkObject>();
		crate.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
		crate.transform.position = new Vector3(-6f, 0.5f, -7f);
		crate.health = 40f;
		crate.deactivate = crate.gameObject;
		crate.impactObj = Prefab<NetworkObject>("Wood Impact").gameObject;

		InteractTrigger musicBox = Add<InteractTrigger>("Music Box");
		musicBox.transform.position = new Vector3(-3f, 1f, -7f);
		musicBox.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		musicBox.promptDisplay = "play music";
		musicBox.requireHold = true;
		AudioSource music = musicBox.gameObject.AddComponent<AudioSource>();
		music.clip = new AudioClip { name = "Music Box Tune", length = 20f };
		musicBox.triggerEvent.AddListener(music.Play);
		BuildHideoutGadgets();
	}
}

/// <summary>The hands' attack clips of a melee tool: the clip that the Attack1 or Attack2 trigger starts turns on the hit object at its hit time, as the clip's keyframe does.</summary>
public sealed class AttackClip : MonoBehaviour
{
	public Animator hands;
	public GameObject hit;
	public float hitTime = 0.25f;
	float m_Playing = -1f;

	void Update()
	{
		if (hands.GetBool("Attack1") || hands.GetBool("Attack2"))
		{
			hands.ResetTrigger("Attack1");
			hands.ResetTrigger("Attack2");
			hit.SetActive(false);
			m_Playing = 0f;
		}
		else if (m_Playing >= 0f && (m_Playing += Time.deltaTime) >= hitTime)
		{
			hit.SetActive(true);
			m_Playing = -1f;
		}
	}
}

/// <summary>The interact sensor's lost-detection event calls the player's InteractSensorLost(), which takes no argument, so each copy of the prefab wires it on Awake.</summary>
public sealed class PlayerEvents : MonoBehaviour
{
	public FPP_Player player;

	void Awake() => player.interactSensor.OnLostDetection.AddListener(lost => player.InteractSensorLost());
}
