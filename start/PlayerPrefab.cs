// The player prefab that the world manager spawns: FPP_Player on a networked body, with the camera, the hands and the managers that it looks up.
using ECM.Components;
using ECM.Controllers;
using Fusion;
using HighlightPlus;
using InsaneSystems.Radar;
using Micosmo.SensorToolkit;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>The player prefab's layer, FPP player, which the game's cloak trades for Ignore Raycast while it lasts.</summary>
	const int PlayerLayer = 7;

	/// <summary>
	/// Builds the networked player prefab "FPP_Player" and returns its root, wiring each part to
	/// the others. Each part is added as a component or named child, and the parts that talk to
	/// each other get references both ways. The body holds the movement, sensors, HUD canvas and
	/// managers. The camera child holds the view effects, the hands and the look-driven sensors.
	/// Later steps read fields set earlier, so the call order matters.
	/// </summary>
	static GameObject PlayerPrefab()
	{
		// The item registry is emptied first so this build's ItemAsset calls refill it;
		// BuildHideoutItems later looks items up there by name, so this prefab must be built
		// before the hideout.
		s_Items.Clear();
		NetworkObject body = Prefab<NetworkObject>("FPP_Player");
		GameObject root = body.gameObject;
		root.layer = PlayerLayer;
		root.AddComponent<Rigidbody>();
		root.AddComponent<CapsuleCollider>();
		root.AddComponent<CharacterMovement>();
		FPP_Player player = root.AddComponent<FPP_Player>();
		// These two fields take the Rigidbody and CharacterMovement added just above, not new
		// ones.
		player.myRigidbody = root.GetComponent<Rigidbody>();
		player.characterMovement = root.GetComponent<CharacterMovement>();
		player.characterController = root.AddComponent<BaseFirstPersonController>();
		player.mouseLook = root.AddComponent<MouseLook>();
		player.playerHighlight = root.AddComponent<HighlightEffect>();
		// Both radar components ship disabled.
		root.AddComponent<MinimapRadar.MRPlayer>().enabled = false;
		root.AddComponent<RadarObject>().enabled = false;

		player.cameraObject = Child("Camera", root, false);
		player.cameraObject.tag = "MainCamera";
		player.cameraTransform = player.cameraObject.transform;
		// The camera sits 1.6 units above the root, as eye height; BuildPlayerTools sets the
		// capsule's center to 1 unit up to match this body.
		player.cameraTransform.localPosition = new Vector3(0f, 1.6f, 0f);
		player.myCamera = player.cameraObject.AddComponent<Camera>();
		SettingsCamera(player.cameraObject);
		player.cameraObject.AddComponent<AudioListener>();
		player.cameraAnimator = player.cameraObject.AddComponent<Animator>();
		player.bleedEffect = player.cameraObject.AddComponent<BleedBehavior>();
		player.dizzyEffect = player.cameraObject.AddComponent<CameraFilterPack_Blur_Tilt_Shift_Hole>();

		// Sensors on the camera turn with the view; those on the root stay level with the body,
		// and BuildPlayerTools aims the ground, roof and ledge ones later.
		player.interactSensor = Sensor("InteractSensor", player.cameraObject);
		player.exclamationSensor = Sensor("ExclamationSensor", player.cameraObject);
		player.spotSensor = Sensor("SpotSensor", player.cameraObject);
		player.groundSensor = Sensor("GroundSensor", root);
		player.roofSensor = Sensor("RoofSensor", root);
		player.highLedgeSensor = Sensor("HighLedgeSensor", root);
		player.lowLedgeSensor = Sensor("LowLedgeSensor", root);

		player.mainCanvas = Add<CanvasGroup>("MainCanvas", root);
		GameObject hud = player.mainCanvas.gameObject;
		hud.AddComponent<Canvas>();
		player.interactUI = Blanked(Add<InteractUI>("InteractUI", hud));
		player.interactUI.player = player;
		player.badUIColor = new Color32(255, 90, 90, 255);
		player.neutralUIColor = new Color32(255, 255, 255, 255);
		player.lastDayBadColor = new Color32(255, 90, 90, 255);
		player.lastDayGoodColor = new Color32(120, 220, 120, 255);
		player.timeGroupRefresh = Add<RefreshLayoutUI>("TimeGroup", hud);
		player.refreshPlayerInfo = Add<RefreshLayoutUI>("PlayerInfo", hud);

		player.skillManager = Add<PlayerSkills>("Skills", root);
		player.skillManager.player = player;
		player.abilitiesManager = Add<AbilitiesManager>("Abilities", root);
		player.abilitiesManager.player = player;
		player.characterCustomization = Add<CharacterCustomization>("Customization", root);
		player.glovesCustomization = Add<CustomizeGloves>("Gloves", root);
		player.subtitles = BuildSubtitles(root);
		player.subtitles.player = player;

		// The hands hang under the camera so they follow where the player looks.
		WeaponManager weapons = Add<WeaponManager>("Hands", player.cameraObject);
		player.weaponManager = weapons;
		weapons.player = player;
		weapons.ammoAmountColor = new Color32(255, 210, 80, 255);
		weapons.handSway = weapons.gameObject.AddComponent<HandSway>();
		weapons.handSway.player = player;
		weapons.handSway.wallSensor = Sensor("WallSensor", weapons.gameObject);
		// The bare hand is added first, so it stays at index 0 and is the current weapon;
		// BuildPlayerTools appends every tool after it.
		Weapon hand = Add<Weapon>("Hand", weapons.gameObject);
		weapons.weapons.Add(hand);
		weapons.currentWeapon = hand;

		// The inventory and the player, skills and weapon managers point at each other, so none of
		// them looks the others up at run time.
		PlayerInventory inventory = Add<PlayerInventory>("Inventory", root);
		player.inventory = inventory;
		player.skillManager.inventory = inventory;
		weapons.inventory = inventory;
		inventory.player = player;
		inventory.weaponManager = weapons;
		inventory.skills = player.skillManager;
		inventory.itemPlacementSensor = Sensor("ItemPlacementSensor", player.cameraObject);
		GameObject slot = Child("ItemSlot", Child("ItemSlots", hud));
		slot.AddComponent<RectTransform>();
		inventory.itemSlot = slot.AddComponent<ItemSlot>();
		inventory.itemSlot.inventory = inventory;
		Blanked(inventory.itemSlot);
		Blanked(inventory);

		// The checker is its own networked prefab, tagged for lookup; the player only keeps its
		// GameObject.
		NetworkObject checker = Prefab<NetworkObject>("MasterClientChecker");
		checker.gameObject.tag = "MasterClientChecker";
		checker.gameObject.AddComponent<MasterClientChecker>();
		player.masterClientChecker = checker.gameObject;

		player.radialMenuManager = Add<RadialMenuManager>("RadialMenus", root);
		player.radialMenuManager.player = player;
		BuildRunPlayer(player);
		BuildPlayerWorldParts(player);
		BuildPlayerMinigames(player);
		BuildPauseMenu(player);
		BuildPlayerChat(player);
		Blanked(weapons);
		Blanked(player);
		// fadeUI and crosshair are read here, not set, so the steps above must have filled them.
		player.fadeUI.gameObject.AddComponent<CanvasGroup>();
		player.crosshair.gameObject.AddComponent<CanvasGroup>();
		BuildShopPlayerParts(player);
		BuildPlayerExtras(player);
		// BuildPlayerTools runs last: it reads parts this method never sets, such as the message
		// animation, the item info panel, the drop position and the hand animator.
		BuildPlayerTools(player);
		return root;
	}

	static RaySensor Sensor(string name, GameObject parent) => Add<RaySensor>(name, parent);
}
