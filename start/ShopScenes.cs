// The hideout's computer with its websites (store, furniture, tips, stats, radar, spy cameras, customization), the delivery drone,
// the slot machine, the lucky wheel, the voucher machine, the jewellery bench, furnace and chest, the wardrobe and the truck's paint.
using System.Collections.Generic;
using ES3Internal;
using Fusion;
using InsaneSystems.Radar;
using Micosmo.SensorToolkit;
using TMPro;
using UI.ThreeDimensional;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>The app id of the supporter pack (a DLC) that the golden throne and the collector's club website come with.</summary>
	public const uint ShopDlc = 2412340;

	/// <summary>Where the shop corner of the hideout stands: things in a row along x, at eye height.</summary>
	static Vector3 ShopSpot(int i) => new Vector3(-17f + i * 1.5f, 1.7f, 3f);

	/// <summary>
	/// Order matters: the computer hands back the crowbar's store button, and ShopToolSkin at the
	/// end needs it to borrow the crowbar's mesh. Spots 0 to 7 go to the computer, the slot
	/// machine, the wheel, the voucher machine, the bench, the furnace, the chest and the wardrobe.
	/// </summary>
	static void BuildShop(WorldManager wm)
	{
		wm.furnitureManager.saveOnThisScene = true;
		// The computer must be built first, because its store creates the crowbar item and
		// ShopToolSkin reads that item's mesh.
		ShopButton crowbar = BuildShopComputer();
		BuildShopDelivery();
		BuildShopSlotMachine();
		BuildShopLuckyWheel();
		BuildShopVoucherMachine();
		BuildShopJewellery();
		// Spot 7 puts the wardrobe at x = -17 + 7 * 1.5 = -6.5, the last of the row.
		ShopMachine<ClothCloset>("Wardrobe", 7);
		BuildShopMinigames(wm.PlayerPrefab.GetComponent<FPP_Player>());
		ShopToolSkin(wm.PlayerPrefab.GetComponent<FPP_Player>(), crowbar);
	}

	/// <summary>The player's minigames that the shop corner starts (the jewellery check) and the skill that the bench asks for.</summary>
	static void BuildShopMinigames(FPP_Player player)
	{
		// The guard keeps a second run from adding the skill twice. The id must equal the skill
		// book's skillLearnID in BuildShopJewellery, or the book teaches a skill that nobody has.
		if (!player.skillManager.skills.Exists(s => s.skillID == "jewelerSkill"))
		{
			Skill jeweler = Add<Skill>("jewelerSkill", player.skillManager.gameObject);
			jeweler.skillID = "jewelerSkill";
			jeweler.skillName = "Jeweler";
			player.skillManager.skills.Add(jeweler);
		}
		// An existing manager is reused, so its other minigames are kept.
		if (player.minigameManager == null) player.minigameManager = Add<MinigameManager>("Minigames", player.gameObject);
		MinigameManager minigames = player.minigameManager;
		minigames.player = player;

		JewelryMinigame jewellery = Prefab<JewelryMinigame>("JewelryMinigame");
		jewellery.sfx = jewellery.gameObject.AddComponent<AudioSource>();
		JewelClickable spot = Add<JewelClickable>("Spot", Child("Grid", jewellery.gameObject));
		spot.minigame = jewellery;
		spot.anim = spot.gameObject.AddComponent<Animation>();
		spot.gameObject.AddComponent<Button>().onClick.AddListener(spot.Click);
		Blanked(spot).gameObject.SetActive(false);
		jewellery.button = spot;
		minigames.jewelryMinigame = Blanked(jewellery).gameObject;
		// This comes last because ShopWardrobe needs the player's clothes lists, which it fills
		// itself.
		minigames.customizeAppearanceMinigame = ShopWardrobe(player);
	}

	/// <summary>The clothes of the player's model, each kind with its choices, and the gloves of the first-person hands.</summary>
	static readonly string[][] s_Clothes =
	{
		new[] { "Head bald", "Head beard", "Head mask" }, new[] { "Torso hoodie", "Torso suit" }, new[] { "Pants jeans", "Pants cargo" },
		new[] { "Boots black", "Boots brown" }, new[] { "Bag none", "Bag backpack" }, new[] { "Extras none", "Extras cap" },
	};

	/// <summary>Dresses the player's model with the clothes and gloves, and makes the wardrobe minigame: a preview model with the same parts and a button pair per kind.</summary>
	static GameObject ShopWardrobe(FPP_Player player)
	{
		CharacterCustomization looks = player.characterCustomization;
		looks.loadOnStart = true;
		// This order must match the rows of s_Clothes and the first six kindNames in ShopWardrobe.
		// Kind k takes its choices from row k, and the wardrobe pair with index k drives it.
		List<GameObject>[] kinds = { looks.heads, looks.torsos, looks.pants, looks.boots, looks.bags, looks.extras };
		for (int k = 0; k < kinds.Length; k++)
		{
			// The list is cleared first, so building again leaves each kind with only the choices
			// of s_Clothes.
			kinds[k].Clear();
			foreach (string part in s_Clothes[k]) kinds[k].Add(Child(part, looks.gameObject));
		}
		player.glovesCustomization.glovesRenderers.Clear();
		foreach (string gloves in new[] { "Gloves leather", "Gloves wool", "Gloves latex" }) player.glovesCustomization.glovesRenderers.Add(Add<SkinnedMeshRenderer>(gloves, player.glovesCustomization.gameObject));

		CustomizeAppearance wardrobe = Prefab<CustomizeAppearance>("CustomizeAppearance");
		GameObject root = wardrobe.gameObject;
		wardrobe.characterObj = Child("Model", root);
		// The preview model gets one child per part, named as on the player's model, so both
		// models have the same parts.
		foreach (string[] parts in s_Clothes) foreach (string part in parts) Child(part, wardrobe.characterObj);
		wardrobe.glovesObj = Child("Hands", root, false);
		// A renderer's name is its GameObject's name, so each preview glove shares the name of the
		// player's glove.
		foreach (SkinnedMeshRenderer gloves in player.glovesCustomization.glovesRenderers) Child(gloves.name, wardrobe.glovesObj);
		wardrobe.clickSource = root.AddComponent<AudioSource>();
		// Index k sets exactly one of the isX flags below: 0 to 5 follow s_Clothes, and 6 is the
		// gloves, which have no row there.
		string[] kindNames = { "Head", "Torso", "Pants", "Boots", "Bags", "Extras", "Gloves" };
		for (int k = 0; k < kindNames.Length; k++)
		{
			AppearanceButton pair = Add<AppearanceButton>(kindNames[k], root);
			pair.mainScript = wardrobe;
			pair.isHead = k == 0;
			pair.isTorso = k == 1;
			pair.isPants = k == 2;
			pair.isBoots = k == 3;
			pair.isBags = k == 4;
			pair.isExtras = k == 5;
			pair.isGloves = k == 6;
			MenuButton(kindNames[k] + " +", pair.gameObject, pair.IncreaseClick);
			MenuButton(kindNames[k] + " -", pair.gameObject, pair.DecreaseClick);
			Blanked(pair);
		}
		return Blanked(wardrobe).gameObject;
	}

	/// <summary>The drone's route into the hideout, and the drone that carries a box that breaks open on landing.</summary>
	static void BuildShopDelivery()
	{
		DroneDeliverySystem delivery = Object.FindObjectOfType<DroneDeliverySystem>();
		// The fast spawn lies nearer the delivery point than the normal one. It is about 15.5 away
		// (8.5 down, 13 along z) against about 26.7 (13.5 down, 23 along z).
		delivery.normalSpawnPosition.position = new Vector3(-10f, 15f, 30f);
		delivery.fastDeliverySpawn.position = new Vector3(-10f, 10f, 20f);
		delivery.deliveryPoint.position = new Vector3(-10f, 1.5f, 7f);
		delivery.leavePoint.position = new Vector3(-10f, 6f, 3f);
		DeliveryDrone drone = Prefab<NetworkObject>("DeliveryDrone").gameObject.AddComponent<DeliveryDrone>();
		drone.gameObject.tag = "DeliveryDrone";
		drone.gameObject.AddComponent<NetworkTransform>();
		drone.sound = drone.gameObject.AddComponent<AudioSource>();
		drone.fakeBox = Child("Box", drone.gameObject);
		// The box the drone shows hangs half a unit under it.
		drone.fakeBox.transform.localPosition = new Vector3(0f, -0.5f, 0f);
		DropBox box = Prefab<NetworkObject>("DropBox").gameObject.AddComponent<DropBox>();
		box.gameObject.AddComponent<BoxCollider>();
		box.gameObject.AddComponent<Rigidbody>();
		box.brokenPrefab = Prefab<NetworkObject>("BrokenBox").gameObject;
		drone.realBox = box.gameObject;
		delivery.drone = Blanked(drone).gameObject;
	}

	/// <summary>The player's aim for placing furniture: a ray down ahead of the eyes, pulsed by the hands while they carry a piece.</summary>
	static void BuildShopPlayerParts(FPP_Player player)
	{
		// Positive pitch about x tilts the ray down. At 50° a 4-unit ray ends about 3.06 below and
		// 2.57 ahead of the eyes.
		RaySensor placement = Sensor("FurniturePlacementSensor", player.cameraObject);
		placement.Length = 4f;
		placement.enabled = false;
		placement.transform.localEulerAngles = new Vector3(50f, 0f, 0f);
		player.weaponManager.furniturePlacementSensor = placement;
	}

	/// <summary>A machine that stands in the hideout as furniture: used on a short press of "Interact", carried on a long one.</summary>
	static T ShopMachine<T>(string name, int spot) where T : Component
	{
		// ShopStation already adds a NetworkObject when T is a NetworkBehaviour. The check below
		// keeps a second one off the same object.
		T machine = ShopStation<T>(name, spot);
		Furniture furniture = ScriptableObject.CreateInstance<Furniture>();
		// The furniture asset shares the machine's name, so the machine is known by the same name
		// as a machine and as furniture.
		furniture.name = furniture.furnitureName = name;
		machine.gameObject.AddComponent<FurnitureObject>().assignedFurniture = furniture;
		if (machine.GetComponent<NetworkObject>() == null) machine.gameObject.AddComponent<NetworkObject>();
		return machine;
	}

	static void BuildShopSlotMachine()
	{
		SlotMachine machine = ShopMachine<SlotMachine>("Slot machine", 1);
		machine.SFX = machine.gameObject.AddComponent<AudioSource>();
		machine.victoryClips.Add(new AudioClip { name = "Win" });
		var symbols = new List<Sprite>();
		foreach (string symbol in new[] { "Seven", "Cherry", "Bell", "Bar" }) symbols.Add(new Sprite { name = symbol });
		for (int i = 0; i < 3; i++)
		{
			MachineSlot slot = Add<MachineSlot>("Reel" + i, machine.gameObject);
			slot.slotSprites.AddRange(symbols);
			// The three symbols of a reel sit at y 150, 50 and -50, stacked 100 apart from the
			// top.
			for (int j = 0; j < 3; j++) Add<Image>("Symbol" + j, slot.gameObject).rectTransform.anchoredPosition = new Vector2(0f, 150f - j * 100f);
			// This must come after the loop above, which creates the images it collects.
			slot.icons.AddRange(slot.GetComponentsInChildren<Image>());
			slot.sfx = slot.gameObject.AddComponent<AudioSource>();
			machine.slots.Add(Blanked(slot));
		}
		Blanked(machine);
	}

	/// <summary>The lucky wheel: eight prize fields round its rim, and a pointer that reads the field at the top.</summary>
	static void BuildShopLuckyWheel()
	{
		LuckySpinMachine machine = ShopMachine<LuckySpinMachine>("Lucky wheel", 2);
		machine.spinWheel = Child("Wheel", machine.gameObject).transform;
		machine.spinWheel.localPosition = new Vector3(0f, 0f, 0.6f);
		// The eight fields are 45° apart on a 0.5 circle. Field 0 is at the top (0, 0.5) and field
		// 2 at the right (0.5, 0).
		for (int i = 0; i < 8; i++)
		{
			LuckySpinWinTrigger field = Add<LuckySpinWinTrigger>("Field" + i, machine.spinWheel.gameObject);
			float angle = i * Mathf.PI / 4f;
			field.transform.localPosition = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f) * 0.5f;
			field.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.1f);
			// Credits and XP alternate round the rim.
			field.creditReward = i % 2 == 0;
			field.xpReward = !field.creditReward;
			// Even fields pay 50, 100, 150 and 200 credits, and odd fields pay 7, 11, 15 and 19
			// XP.
			field.reward = field.creditReward ? 50 + i * 25 : 5 + i * 2;
		}
		// The pointer hangs on the wheel's parent, not on the wheel, so it stays put while the
		// wheel turns.
		machine.raySensor = Sensor("Pointer", machine.spinWheel.parent.gameObject);
		// The pointer starts at y 0.9 and, turned 90° about x, points down. With a length of 0.5
		// it ends at y 0.4. That crosses only the top field, whose box spans y 0.35 to 0.65, and
		// stops short of the wheel's centre.
		machine.raySensor.transform.localPosition = machine.spinWheel.localPosition + new Vector3(0f, 0.9f, 0f);
		machine.raySensor.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		machine.raySensor.Length = 0.5f;
		machine.raySensor.enabled = false;
		machine.sfx = machine.gameObject.AddComponent<AudioSource>();
		machine.winClips.Add(new AudioClip { name = "Win" });
		Blanked(machine);
	}

	/// <summary>The voucher machine, a gift voucher lying in front of it and an ability voucher in the corner behind.</summary>
	static void BuildShopVoucherMachine()
	{
		VoucherMachine machine = ShopMachine<VoucherMachine>("Voucher machine", 3);
		machine.sfx = machine.gameObject.AddComponent<AudioSource>();
		machine.mainPage = Child("Main", machine.gameObject);
		machine.randomizingPage = Child("Randomizing", machine.gameObject, false);
		machine.winPage = Child("Won", machine.gameObject, false);
		// Each random prize is a networked item prefab worth 60.
		foreach (string prize in new[] { "Energy drink", "Smoke bomb" }) machine.randomRewards.Add(ShopGoods(prize, 60).itemDropPrefab.GetComponent<NetworkObject>());
		machine.confetti = Engine.CreatePrefab("Confetti");
		Blanked(machine);
		// The win spawn sits 1.2 below the machine and 0.6 toward -z.
		machine.winSpawnPos.localPosition = new Vector3(0f, -1.2f, -0.6f);
		foreach (string kind in new[] { "Gift", "Ability" })
		{
			Item voucher = ShopGoods(kind + " voucher", 0);
			voucher.isVoucher = true;
			voucher.voucherID = kind;
			// The gift voucher lies 1.5 toward -z from spot 3, at x = -17 + 3 * 1.5 = -12.5, z =
			// 1.5.
			ShopLying(voucher, kind == "Gift" ? new Vector3(ShopSpot(3).x, 0.25f, ShopSpot(3).z - 1.5f) : new Vector3(-8.5f, 0.25f, 5.2f));
		}
	}

	/// <summary>Jewellery: real pieces look real, fakes get the fake material once spawned.</summary>
	static Item ShopJewel(string name, int value)
	{
		Item jewel = ShopGoods(name, value);
		jewel.isJewelry = true;
		// This shrinks the 0.3 collider that ShopGoods gives every item, to fit a small piece.
		jewel.itemDropPrefab.GetComponent<BoxCollider>().size = new Vector3(0.15f, 0.15f, 0.15f);
		Jewelry looks = Blanked(jewel.itemDropPrefab.AddComponent<Jewelry>());
		// The mesh starts with the real material. A piece marked "fake" through its customProperty
		// is the one told apart once spawned.
		Add<MeshRenderer>("Mesh", jewel.itemDropPrefab).sharedMaterials = new[] { looks.realMat };
		return jewel;
	}

	/// <summary>A box open at the top: its floor, and its lid hinged at the back edge that the player opens and closes with "Interact".</summary>
	static Openable ShopLid(GameObject box)
	{
		// The floor sits at y -0.25, so its top is at -0.225. Find below relies on the name
		// "Floor" given here.
		Add<BoxCollider>("Floor", box).size = new Vector3(0.6f, 0.05f, 0.6f);
		box.transform.Find("Floor").localPosition = new Vector3(0f, -0.25f, 0f);
		Openable lid = Add<Openable>("Lid", box);
		// The lid's pivot sits on the back edge, at z 0.3 and just above the box. Its board is
		// offset by -0.3, so when closed it covers z -0.3 to 0.3. Opening turns it 100° about that
		// edge.
		lid.transform.localPosition = new Vector3(0f, 0.3f, 0.3f);
		BoxCollider board = lid.gameObject.AddComponent<BoxCollider>();
		board.center = new Vector3(0f, 0f, -0.3f);
		board.size = new Vector3(0.6f, 0.05f, 0.6f);
		lid.openByRotation = true;
		lid.openedEulerAngles = new Vector3(100f, 0f, 0f);
		return Blanked(lid);
	}

	/// <summary>The space inside a box that its sensor watches: a trigger above the floor, under the lid.</summary>
	static TriggerSensor ShopInside(GameObject box)
	{
		TriggerSensor inside = Add<TriggerSensor>("Inside", box);
		// At 0.55 wide the space stays inside the 0.6 floor and lid.
		Trigger(inside.gameObject, new Vector3(0.55f, 0.45f, 0.55f));
		return inside;
	}

	/// <summary>The jewellery bench with a fake bracelet by it and the jeweler's skill book in the corner, the furnace with three gold necklaces in it, and the chest for fakes.</summary>
	static void BuildShopJewellery()
	{
		// The resource is added only when missing, so one that is already registered is never
		// replaced.
		if (!Engine.Resources.ContainsKey("Alert NPC Local")) Engine.Resources["Alert NPC Local"] = Prefab<RangeSensor>("Alert NPC Local").gameObject;
		JewelryTable bench = ShopMachine<JewelryTable>("Jewellery bench", 4);
		// The bench stands at spot 4 (x -11, z 3), so the bracelet lies at (-11, 0.25, 1.5).
		// "fake" marks it as a fake.
		ShopLying(ShopJewel("silver bracelet", 300), new Vector3(bench.transform.position.x, 0.25f, bench.transform.position.z - 1.5f), "fake");
		Item book = ShopGoods("jewelerSkill book", 100);
		book.isSkillBook = true;
		// This must equal the skillID that BuildShopMinigames gives the jeweler skill.
		book.skillLearnID = "jewelerSkill";
		ShopLying(book, new Vector3(-8.5f, 0.25f, 9f));

		JewelryFurnace furnace = Add<JewelryFurnace>("Furnace");
		furnace.transform.position = ShopSpot(5);
		furnace.gameObject.AddComponent<NetworkObject>();
		furnace.door = ShopLid(furnace.gameObject);
		furnace.itemSensor = ShopInside(furnace.gameObject);
		// it smelts what is put in: it counts the things that can be picked up, not the player who stands at its door
		furnace.itemSensor.EnableTagFilter = true;
		furnace.itemSensor.AllowedTags.Add("Pickupable");
		furnace.smokeVfx = Add<ParticleSystem>("Smoke", furnace.gameObject);
		furnace.fireSfx = furnace.gameObject.AddComponent<AudioSource>();
		// A gold bar is worth 1200, three times a gold necklace at 400. A silver bar is worth 600.
		furnace.goldBar = ShopGoods("gold bar", 1200).itemDropPrefab;
		furnace.silverBar = ShopGoods("silver bar", 600).itemDropPrefab;
		Blanked(furnace);
		// The three necklaces are copies of one Item asset. They lie at x offsets -0.18, 0 and
		// 0.18, with their 0.15 colliders resting at -0.225, right on the furnace floor.
		Item gold = ShopJewel("gold necklace", 400);
		for (int i = 0; i < 3; i++) ShopLying(gold, furnace.transform.position + new Vector3(0.18f * i - 0.18f, -0.15f, 0f));

		JewelryDisposalChest chest = Add<JewelryDisposalChest>("Chest for fakes");
		chest.transform.position = ShopSpot(6);
		chest.gameObject.AddComponent<NetworkObject>();
		chest.openable = ShopLid(chest.gameObject);
		chest.itemTrigger = ShopInside(chest.gameObject);
		chest.sfx = chest.gameObject.AddComponent<AudioSource>();
		Blanked(chest);
	}

	/// <summary>A solid thing the player can look at, networked when the game spawns or syncs it.</summary>
	static T ShopStation<T>(string name, int spot) where T : Component
	{
		// A NetworkObject is added only for a NetworkBehaviour. ShopMachine adds one for the rest.
		T c = Add<T>(name);
		c.transform.position = ShopSpot(spot);
		c.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
		if (c is NetworkBehaviour) c.gameObject.AddComponent<NetworkObject>();
		return c;
	}

	static ShopButton BuildShopComputer()
	{
		Computer pc = ShopStation<Computer>("Computer", 0);
		GameObject root = pc.gameObject;
		pc.cameraObj = Add<Camera>("ComputerCamera", root);
		pc.cameraObj.tag = "MainCamera";
		pc.cameraObj.gameObject.SetActive(false);
		pc.canvasRaycaster = root.AddComponent<GraphicRaycaster>();
		pc.controlsCanvas = Child("ControlsCanvas", root, false);
		for (int i = 0; i < 3; i++) pc.screenMoveTo.Add(Child("Screen" + i, root).transform);
		// pages[0] must be the desktop. ShopPage hangs each website beside it, under "Screen", and
		// puts its link on it, so this line must come before any ShopPage call.
		pc.pages.Add(Child("Desktop", Child("Screen", root)));
		pc.requests = Add<RequestPage>("RequestsPage", root);
		pc.requests.computer = pc;
		pc.requests.refreshLayout = pc.requests.gameObject.AddComponent<RefreshLayoutUI>();
		Blanked(pc.requests);
		pc.mainClicker = Child("MainClicker", root, false);
		pc.statsClicker = Child("StatsClicker", root, false);
		pc.radarClicker = Child("RadarClicker", root, false);
		pc.buttonClips.Add(new AudioClip { name = "Button" });
		Blanked(pc);
		BuildShopStats(root);
		// Websites take page numbers in call order: store 1, furniture 2, tips 3, cameras 4,
		// customization 5, club 6. The radar adds no page. Reordering these calls renumbers them.
		ShopButton crowbar = BuildShopStore(pc, ShopPage(pc, "Store", hideoutOnly: true));
		// The furniture must come before the radar, which needs its military receiver, and the
		// store before customization, which needs the crowbar.
		Furniture receiver = BuildShopFurniture(ShopPage(pc, "Furniture", hideoutOnly: true));
		BuildShopTips(pc, ShopPage(pc, "Tips"));
		BuildShopCameras(ShopPage(pc, "Cameras"));
		BuildShopRadar(pc, receiver);
		BuildShopCustomization(ShopPage(pc, "Customization"), crowbar);
		ShopPage(pc, "Collector's club", dlc: ShopDlc);
		return crowbar;
	}

	/// <summary>
	/// Each call copies the material into a new Material, so renaming one copy leaves the others as
	/// they were.
	/// </summary>
	static Material ShopMaterial(string name) => new Material(Engine.CreatePrefab("Paint").AddComponent<MeshRenderer>().material) { name = name };

	/// <summary>The crowbar in the player's hands takes the skin chosen on the customization website.</summary>
	static void ShopToolSkin(FPP_Player player, ShopButton tool)
	{
		ToolCustomization skin = Add<ToolCustomization>("CrowbarSkin", player.gameObject);
		skin.pref = "CrowbarSkin";
		MeshRenderer model = Add<MeshRenderer>("CrowbarModel", player.weaponManager.gameObject);
		// This needs a MeshFilter under the crowbar's display prefab, which BuildShopStore gives
		// it.
		model.gameObject.AddComponent<MeshFilter>().sharedMesh = tool.displayPrefab.GetComponentInChildren<MeshFilter>().sharedMesh;
		// The crowbar starts in steel, but this is a separate copy from the "Steel" entry of the
		// skin list below.
		model.sharedMaterials = new[] { ShopMaterial("Steel") };
		skin.renderers.Add(model.transform);
		foreach (string paint in new[] { "Steel", "Gold", "Camo" }) skin.materials.Add(ShopMaterial(paint));
	}

	/// <summary>The customization website: walk and run styles and the chat icon, tool skins, and the truck's colour and stickers (the truck stands in the hideout).</summary>
	static void BuildShopCustomization(GameObject page, ShopButton crowbar)
	{
		TruckCustomization truck = Add<TruckCustomization>("Truck");
		truck.transform.position = new Vector3(-17f, 1f, -17f);
		truck.gameObject.AddComponent<NetworkObject>();
		for (int i = 0; i < 2; i++) truck.truckRenderers.Add(Add<MeshRenderer>("Body" + i, truck.gameObject));
		truck.leftStickerRenderer = Add<MeshRenderer>("LeftSticker", truck.gameObject);
		truck.rightStickerRenderer = Add<MeshRenderer>("RightSticker", truck.gameObject);
		foreach (string sticker in new[] { "Flames", "Skull", "Logo" }) truck.allStickers.Add(new TruckSticker { material = ShopMaterial(sticker), extraScale = Vector3.one });
		Blanked(truck);

		CustomizationWebsite site = Add<CustomizationWebsite>("CustomizationWebsite", page);
		site.truckCustomizationManager = truck;
		// The pages are switched by name. The sub-page names given here are also the labels of
		// their links.
		GameObject main = Child("MainPage", site.gameObject), looks = Child("Looks", site.gameObject, false), tools = Child("Tools", site.gameObject, false), paint = Child("Truck", site.gameObject, false);
		site.pages.AddRange(new[] { main, looks, tools, paint });
		foreach (GameObject sub in new[] { looks, tools, paint })
		{
			// Each loop pass has its own sub, so each link opens its own page.
			CustomizePageButton link = MenuButton(sub.name, main, () => site.ActivatePage(sub.name)).gameObject.AddComponent<CustomizePageButton>();
			// Only the truck page is locked for clients, and only the tools page asks for a level.
			link.lockForClients = sub == paint;
			link.reqLevel = sub == tools;
			link.reqAmount = 2;
			Blanked(link);
			MenuButton("Back", sub, () => site.ActivatePage("MainPage"));
		}

		site.walkAnimNames.AddRange(new[] { "walk normal", "walk sneaky", "walk proud" });
		site.runAnimNames.AddRange(new[] { "run normal", "run sprint" });
		site.nicknameIconsAsset = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
		for (int i = 0; i < 3; i++) site.nicknameIconsAsset.spriteCharacterTable.Add(new TMP_SpriteCharacter());
		MenuButton("Walk +", looks, () => site.ChangeWalkAnim(1));
		MenuButton("Run +", looks, () => site.ChangeRunAnim(1));
		MenuButton("Icon +", looks, () => site.ChangeIcon(1));
		MenuButton("Icon -", looks, () => site.ChangeIcon(-1));

		site.uiObjectDisplay = Add<UIObject3D>("Preview", tools);
		site.uiObjectDisplay.gameObject.AddComponent<Animation>();
		site.rightPanelTools = Add<CanvasGroup>("Skins", tools);
		site.toolHeaderRefresh = Add<RefreshLayoutUI>("Header", site.rightPanelTools.gameObject);
		site.truckHeaderRefresh = Add<RefreshLayoutUI>("Header", paint);
		CustomizationButton tool = Add<CustomizationButton>("Crowbar", tools);
		tool.customizationWebsite = site;
		// This must equal the pref of the player's ToolCustomization in ShopToolSkin.
		tool.toolPref = "CrowbarSkin";
		tool.itemShopButton = crowbar;
		tool.gameObject.AddComponent<Button>().onClick.AddListener(tool.Click);
		Blanked(tool);
		MenuButton("Skin +", site.rightPanelTools.gameObject, () => site.ChangeToolCustomization(1));

		// Side 0 is the left and side 1 the right.
		site.leftStickerButton = MenuButton("Left side", paint, () => site.SetSide(0));
		MenuButton("Right side", paint, () => site.SetSide(1));
		MenuButton("Sticker +", paint, () => site.ChangeSticker(1));
		site.customColorToggle = Add<Toggle>("Custom colour", paint);
		site.customColorToggle.isOn = false;
		site.customColorToggle.onValueChanged.AddListener(on => site.RefreshTruckColor());
		foreach (string channel in new[] { "R", "G", "B" })
		{
			Slider slider = Add<Slider>(channel, paint);
			// The slider runs 0 to 255 in whole steps. The colour is refreshed on every move and
			// applied only by "Apply colour".
			slider.maxValue = 255f;
			slider.wholeNumbers = true;
			slider.onValueChanged.AddListener(value => site.RefreshTruckColor());
		}
		// The sliders are found by the channel names from the loop above, as direct children of
		// the page, so this must follow it.
		site.r_slider = paint.transform.Find("R").GetComponent<Slider>();
		site.g_slider = paint.transform.Find("G").GetComponent<Slider>();
		site.b_slider = paint.transform.Find("B").GetComponent<Slider>();
		MenuButton("Apply colour", paint, site.ChangeTruckColor);
		Blanked(site);
	}

	/// <summary>The radar screen: it shows the hideout's items when a military receiver stands in its range.</summary>
	static void BuildShopRadar(Computer pc, Furniture receiver)
	{
		Radar radar = Add<Radar>("Radar", pc.gameObject);
		radar.containerItemSensor = Add<TriggerSensor>("ReceiverRange", radar.gameObject);
		// The receiver is looked for within an 8 by 4 by 8 box around the computer.
		Trigger(radar.containerItemSensor.gameObject, new Vector3(8f, 4f, 8f));
		radar.upgradeInstalledUI = Child("UpgradeInstalled", radar.gameObject, false);
		radar.selectedUIRoot = Child("Selections", radar.gameObject).transform;
		radar.selectedUIPrefab = Add<Image>("Selection", radar.gameObject);
		radar.selectedUIPrefab.enabled = false;
		radar.objectMarker = Engine.CreatePrefab("RadarMarker");
		radar.militaryReceiver = receiver;
		Blanked(radar);
		RadarScreen screen = Add<RadarScreen>("RadarScreen", radar.gameObject);
		screen.center = radar.transform;
		screen.iconPrefab = Prefab<IconHintData>("RadarIcon");
		screen.iconPrefab.gameObject.AddComponent<Image>();
		screen.iconPrefab.gameObject.AddComponent<RadarButton>();
		Item ring = ShopGoods("Gold ring", 300);
		ring.itemDropPrefab.AddComponent<RadarObject>().enabled = false;
		ring.itemDropPrefab.AddComponent<RadarIcon>();
		ShopLying(ring, new Vector3(-14f, 0.25f, 7f));
	}

	/// <summary>The spy-camera website: the feeds of the spy cameras placed around.</summary>
	static void BuildShopCameras(GameObject page)
	{
		SpyCameraManager feeds = Add<SpyCameraManager>("SpyCameras", page);
		feeds.mainObj = Child("Feed", feeds.gameObject);
		feeds.nextCamButton = MenuButton("Next", feeds.mainObj, () => feeds.ChangeIndex(1)).gameObject;
		feeds.prevCamButton = MenuButton("Previous", feeds.mainObj, () => feeds.ChangeIndex(-1)).gameObject;
		Blanked(feeds);
	}

	/// <summary>A residence's record in the hideout, where the tips website finds it (its state is saved by its number).</summary>
	static Posession ShopResidence(string number, string name)
	{
		Posession residence = Add<Posession>("Residence " + number);
		residence.gameObject.tag = "PosessionScript";
		residence.gameObject.AddComponent<NetworkObject>();
		residence.posessionNumber = number;
		residence.possesionName = name;
		// The save keys come from the number, so 021 saves as "021_behaviours" and "021_hints".
		residence.savePrefBehaviours = number + "_behaviours";
		residence.savePrefHints = number + "_hints";
		return Blanked(residence);
	}

	/// <summary>A job of the residence (saved by its place in the list, the same in the hideout's record and at the location), paid in money, taken on the tips website from the given player level.</summary>
	static JobInstance ResidenceJob(Posession residence, string desc, int reward, int levelReq)
	{
		JobInstance job = Add<JobInstance>("Job: " + desc, residence.gameObject);
		job.jobDesc = desc;
		job.rewardIsMoney = true;
		job.moneyReward = reward;
		job.levelReq = levelReq;
		// The job's place in this list is its save key, so reordering the calls below changes
		// which saved job each one is.
		residence.jobs.Add(job);
		return job;
	}

	/// <summary>The Suburb's residences: the house 010 (its loot and car), and the baker's house 021, whose cake stand lies by the house.</summary>
	static List<Posession> ShopResidences()
	{
		Posession house = ShopResidence(ResidenceNumber, "Dave's");
		// These keys are written out with 010 and do not follow ResidenceNumber.
		house.lootPrefs.Add("010_loot_vase");
		house.carPrefs.Add("010_car");
		ResidenceJob(house, "plant the package", 300, 1);
		ResidenceJob(house, "break the window", 150, 2);
		Posession baker = ShopResidence("021", "Baker's house");
		baker.unlockedBehavioursInfo = "The baker sleeps from ten to five";
		baker.hints.Add(new PosessionHint { hintInfo = "The back door is never locked" });
		baker.hints.Add(new PosessionHint { hintInfo = "The safe code is under the mat" });
		// This key must equal the one that BuildSuburbBakersLoot gives the cake stand in the
		// Suburb.
		baker.lootPrefs.Add("021_cake_stand");
		baker.xpRewardForComplete = 10;
		return ListOf(house, baker);
	}

	/// <summary>The baker's cake stand, lying in the Suburb beside the house.</summary>
	static void BuildSuburbBakersLoot()
	{
		Loot("Cake stand", new Vector3(6f, 0.25f, 22f), "021_cake_stand");
	}

	/// <summary>The tips website: a tab per location opens its list of residences; a residence's page sells its tips, lists its jobs to take and pays its completion.</summary>
	static void BuildShopTips(Computer pc, GameObject page)
	{
		TipsRoutines tips = Add<TipsRoutines>("TipsWebsite", page);
		GameObject site = tips.gameObject;
		tips.computerScript = pc;
		tips.locationsPage = Child("Locations", site);
		// There is only one location page. The residence buttons below go on locationPages[0].
		tips.locationPages.Add(Child(Location, tips.locationsPage));
		MenuButton(Location, site, () => tips.ActivateLocationPage(Location));
		tips.selectedPage = Child("Selected", site, false);
		MenuButton("Back", tips.selectedPage, tips.ClickX);
		tips.claimRewards = Child("ClaimRewards", tips.selectedPage, false);
		tips.claimButton = MenuButton("Claim", tips.claimRewards, tips.ClaimRewards).gameObject;
		tips.rewardsClaimed = Child("RewardsClaimed", tips.selectedPage, false);
		tips.refreshLayout = Add<RefreshLayoutUI>("Layout", tips.selectedPage);
		tips.tipInstance = Add<TipInstance>("Tip", tips.refreshLayout.gameObject);
		tips.tipInstance.mainScript = tips;
		tips.tipInstance.buyButton = MenuButton("Buy", tips.tipInstance.gameObject, tips.tipInstance.Purchase).gameObject;
		Blanked(tips.tipInstance).gameObject.SetActive(false);
		GameObject jobs = Child("Jobs", tips.refreshLayout.gameObject);
		tips.jobsUI.Add(jobs);
		tips.jobInfo = Add<JobInfoUI>("Job", jobs);
		tips.jobInfo.refreshLayout = tips.refreshLayout;
		tips.jobInfo.acceptButton = MenuButton("Accept", tips.jobInfo.gameObject, tips.jobInfo.AcceptJob).gameObject;
		Blanked(tips.jobInfo).gameObject.SetActive(false);
		tips.personInfo = Add<PersonInfoUI>("Person", tips.refreshLayout.gameObject);
		tips.personInfo.mainScript = Add<PosessionUI>("ResidenceInfo", Child("Info", site, false));
		Blanked(tips.personInfo).gameObject.SetActive(false);
		Blanked(tips);
		tips.locationNameTxt.text = Location;
		foreach (Posession residence in ShopResidences())
		{
			PosessionButtonUI button = Add<PosessionButtonUI>(residence.possesionName, tips.locationPages[0]);
			button.posessionNumber = residence.posessionNumber;
			button.tips = tips;
			button.gameObject.AddComponent<Button>().onClick.AddListener(button.SelectPosession);
			Blanked(button);
		}
	}

	/// <summary>A piece of furniture: its asset, the networked prefab that stands in the hideout (saved by its ES3 prefab id) and its placement shadow.</summary>
	static Furniture ShopFurniture(string name, int cost, int maxLimit)
	{
		Furniture furniture = ScriptableObject.CreateInstance<Furniture>();
		furniture.name = name;
		furniture.furnitureName = name;
		furniture.cost = cost;
		furniture.maxLimit = maxLimit;
		NetworkObject prefab = Prefab<NetworkObject>(name);
		prefab.gameObject.AddComponent<FurnitureObject>().assignedFurniture = furniture;
		// The same 1 by 1.8 by 1 box is used for the shadow's sensor, so the shadow tests the
		// space the piece will fill.
		prefab.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1.8f, 1f);
		prefab.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		prefab.gameObject.AddComponent<NetworkTransform>();
		// The prefab is registered with the ES3 reference manager, so a saved piece can be
		// recreated from its prefab id.
		ES3ReferenceMgrBase.AddPrefab(prefab.gameObject.AddComponent<ES3Prefab>());
		furniture.prefab = prefab;
		FurnitureShadow shadow = Prefab<FurnitureShadow>(name + " Shadow");
		shadow.sensor = Add<TriggerSensor>("Sensor", shadow.gameObject);
		Trigger(shadow.sensor.gameObject, new Vector3(1f, 1.8f, 1f));
		shadow.rotation = Vector3.up;
		shadow.rotationSpeed = 1f;
		furniture.shadow = Blanked(shadow).gameObject;
		return Blanked(furniture);
	}

	static Furniture BuildShopFurniture(GameObject page)
	{
		FurnitureWebsite site = Add<FurnitureWebsite>("FurnitureWebsite", page);
		site.gameObject.AddComponent<AudioSource>();
		site.listPage = Child("List", site.gameObject);
		site.selectedPage = Child("Selected", site.gameObject, false);
		site.thankYouPage = Child("ThankYou", site.gameObject, false);
		site.orderButton = MenuButton("Order", site.selectedPage, site.OrderFurniture);
		site.returnToMainButton = MenuButton("Back", site.thankYouPage, site.ReturnToMainPage);
		Blanked(site);
		Furniture dlcChair = ShopFurniture("Golden throne", 300, 1);
		Furniture bench = ShopFurniture("Weight bench", 150, 2);
		bench.bonusStamina = 15;
		bench.bonusItemSlots = 1;
		Furniture receiver = ShopFurniture("Military receiver", 350, 1);
		receiver.activateBonus = "Police radio";
		Furniture beacon = ShopFurniture("Requests beacon", 200, 1); // carried in the truck, at a location it marks the items that the requests ask for
		beacon.prefab.gameObject.AddComponent<RequestsBeacon>().itemMarker = Engine.CreatePrefab("Request marker");
		// This sets the list's order. The armchair is built here because nothing else refers to
		// it.
		foreach (Furniture furniture in new[] { ShopFurniture("Armchair", 250, 1), bench, dlcChair, receiver, beacon })
		{
			FurnitureButton button = Add<FurnitureButton>(furniture.furnitureName, site.listPage);
			button.website = site;
			button.furniture = furniture;
			button.gameObject.AddComponent<Button>().onClick.AddListener(button.Select);
			// Only the golden throne asks for the DLC.
			button.reqDLC = furniture == dlcChair;
			button.dlcAppId = ShopDlc;
			Blanked(button);
		}
		return receiver;
	}

	/// <summary>A website of the computer: a page that its desktop link opens.</summary>
	static GameObject ShopPage(Computer pc, string name, bool hideoutOnly = false, uint dlc = 0)
	{
		GameObject page = Child(name, pc.pages[0].transform.parent.gameObject, false);
		// nr is taken before the Add, so it is the new page's index. The first website after the
		// desktop gets 1.
		int nr = pc.pages.Count;
		pc.pages.Add(page);
		WebsiteButton link = MenuButton(name, pc.pages[0], () => pc.ActivatePage(nr)).gameObject.AddComponent<WebsiteButton>();
		link.button = link.GetComponent<Button>();
		link.lockIfNotInHideout = hideoutOnly;
		// A dlc of 0 means the link is not locked.
		link.lockWithoutDLC = dlc != 0;
		link.dlcAppId = dlc;
		Blanked(link);
		return page;
	}

	/// <summary>A thing the shops sell: its asset and the networked prefab that lies in the world.</summary>
	static Item ShopGoods(string name, int value)
	{
		Item item = ScriptableObject.CreateInstance<Item>();
		item.name = name;
		item.itemName = name;
		item.value = value;
		Pickupable drop = Prefab<NetworkObject>(name).gameObject.AddComponent<Pickupable>();
		drop.assignedItem = item;
		drop.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		drop.gameObject.AddComponent<Rigidbody>();
		item.itemDropPrefab = drop.gameObject;
		return item;
	}

	/// <summary>A copy of the item lying in the hideout.</summary>
	static Pickupable ShopLying(Item item, Vector3 at, string customProperty = "")
	{
		// The name is reset so the copy drops the "(Clone)" suffix that Instantiate adds.
		Pickupable lying = Object.Instantiate(item.itemDropPrefab, at, Quaternion.identity).GetComponent<Pickupable>();
		lying.name = item.itemName;
		lying.customProperty = customProperty;
		return lying;
	}

	static ShopButton BuildShopStore(Computer pc, GameObject page)
	{
		ComputerStore store = Add<ComputerStore>("ComputerStore", page);
		GameObject site = store.gameObject;
		store.mainPage = Child("Main", site);
		store.checkoutPage = Child("Checkout", site, false);
		store.thanksOrderPage = Child("Thanks", site, false);
		store.itemInfo = Child("ItemInfo", store.mainPage, false);
		store.itemInfo.AddComponent<RefreshLayoutUI>();
		store.addToCartButton = MenuButton("Add to cart", store.itemInfo, store.AddItemToCart).gameObject;
		// The checkout button runs both actions, hiding the main page and showing checkout.
		store.checkOutButton = MenuButton("Checkout", store.mainPage, () => store.mainPage.SetActive(false), () => store.checkoutPage.SetActive(true)).gameObject;
		store.orderButton = MenuButton("Order", store.checkoutPage, store.CompleteOrder).gameObject;
		store.checkoutRefreshLayout = Add<RefreshLayoutUI>("CartList", store.checkoutPage);
		store.cartItem = Add<CartItemUI>("CartItem", store.checkoutRefreshLayout.gameObject);
		store.cartItem.store = store;
		store.cartItem.myGroup = store.cartItem.gameObject.AddComponent<CanvasGroup>();
		MenuButton("Remove", store.cartItem.gameObject, store.cartItem.RemoveFromCart);
		Blanked(store.cartItem).gameObject.SetActive(false);
		store.uiObjectDisplay = Add<UIObject3D>("ItemPreview", store.itemInfo);
		store.uiObjectDisplay.gameObject.AddComponent<Animation>();
		for (int i = 0; i < 5; i++) store.rating.Add(Add<Image>("Star" + i, store.itemInfo));
		store.fastDeliveryToggle = Add<Toggle>("Fast delivery", store.checkoutPage);
		store.fastDeliveryToggle.isOn = false;
		store.fastDeliveryToggle.onValueChanged.AddListener(on => store.CheckStuff());
		Blanked(store);
		// price becomes the item's value, and stock becomes the button's maximum stock.
		foreach (var (name, price, stock) in new[] { ("Lockpick", 120, 5), ("Crowbar", 400, 2), ("Spy camera", 90, 4) })
		{
			Item item = ShopGoods(name, price);
			if (name == "Spy camera") item.itemDropPrefab.AddComponent<SpyCamera>().cameraObj = Child("Lens", item.itemDropPrefab, false);
			// ShopToolSkin copies this mesh to the crowbar in the player's hands.
			if (name == "Crowbar") Add<MeshRenderer>("Model", item.itemDropPrefab).gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Crowbar" };
			StoreButton(pc, store, item, stock).reviews.Add(new ItemReview { stars = 4, review = "Opens anything" });
		}
		BuildStoreGoods(pc, store);
		BuildMinigameStore(pc, store);
		// A button is named after its item, so this returns the first button for an item named
		// "Crowbar".
		return store.shopButtons.Find(b => b.name == "Crowbar");
	}

	/// <summary>An item sold on the store's main page with its stock; the computer knows the item.</summary>
	static ShopButton StoreButton(Computer pc, ComputerStore store, Item item, int stock)
	{
		ShopButton button = Blanked(Add<ShopButton>(item.itemName, store.mainPage));
		button.store = store;
		button.assignedItem = item;
		button.maxStockAmount = stock;
		button.displayPrefab = item.itemDropPrefab;
		button.gameObject.AddComponent<Button>().onClick.AddListener(button.Clicky);
		store.shopButtons.Add(button);
		// Every store item is also listed with the computer.
		pc.itemScripts.Add(item);
		return button;
	}

	static void BuildShopStats(GameObject pc)
	{
		PlayerStats stats = Add<PlayerStats>("StatsPage", pc);
		stats.skill = Blanked(Add<SkillUI>("Skill", stats.gameObject));
		stats.ability = Blanked(Add<SkillUI>("Ability", stats.gameObject));
		stats.reward = Blanked(Add<SkillUI>("WorldReward", stats.gameObject));
		stats.bonus = Blanked(Add<BonusUI>("Bonus", stats.gameObject));
		foreach (Component template in new Component[] { stats.skill, stats.ability, stats.reward, stats.bonus }) template.gameObject.SetActive(false);
		Blanked(stats);
	}
}
