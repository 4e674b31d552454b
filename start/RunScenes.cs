// The run loop's content: the hideout's pinboard, delivery box, computer requests and challenges, and the heist location "Suburb"
// (a house with its doors, alarms, car and loot), which the pinboard loads and whose summary sends the players home.
using System.Collections.Generic;
using Enviro;
using ES3Internal;
using Fusion;
using Micosmo.SensorToolkit;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>
	/// Also the default scene of RunLocation and the name of a map page.
	/// </summary>
	public const string Location = "Suburb";
	/// <summary>The heist location with a resident, police and a ladder, offered on the hideout's pinboard beside the Suburb.</summary>
	public const string Residence = "Residence";
	/// <summary>
	/// One Item per name, shared by every scene that asks for it.
	/// </summary>
	static readonly Dictionary<string, Item> s_RunItems = new Dictionary<string, Item>();

	/// <summary>An item of the game (one asset for every scene) and its world prefab, found by name.</summary>
	public static Item RunItem(string name)
	{
		// A cached item is reused only while its prefab still exists (a destroyed object compares
		// equal to null). Otherwise a fresh item replaces the cache entry.
		if (s_RunItems.TryGetValue(name, out Item item) && item.itemDropPrefab != null) return item;
		item = ScriptableObject.CreateInstance<Item>();
		item.name = item.itemName = name;
		// Names not listed get default values and are not loot.
		switch (name)
		{
			case "Golden statue": item.value = 800; item.isLoot = true; break;
			case "Vase": item.value = 400; item.isLoot = true; break;
			case "Silver vase": item.value = 300; item.isLoot = true; break;
			case "Cake stand": item.value = 250; item.isLoot = true; break;
			// The chained assignment makes the Diamond both loot and a VIP item.
			case "Diamond": item.value = 1500; item.isLoot = item.isVIPItem = true; break;
			case "Ring": case "Necklace": item.value = 150; item.isLoot = true; item.isJewelry = true; break;
			case "Golden card": item.isGoldenCard = true; break;
			case "Fuel can": item.isCarFuel = true; break;
		}
		// Only loot gets a held model.
		if (item.isLoot) HeldModel(item);
		// Each item's world prefab is networked, 0.3 m across and physical, and points back to its
		// item.
		Pickupable pick = Prefab<NetworkObject>(name).gameObject.AddComponent<Pickupable>();
		pick.assignedItem = item;
		pick.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		pick.gameObject.AddComponent<Rigidbody>();
		// Registered with the ES3 reference manager so saves can refer to the prefab.
		ES3ReferenceMgrBase.AddPrefab(pick.gameObject.AddComponent<ES3Prefab>());
		item.itemDropPrefab = pick.gameObject;
		return s_RunItems[name] = item;
	}

	/// <summary>A piece of loot lying in the scene.</summary>
	static Pickupable Loot(string name, Vector3 at, string savePref = "")
	{
		// Loot can only be made for names RunItem accepts; every name is accepted.
		GameObject go = Object.Instantiate(RunItem(name).itemDropPrefab, at, Quaternion.identity);
		// Renaming drops the "(Clone)" suffix so the object is known by its item name.
		go.name = name;
		Pickupable pick = go.GetComponent<Pickupable>();
		// An empty savePref is the default for loot that is not tied to a save key.
		pick.pickupSavePref = savePref;
		return pick;
	}

	/// <summary>What the player prefab holds for a run: the clock on the HUD (it blinks near dawn).</summary>
	static void BuildRunPlayer(FPP_Player player)
	{
		player.timeTxt = Add<TextMeshProUGUI>("Time", player.mainCanvas.gameObject);
		player.timeTxt.gameObject.AddComponent<Animation>();
	}

	static void BuildRunHideout(WorldManager wm)
	{
		// The MainCamera tag is what Camera.main looks up.
		wm.loadManager.cam.tag = "MainCamera";
		wm.locations.Add(RunLocation(Location, "suburb"));
		wm.locations.Add(RunLocation("Mansion", "mansion"));
		// Only the Residence location loads its own scene; the others, Mansion included, load
		// Location.
		wm.locations.Add(RunLocation(Residence, "residence", Residence));
		wm.quotaManager.randomHotItems.Add(RunItem("Golden statue"));
		wm.gameModes.quotaFailSequences.AddRange(Voices("boss quota failed"));
		RunChallenges(wm.challengesManager);
		BuildRunComputer();

		BuildDeliveryBox(wm);
		BuildHideoutTruck(wm);
		Pinboard pinboard = Add<Pinboard>("Pinboard");
		pinboard.gameObject.tag = "Pinboard";
		pinboard.gameObject.AddComponent<NetworkObject>();
		pinboard.transform.position = HideoutSpot(0);
		// Only "Main Page" starts active. The order matters: index 2, "Location Info And Confirm",
		// is where ArrivalPoints puts its marks.
		foreach (string page in new[] { "Main Page", "Summary", "Location Info And Confirm", "Last Day", "Run Info" }) pinboard.allPages.Add(Child(page, pinboard.gameObject, page == "Main Page"));
		pinboard.locationCategoryPages.Add(Child("Houses", pinboard.gameObject));
		pinboard.locationCategoryBGs.Add(Add<Image>("HousesBG", pinboard.gameObject));
		foreach (List<Image> images in new[] { pinboard.locationImages, pinboard.summaryImages, pinboard.runInfoImages }) images.Add(Add<Image>("Image", pinboard.gameObject));
		pinboard.screenMoveTo.Add(Child("ChallengesView", pinboard.gameObject).transform);
		pinboard.screenMoveTo.Add(Child("PinboardView", pinboard.gameObject).transform);
		pinboard.fadeDifficultyGroup = Add<CanvasGroup>("Difficulty", pinboard.gameObject).gameObject.AddComponent<FadeCanvasGroup>();
		pinboard.refreshLayoutDif = pinboard.fadeDifficultyGroup.gameObject.AddComponent<RefreshLayoutUI>();
		pinboard.nextDifButton = MenuButton("Harder", pinboard.fadeDifficultyGroup.gameObject, () => pinboard.ChangeDifficulty(1)).gameObject;
		pinboard.prevDifButton = MenuButton("Easier", pinboard.fadeDifficultyGroup.gameObject, () => pinboard.ChangeDifficulty(-1)).gameObject;
		pinboard.confirmDifButton = MenuButton("Apply", pinboard.fadeDifficultyGroup.gameObject, pinboard.ApplyDifficulty).gameObject;
		Blanked(pinboard);
		MenuButton("Start job", pinboard.summaryButtons, pinboard.BeginJobCooldown);
		Usable(pinboard).screenToActivate = 1;

		// Runs after all three locations are added, so each gets a button; only Mansion starts
		// locked.
		foreach (Location location in wm.locations)
		{
			LocationButton button = Add<LocationButton>(location.locationName, pinboard.locationCategoryPages[0]);
			button.locationName = location.locationName;
			button.pinboard = pinboard;
			button.isLocked = location.locationName == "Mansion";
			button.unlockID = location.locationName + "_unlocked";
			button.gameObject.AddComponent<Button>().onClick.AddListener(button.Clicked);
			Blanked(button);
		}
		// locations[0] is the Suburb, added first.
		ArrivalPoints(pinboard, wm.locations[0]);
	}

	/// <summary>Where the run's things stand in the hideout: in a row along x, at eye height.</summary>
	public static Vector3 HideoutSpot(int i) => new Vector3(-12f + i * 3f, 1.6f, -12f);

	/// <summary>The quota delivery box with its lever and the host's finalize button.</summary>
	static void BuildDeliveryBox(WorldManager wm)
	{
		DeliveryBox box = Add<DeliveryBox>("Delivery box");
		box.gameObject.AddComponent<NetworkObject>();
		// HideoutSpot(1) is (-9, 1.6, -12); the box sits 1 m lower and 2 m further along z, at
		// (-9, 0.6, -10).
		box.transform.position = HideoutSpot(1) + new Vector3(0f, -1f, 2f);
		box.quotaManager = wm.quotaManager;
		// One colour serves both the good quota and the good day.
		box.goodQuotaCol = box.goodDayCol = new Color32(120, 220, 120, 255);
		box.badQuotaCol = new Color32(255, 90, 90, 255);
		box.itemsSensor = Add<TriggerSensor>("Inside", box.gameObject);
		Trigger(box.itemsSensor.gameObject, new Vector3(0.8f, 0.8f, 0.8f));
		Child("ItemsSpawn", box.gameObject).tag = "DeliveryBoxSpawn";
		Blanked(box);
		LootLever lever = Add<LootLever>("Loot lever");
		lever.gameObject.AddComponent<NetworkObject>();
		lever.transform.position = HideoutSpot(1);
		lever.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.5f, 0.2f);
		lever.box = box;
		Blanked(lever);
		FinalizeButton finalize = Add<FinalizeButton>("Finalize button");
		finalize.gameObject.AddComponent<NetworkObject>();
		finalize.transform.position = HideoutSpot(2);
		finalize.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.1f);
		finalize.deliveryBox = box;
		Blanked(finalize);
	}

	/// <summary>The hideout's truck (the one the customization paints) with its cargo space, whose loot the magic lever pulls into the delivery box.</summary>
	static void BuildHideoutTruck(WorldManager wm)
	{
		// Needs a TruckCustomization already in the scene; without one this throws.
		GameObject body = Object.FindObjectOfType<TruckCustomization>().gameObject;
		wm.truckItemsSaver = body.AddComponent<SaveTruckItems>();
		wm.truckItemsSaver.sensor = Add<TriggerSensor>("Cargo", body);
		Trigger(wm.truckItemsSaver.sensor.gameObject, new Vector3(2f, 3f, 4f));
		MagicLever lever = Add<MagicLever>("Magic lever");
		lever.gameObject.AddComponent<NetworkObject>();
		// Same x as HideoutSpot(1), 4 m further back on z.
		lever.transform.position = new Vector3(-9f, 1.6f, -16f);
		lever.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.5f, 0.2f);
		Blanked(lever).anim.clip = new AnimationClip { name = "Pull", length = 1f };
	}

	static void BuildRunComputer() => RunRequests(Object.FindObjectOfType<Computer>());

	/// <summary>The collector's request lists on a computer: the hideout's, and the location's that a requests beacon reads.</summary>
	static void RunRequests(Computer computer)
	{
		computer.gameObject.tag = "Computer";
		RequestPage page = computer.requests;
		page.computer = computer;
		GameObject category = Child("Collector", page.gameObject);
		page.allCategories.Add(category);
		ItemRequestUI list = Add<ItemRequestUI>("Jewellery", category);
		list.pref = "request_jewellery";
		list.rewardIsMoneyAndXP = true;
		list.quotaCashReward = 600;
		list.xpReward = 20;
		MenuButton("Deliver", list.gameObject, list.CompleteRequest);
		// Ring and Necklace each get a request, an entry on the computer and a UI row. RunItem
		// hands every list the same cached asset.
		foreach (string name in new[] { "Ring", "Necklace" })
		{
			list.requests.Add(new ItemRequest { requestedItem = RunItem(name) });
			computer.itemScripts.Add(RunItem(name));
			Blanked(Add<RequestedItemUI>(name, list.gameObject));
		}
		page.allRequests.Add(list);
		RequestCategoryButton button = Add<RequestCategoryButton>("CollectorButton", page.gameObject);
		button.mainScript = page;
		button.categoryObj = category;
		button.requests.Add(list);
		page.categoryButtons.Add(Blanked(button));
		// RunRequests runs on both the hideout's and the Suburb's computer; the layout refresher
		// is added only if missing.
		if (page.refreshLayout == null) page.refreshLayout = page.gameObject.AddComponent<RefreshLayoutUI>();
		Blanked(page);
	}

	/// <summary>
	/// Scene defaults to Location. The pref gets "_security" appended, so "suburb" becomes
	/// "suburb_security". Spawn point lists start empty; ArrivalPoints fills the Suburb's.
	/// </summary>
	static Location RunLocation(string name, string pref, string scene = Location) => new Location
	{
		locationName = name,
		locationDesc = name + " desc",
		securityPref = pref + "_security",
		sceneLoad = scene,
		locationImages = ListOf(new Sprite { name = name }),
		spawnPointImages = new List<Sprite>(),
		spawnPointNames = new List<string>(),
		requiredItems = new List<Item>(),
	};

	/// <summary>The challenges of a game world (the same set in every scene, known by their names).</summary>
	static void RunChallenges(ChallengesManager manager)
	{
		foreach (string id in new[] { "lock_unlocked", "timed_job_completed", "double_quota" })
		{
			Challenge challenge = Add<Challenge>("Challenge " + id, manager.gameObject);
			challenge.challengeAdvanceID = id;
			challenge.challengeDesc = id;
			manager.challenges.Add(challenge);
		}
		ChallengeBoard board = manager.challengesBoard;
		board.challengeUI = Add<ChallengeUI>("ChallengeUI", Child("List", board.gameObject));
		board.challengeUI.mainScript = board;
		board.challengeUI.moneyRewardColor = new Color32(120, 220, 120, 255);
		board.challengeUI.xpRewardColor = new Color32(120, 200, 255, 255);
		board.challengeUI.itemRewardColor = new Color32(255, 180, 40, 255);
		board.challengeUI.claimRewardObj = MenuButton("Claim", board.challengeUI.gameObject, board.challengeUI.ClaimReward).gameObject;
		// The ChallengeUI is a hidden template.
		Blanked(board.challengeUI).gameObject.SetActive(false);
	}

	/// <summary>The heist location "Suburb": a world manager like the hideout's with the run's managers, the truck, and a residence.</summary>
	static void BuildSuburb()
	{
		WorldManager wm = BuildWorld("Ground", 200f, new Vector3(0f, 1f, -10f), 4);
		GameObject world = wm.gameObject;
		wm.saveOnQuit = true;
		wm.loadManager.cam.tag = "MainCamera";
		// The heist starts at 22:00.
		wm.enviro.Time.SetTimeOfDay(22f);
		wm.setLocationSecurityPref = "suburb_security";
		wm.locations.Add(RunLocation(Location, "suburb"));
		wm.spawnPoints[0].lobbyCamPosOnLeave = Child("LeaveCamera", world).transform;
		wm.quotaManager.randomHotItems.Add(RunItem("Golden statue"));
		// Arrays are indexed per preset: "Hard" (index 2) has a 80 golden card chance, a 100 VIP
		// chance and wandering police.
		int[] goldenCardChance = { 0, 15, 80 }, vipChance = { 0, 5, 100 };
		string[] names = { "Casual", "Normal", "Hard" };
		for (int i = 0; i < 3; i++) wm.difficultyManager.presets.Add(new DifficultyPreset { difName = names[i], descriptions = new List<string>(), baseChanceForGoldenCards = goldenCardChance[i], baseChanceForVIPItems = vipChance[i], policemanWander = i == 2 });
		RunChallenges(wm.challengesManager);
		wm.policeManager = BuildPolice(world);
		Blanked(wm);

		DroneDeliverySystem delivery = Blanked(Add<DroneDeliverySystem>("DroneDelivery"));
		delivery.gameObject.tag = "DroneDelivery";

		SaveTruckItems truck = Add<SaveTruckItems>("Truck");
		truck.gameObject.AddComponent<NetworkObject>();
		truck.sensor = Add<TriggerSensor>("TruckSensor", truck.gameObject);
		Trigger(truck.sensor.gameObject, new Vector3(2f, 3f, 4f));
		wm.truckObj = truck.transform;
		wm.truckItemsSaver = truck;
		Child("LootSpawn", truck.gameObject).tag = "SpawnLootTruck";

		SummaryManager summary = Add<SummaryManager>("SummaryManager");
		summary.gameObject.AddComponent<NetworkObject>();
		summary.truckItems = truck;
		summary.stars.Add(Add<Image>("Star", summary.gameObject));
		Blanked(summary);
		// The summary canvas is hidden until the summary shows it.
		summary.canvasObj.SetActive(false);

		wm.musicManager = Add<MusicManager>("MusicManager");
		wm.musicManager.suspenseMusic.Add(new AudioClip { name = "Suspense" });
		// Volumes pair with suspenseMusic by index, so both lists must keep the same length.
		wm.musicManager.volumesPerMusic.Add(0.2f);
		Blanked(wm.musicManager);
		wm.carManager = Add<CarManager>("CarManager", world);
		wm.carManager.carCamera = Add<SCC_Camera>("CarCamera", wm.carManager.gameObject);
		wm.carManager.carCamera.gameObject.SetActive(false);
		VictoryReward reward = Add<VictoryReward>("DropOffBoxReward", wm.victoryManager.gameObject);
		reward.rewardPref = "dropOffBoxReward";
		wm.victoryManager.rewards.Add(reward);
		Engine.Resources["Alert NPC Local"] = Engine.CreatePrefab("Alert NPC Local").AddComponent<RangeSensor>().gameObject;

		Blanked(Add<StreetLamp>("StreetLamp"));
		Computer pc = Add<Computer>("Computer");
		pc.gameObject.AddComponent<NetworkObject>();
		pc.requests = Add<RequestPage>("RequestsPage", pc.gameObject);
		Blanked(Add<ComputerStore>("ComputerStore", Child("Store", pc.gameObject, false))); // its website, shut
		RunRequests(Blanked(pc));
		// Order matters: the house must exist before security, which finds "Back door" by name.
		// The drone system made above must exist before the back street, which reads its points.
		BuildSuburbHouse();
		BuildSuburbSecurity();
		BuildSuburbStreet();
		BuildSuburbBakersLoot();
		BuildSuburbRandomLoot();
		BuildSuburbBackRoomFinds(wm);
		BuildSuburbFarStrip();
		BuildSuburbShed();
		BuildSuburbBackStreet(wm);
	}

	/// <summary>The house's random loot in the back room: a stand that shows its normal loot or, by the difficulty's VIP chance
	/// (or once the normal loot is stolen), the VIP loot; and a shelf that may show one of a skill magazine or a drone upgrade module (the player's items).</summary>
	static void BuildSuburbRandomLoot()
	{
		ItemActivator stand = Add<ItemActivator>("Loot stand");
		stand.gameObject.AddComponent<NetworkObject>();
		stand.transform.position = new Vector3(-4f, 0.9f, -40f);
		// Both candidates sit hidden at the stand's spot, and the stand decides which one appears.
		// Their save prefs keep them apart.
		stand.normalItemActivate = Hidden(Loot("Silver vase", stand.transform.position, "010_loot_silver"), stand);
		stand.betterItemActivate = Hidden(Loot("Diamond", stand.transform.position, "010_vip_diamond"), stand);

		RandomItemActivate shelf = Add<RandomItemActivate>("Magazine shelf");
		shelf.gameObject.AddComponent<NetworkObject>();
		shelf.transform.position = new Vector3(4f, 0.9f, -40f);
		shelf.chanceToActivate = 50;
		shelf.randoms.Add(Hidden(Loot("Lockpicking magazine", shelf.transform.position), shelf));
		// Needs the drone module items already in s_Items; a missing key throws.
		foreach (string kind in new[] { "beeper", "scanner" }) shelf.randoms.Add(Hidden(Object.Instantiate(s_Items["Drone " + kind + " module"].itemDropPrefab, shelf.transform.position, Quaternion.identity).GetComponent<Pickupable>(), shelf));
	}

	/// <summary>What else lies on the back room's floor: a golden statue, a fuel can for the car, the master key, and a ring and two necklaces, one of them fake.</summary>
	static void BuildSuburbBackRoomFinds(WorldManager wm)
	{
		Loot("Golden statue", new Vector3(-8f, 0.25f, -40f));
		Loot("Fuel can", new Vector3(-12f, 0.25f, -40f));
		// The master key comes from the player prefab's own item.
		Object.Instantiate(wm.PlayerPrefab.GetComponent<FPP_Player>().masterKey.itemDropPrefab, new Vector3(-16f, 0.25f, -40f), Quaternion.identity).name = "Master Key";
		Loot("Ring", new Vector3(-20f, 0.25f, -40f));
		Loot("Necklace", new Vector3(-24f, 0.25f, -40f));
		Pickupable fake = Loot("Necklace", new Vector3(-28f, 0.25f, -40f));
		fake.name = "Fake necklace";
		// The fake is an ordinary necklace marked only by customProperty.
		fake.customProperty = "fake";
	}

	/// <summary>A thing put away under its activator until the activator shows it.</summary>
	static GameObject Hidden(Component thing, Component activator)
	{
		// true keeps the world position, so the thing stays where it was placed.
		thing.transform.SetParent(activator.transform, true);
		thing.gameObject.SetActive(false);
		return thing.gameObject;
	}

	/// <summary>Where a thing of the residence stands: in a row along x, at eye height, each one alone in front of the player who faces it.</summary>
	static Vector3 RunSpot(int i) => new Vector3(-30f + i * 4f, 1.6f, 10f);

	/// <summary>A solid thing of the residence at its spot, networked when the game needs it to be.</summary>
	static T Station<T>(string name, int spot, Vector3 size) where T : Component
	{
		// Example: spot 0 is (-30, 1.6, 10), spot 16 is (34, 1.6, 10), 4 m apart.
		T c = Add<T>(name);
		c.transform.position = RunSpot(spot);
		c.gameObject.AddComponent<BoxCollider>().size = size;
		// A NetworkObject is added only to network behaviours that lack one.
		if (c is NetworkBehaviour && c.GetComponent<NetworkObject>() == null) c.gameObject.AddComponent<NetworkObject>();
		return c;
	}

	static GameObject NetworkPrefab(string name) => Prefab<NetworkObject>(name).gameObject;

	/// <summary>The house "010": its residence with a job, its trigger, doors, a window, a light switch, a garage, the loot and its spawners.</summary>
	static void BuildSuburbHouse()
	{
		Posession house = Add<Posession>("Posession 010");
		house.gameObject.tag = "PosessionScript";
		house.gameObject.AddComponent<NetworkObject>();
		house.lootPrefs.Add("010_loot_vase");
		// These prefs must match the vase's savePref and the car's carSavePref below.
		house.carPrefs.Add("010_car");
		JobInstance job = ResidenceJob(house, "plant the package", 300, 1);
		job.failOnMessage.Add("owner saw player");
		PlantPackageTrigger plant = Add<PlantPackageTrigger>("Package spot");
		plant.gameObject.AddComponent<NetworkObject>();
		plant.gameObject.AddComponent<TriggerSensor>();
		plant.transform.position = new Vector3(0f, 0.5f, 25f);
		Trigger(plant.gameObject, new Vector3(1f, 1f, 1f));
		plant.requiredItem = RunItem("Package");
		plant.job = job;
		plant.marker = Child("Package marker", plant.gameObject);
		JobObject jobObjects = Add<JobObject>("Package job objects", house.gameObject);
		jobObjects.jobToActivate = job;
		jobObjects.objectsToActivate.Add(plant.marker);
		jobObjects.objectsToActivate.Add(Loot("Package", new Vector3(12f, 0.25f, -40f)).gameObject);
		JobInstance breakJob = ResidenceJob(house, "break the window", 150, 2);

		PosessionTrigger area = Add<PosessionTrigger>("Posession area 010");
		area.possesion = house;
		area.transform.position = new Vector3(-8f, 1f, 14f); // the grounds: the residence's row of things (RunSpot 0 to 11) and the garage behind it
		// 48 m wide centred on x = -8 spans -32..16, covering RunSpot 0 (x = -30) to 11 (x = 14).
		// 20 m deep spans z 4..24.
		Trigger(area.gameObject, new Vector3(48f, 3f, 20f));

		Openable front = Station<Openable>("Front door", 0, new Vector3(1f, 2f, 0.1f));
		front.openByRotation = true;
		front.openedEulerAngles = new Vector3(0f, 90f, 0f);
		front.hangingBell = Add<HangingBell>("Bell", front.gameObject);
		front.hangingBell.quietAlertSensor = NetworkPrefab("Quiet bell alert");
		front.hangingBell.loudAlertSensor = NetworkPrefab("Loud bell alert");
		Blanked(front.hangingBell);
		// Cleared after Blanked so the door has no window entries.
		Blanked(front).windowEnterables = null;

		Openable back = Station<Openable>("Back door", 1, new Vector3(1f, 2f, 0.1f));
		back.openByRotation = true;
		back.openedEulerAngles = new Vector3(0f, -90f, 0f);
		back.isLocked = true;
		// Needs a WorldManager already in the scene.
		MinigameManager tools = Object.FindObjectOfType<WorldManager>().PlayerPrefab.GetComponent<FPP_Player>().minigameManager;
		back.requiredLockpickItem = tools.simpleLockpickItem;
		// Both security levels stay locked. The normal level takes the simple lockpick, the
		// increased level the bobby pin.
		IncreaseLockSecurity security = back.gameObject.AddComponent<IncreaseLockSecurity>();
		security.normalSecurityIsLocked = true;
		security.normalSecurityItem = back.requiredLockpickItem;
		security.increasedSecurityIsLocked = true;
		security.increasedSecurityItem = tools.bobbyPinItem;
		Blanked(back).windowEnterables = null;

		Destroyable window = Station<Destroyable>("Window", 2, new Vector3(1f, 1f, 0.1f));
		window.health = 50f;
		window.deactivate = Child("Glass", window.gameObject);
		window.spawnOnDestroy = NetworkPrefab("Glass shards");
		window.impactObj = NetworkPrefab("Glass impact");
		window.advanceJobOnDestroy = true;
		window.challengeMessagesOnDestroyed.Add("window_broken");
		window.gameObject.AddComponent<JobAdvance>().job = breakJob;
		Blanked(window);

		LightSwitch lightSwitch = Station<LightSwitch>("Light switch", 3, new Vector3(0.2f, 0.2f, 0.05f));
		lightSwitch.gameObject.AddComponent<AudioSource>();
		Lamp lamp = Add<Lamp>("Ceiling lamp", lightSwitch.gameObject);
		lamp.renderers.Add(lamp.gameObject.AddComponent<MeshRenderer>());
		lightSwitch.assignedLamps.Add(Blanked(lamp));

		GarageDoor garage = Add<GarageDoor>("Garage door");
		garage.gameObject.AddComponent<NetworkObject>();
		// 4 m behind its switch at spot 4, at (-14, 1.6, 14).
		garage.transform.position = RunSpot(4) + new Vector3(0f, 0f, 4f);
		garage.alertNPCSound = Prefab<NetworkObject>("Garage noise");
		Blanked(garage).sound.clip = new AudioClip { name = "Garage motor", length = 3f };
		GarageSwitch garageSwitch = Station<GarageSwitch>("Garage switch", 4, new Vector3(0.2f, 0.2f, 0.05f));
		garageSwitch.garageDoor = garage;
		Blanked(garageSwitch);

		SecurityObject extraLock = Add<SecurityObject>("Extra locks 010");
		// ResidenceNumber ties the extra locks, keypad, camera, motion sensor and map to the same
		// house.
		extraLock.posessionNr = ResidenceNumber;
		extraLock.objectsToActivateOnIncreased.Add(Child("Padlock", extraLock.gameObject, false));

		// On the ground below spot 5, at (-10, 0.25, 10).
		Loot("Vase", new Vector3(RunSpot(5).x, 0.25f, RunSpot(5).z), "010_loot_vase");
		RandomItemReward crate = Station<RandomItemReward>("Reward crate", 6, new Vector3(0.5f, 0.5f, 0.5f));
		// The crate is itself an item that can be picked up.
		crate.gameObject.AddComponent<Pickupable>().assignedItem = RunItem("Reward crate");
		crate.randomItemsInside.Add(RunItem("Skill magazine"));
		crate.dustSpawn = Prefab<NetworkObject>("Dust");

		ExtraItemSpawner spawner = Add<ExtraItemSpawner>("Golden card spawner");
		spawner.gameObject.AddComponent<NetworkObject>();
		spawner.isGoldenCard = true;
		spawner.maxSpawn = 2;
		spawner.randomItems.Add(RunItem("Golden card").itemDropPrefab.GetComponent<NetworkObject>());
		for (int i = 0; i < 2; i++)
		{
			Transform place = Child("Card place " + i, spawner.gameObject).transform;
			// Card places sit at x = 0 and x = 1.
			place.position = new Vector3(i, 0.9f, 30f);
			spawner.randomSpawns.Add(place);
		}
	}

	/// <summary>The house's alarm: a keypad that a camera, a motion sensor, a laser beam, a smoke detector and the back door's alarm report to.</summary>
	static void BuildSuburbSecurity()
	{
		Keypad keypad = Station<Keypad>("Keypad", 7, new Vector3(0.2f, 0.3f, 0.05f));
		keypad.posessionNr = ResidenceNumber;
		Blanked(keypad).alarmSource.clip = Alarm();
		// GameObject.Find sees only active objects, so the back door must already exist and be
		// active.
		keypad.assignedDoorAlarms.Add(GameObject.Find("Back door").GetComponent<Openable>());
		keypad.assignedDoorAlarms[0].alarmActive = true;

		SecurityCamera camera = Station<SecurityCamera>("Security camera", 8, new Vector3(0.3f, 0.3f, 0.5f));
		camera.posessionNumber = ResidenceNumber;
		camera.cameraID = "010_camera";
		camera.highlight = camera.gameObject.AddComponent<HighlightPlus.HighlightEffect>();
		camera.cameraLight = Add<Light>("Spot", camera.gameObject);
		camera.cameraLight.type = LightType.Spot;
		camera.cameraLight.spotAngle = 60f;
		// Turned 180° about y so the light points back from the camera.
		camera.cameraLight.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		SpotlightAngle angle = camera.cameraLight.gameObject.AddComponent<SpotlightAngle>();
		CameraTrigger view = camera.gameObject.AddComponent<CameraTrigger>();
		view.camera = camera;
		view.angle = angle;
		camera.ray = Add<RaySensor>("Ray", camera.gameObject);
		// Keeps the ray from hitting the camera's own object.
		camera.ray.IgnoreList.Add(camera.gameObject);
		Add<VolumetricLights.VolumetricLight>("Beam", camera.cameraLight.gameObject);
		Blanked(camera).alarmSource.clip = Alarm();
		keypad.assignedCameras.Add(camera);

		MotionSensor motion = Station<MotionSensor>("Motion sensor", 9, new Vector3(0.2f, 0.2f, 0.2f));
		motion.sensorID = "010_motion";
		motion.posessionNumber = ResidenceNumber;
		motion.highlight = motion.gameObject.AddComponent<HighlightPlus.HighlightEffect>();
		motion.sensor = Add<TriggerSensor>("Range", motion.gameObject);
		Trigger(motion.sensor.gameObject, new Vector3(3f, 1.8f, 3f), new Vector3(0f, -0.4f, -2f)); // the room in front of it, above the floor
		motion.sensor.OnDetected.AddListener(g => motion.DetectedPlayer(true));
		Add<VolumetricLights.VolumetricLight>("Beam", motion.gameObject);
		Blanked(motion).alarmSource.clip = Alarm();
		keypad.assignedMotionSensors.Add(motion);

		LaserAlarm laser = Add<LaserAlarm>("Laser alarm");
		laser.gameObject.AddComponent<NetworkObject>();
		// No collider; only the thin 2 m beam sensor detects.
		laser.transform.position = RunSpot(10);
		laser.sensor = Add<TriggerSensor>("Beam sensor", laser.gameObject);
		Trigger(laser.sensor.gameObject, new Vector3(2f, 0.05f, 0.05f));
		laser.sensor.OnDetected.AddListener(g => laser.Detected());
		Blanked(laser);
		keypad.assignedLaserAlarms.Add(laser);

		SmokeDetector smoke = Station<SmokeDetector>("Smoke detector", 11, new Vector3(0.2f, 0.1f, 0.2f));
		Blanked(smoke);
		TriggerSensor fumes = Add<TriggerSensor>("Sensing", smoke.gameObject); // what comes under it sets it off (the prefab's event calls TriggerAlarm)
		Trigger(fumes.gameObject, new Vector3(3f, 1.8f, 3f), new Vector3(0f, -0.4f, -2f));
		fumes.OnDetected.AddListener(g => smoke.TriggerAlarm());
		keypad.assignedSmokeDetector = smoke;
	}

	/// <summary>
	/// A fresh 5-second clip for each alarm source.
	/// </summary>
	static AudioClip Alarm() => new AudioClip { name = "Alarm", length = 5f };

	/// <summary>The street: the residence's car, the buyer's sell point, the drop-off box, the beeper for timed jobs and the run's pinboard.</summary>
	static void BuildSuburbStreet()
	{
		CarController car = Add<CarController>("Car");
		car.gameObject.AddComponent<NetworkObject>();
		car.gameObject.AddComponent<Rigidbody>();
		// RunSpot(12) is (18, 1.6, 10), so the car stands at (18, 0.6, 3).
		car.transform.position = RunSpot(12) + new Vector3(0f, -1f, -7f); // on the street, facing the buyer's lot ahead
		car.drivetrain = car.gameObject.AddComponent<SCC_Drivetrain>();
		car.carValue = 2000;
		car.fuelLeft = 40f;
		// Matches the house's carPrefs entry.
		car.carSavePref = "010_car";
		car.carToolbox = RunItem("Car toolbox");
		car.exitPositions.Add(Add<RangeSensor>("Exit", car.gameObject));
		car.exitPositions[0].transform.localPosition = new Vector3(-2f, 1f, 0f);
		car.exitPositions[0].Sphere.Radius = 0.5f;
		car.roofSensor = Add<RaySensor>("Roof", car.gameObject);
		car.alarmAlertNPCs = NetworkPrefab("Car alarm noise");
		car.impactPrefab = NetworkPrefab("Car impact"); // the dent's effect where the car hits a wall
		car.carTrunk = Add<CarTrunk>("Trunk", car.gameObject);
		car.carTrunk.carScript = car;
		car.carTrunk.sensor = Add<TriggerSensor>("Trunk space", car.carTrunk.gameObject);
		car.carTrunk.transform.localPosition = new Vector3(0f, 0.95f, 2f); // behind the car, clear of the ground it stands on
		Trigger(car.carTrunk.sensor.gameObject, new Vector3(1.6f, 1f, 1.2f));
		car.carTrunk.sensor.OnDetected.AddListener(g => car.carTrunk.DetectedNewLoot());
		Blanked(car);
		CarTrigger door = Add<CarTrigger>("Driver door", car.gameObject);
		door.carScript = car;
		door.transform.localPosition = new Vector3(0f, 1f, -1f);
		door.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.2f, 0.1f);
		// Turned to face away from the car's front.
		door.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);

		CarSellTrigger buyer = Add<CarSellTrigger>("Car buyer");
		buyer.gameObject.AddComponent<NetworkObject>();
		// RunSpot(13) plus the offset gives (22, 0.6, 13).
		buyer.transform.position = RunSpot(13) + new Vector3(0f, -1f, 3f);
		buyer.sensor = Add<TriggerSensor>("Sell zone", buyer.gameObject);
		buyer.sensor.transform.position = new Vector3(18f, 1f, 12.9f); // the buyer's lot, by the sell point
		Trigger(buyer.sensor.gameObject, new Vector3(4f, 2f, 2f));
		Blanked(buyer);
		Station<CarSellPoint>("Car sell point", 13, new Vector3(0.5f, 0.5f, 0.5f)).carSellTrigger = buyer;

		DropOffBox box = Station<DropOffBox>("Drop-off box", 14, new Vector3(0.8f, 0.8f, 0.8f));
		box.sensor = Add<TriggerSensor>("Inside", box.gameObject);
		Trigger(box.sensor.gameObject, new Vector3(0.8f, 0.8f, 0.8f));
		Add<BoxCollider>("Floor", box.gameObject).size = new Vector3(0.8f, 0.05f, 0.8f);
		// -0.375 is half the box's 0.8 m height less half the floor's 0.05 m, so the floor lies
		// flush with the bottom.
		box.transform.Find("Floor").localPosition = new Vector3(0f, -0.375f, 0f);
		Blanked(box);

		TimedJobsManager timedJobs = Add<TimedJobsManager>("TimedJobsManager");
		timedJobs.gameObject.AddComponent<NetworkObject>();
		timedJobs.jobMarkerPrefab = Blanked(Engine.CreatePrefab("Job marker").AddComponent<ExclamationMarker>()).gameObject;
		TimedJobsActivator beeper = Station<TimedJobsActivator>("Beeper", 15, new Vector3(0.3f, 0.3f, 0.3f));
		beeper.voices.Add(new AudioClip { name = "Boss" });
		Blanked(beeper);

		// RunSpot(16) is (34, 1.6, 10), past the residence's row.
		RunPinboard(RunSpot(16));
	}

	/// <summary>A location's run pinboard: the run info, whose "Return home" countdown can be cancelled, and the map of the location's houses.</summary>
	static void RunPinboard(Vector3 at)
	{
		Pinboard pinboard = Add<Pinboard>("Run pinboard");
		pinboard.gameObject.AddComponent<NetworkObject>();
		pinboard.transform.position = at;
		pinboard.displayOnlyRunInfo = true;
		// Index 1, "Run Info", is the page RunMap builds on.
		foreach (string page in new[] { "Main Page", "Run Info" }) pinboard.allPages.Add(Child(page, pinboard.gameObject));
		pinboard.locationCategoryPages.Add(Child("Houses", pinboard.gameObject));
		pinboard.locationCategoryBGs.Add(Add<Image>("HousesBG", pinboard.gameObject));
		pinboard.runInfoImages.Add(Add<Image>("Image", pinboard.gameObject));
		pinboard.screenMoveTo.Add(Child("View", pinboard.gameObject).transform);
		pinboard.returnCountdownButtons = Child("Return countdown", pinboard.gameObject, false);
		pinboard.returnCancelButton = MenuButton("Cancel", pinboard.returnCountdownButtons, pinboard.CancelReturnCooldown).gameObject;
		RunMap(pinboard);
		Blanked(pinboard);
		MenuButton("Return home", pinboard.runInfoButtons, pinboard.BeginReturnCooldown);
		Usable(pinboard);
	}

	/// <summary>The run info's map page, shown in place of its summary: one map per location, named as its scene, with the number of each house to click for its finds.</summary>
	static void RunMap(Pinboard pinboard)
	{
		pinboard.mainSummaryObj = Child("Summary", pinboard.allPages[1]);
		MenuButton("View map", pinboard.mainSummaryObj, () => pinboard.ViewMap(true));
		pinboard.mapObj = Child("Map", pinboard.allPages[1], false);
		MenuButton("Back", pinboard.mapObj, () => pinboard.ViewMap(false));
		PinboardMap map = pinboard.maps = Add<PinboardMap>("Maps", pinboard.mapObj);
		map.pinboard = pinboard;
		map.refreshInfoLayout = map.gameObject.AddComponent<RefreshLayoutUI>();
		// Each map page is named as its scene.
		foreach (string scene in new[] { Location, Residence })
		{
			GameObject page = Child(scene, map.gameObject);
			map.allMaps.Add(page);
			TextMeshProUGUI house = Add<TextMeshProUGUI>("House " + ResidenceNumber, page);
			house.text = ResidenceNumber;
			MapLocationClick click = house.gameObject.AddComponent<MapLocationClick>();
			click.mapScript = map;
			house.gameObject.AddComponent<Button>().onClick.AddListener(click.Click);
		}
		Blanked(map);
	}

	/// <summary>Where the truck stands on the Suburb's back street; the crew arrives 10 m behind it.</summary>
	public static readonly Vector3 BackStreet = new Vector3(60f, 0f, 0f);

	/// <summary>The Suburb's second way in, the back street, to pick on the hideout's pinboard: the truck and the crew arrive there; the drone and the leaving camera keep their routes.</summary>
	static void BuildSuburbBackStreet(WorldManager wm)
	{
		LocationSpawnPoint front = wm.spawnPoints[0];
		// The back street reuses the front's leaving camera.
		var back = new LocationSpawnPoint { truckSpawnPoint = Child("BackTruckSpawn", wm.gameObject).transform, playerSpawns = ListOf(Child("BackPlayerSpawn", wm.gameObject).transform), lobbyCamPosOnLeave = front.lobbyCamPosOnLeave };
		back.truckSpawnPoint.position = BackStreet;
		// Players arrive at (60, 1, -10), 10 m behind the truck and 1 m up.
		back.playerSpawns[0].position = BackStreet + new Vector3(0f, 1f, -10f);
		wm.spawnPoints.Add(back);
		// The drone delivery system must already exist.
		DroneDeliverySystem drone = Object.FindObjectOfType<DroneDeliverySystem>();
		// Covers the front and back points alike.
		foreach (LocationSpawnPoint point in wm.spawnPoints)
		{
			point.droneSpawn = drone.normalSpawnPosition;
			point.droneFastSpawn = drone.fastDeliverySpawn;
			point.droneDeliveryPoint = drone.deliveryPoint;
			point.leavePoint = drone.leavePoint;
		}
	}

	/// <summary>The Suburb's arrival points on the hideout pinboard's location page: a button each, and a mark that shows the chosen one.</summary>
	static void ArrivalPoints(Pinboard pinboard, Location suburb)
	{
		suburb.canSelectSpawnPoint = true;
		suburb.spawnPointNames = ListOf("front street", "back street");
		suburb.spawnPointImages = ListOf(new Sprite { name = "Suburb arrival points" });
		for (int i = 0; i < suburb.spawnPointNames.Count; i++)
		{
			// A per-iteration copy. Capturing i directly would make every button pass its final
			// value, 2.
			int point = i;
			// Marks go on allPages[2], the location info page.
			TextMeshProUGUI mark = Add<TextMeshProUGUI>("Arrival point " + i, pinboard.allPages[2]);
			mark.text = "X";
			MenuButton(suburb.spawnPointNames[i], mark.gameObject, () => pinboard.SetSpawnPoint(point));
			pinboard.startPointButtons.Add(mark);
		}
	}

	/// <summary>A pinboard's camera, off until the player uses the pinboard by its activator in front of it; the colours of its texts.</summary>
	static PinboardActivator Usable(Pinboard pinboard)
	{
		pinboard.goodTxtColor = pinboard.moneyCol = new Color32(120, 220, 120, 255);
		pinboard.badTxtColor = pinboard.badQuotaCol = new Color32(255, 90, 90, 255);
		pinboard.normalCol = new Color32(255, 255, 255, 255);
		pinboard.cameraObj.tag = "MainCamera";
		pinboard.cameraObj.gameObject.SetActive(false);
		pinboard.controlsCanvas.SetActive(false);
		PinboardActivator activator = Add<PinboardActivator>("PinboardActivator", pinboard.gameObject);
		activator.pinboard = pinboard;
		// A 2 × 1.2 m panel collider in front of the board is what the player uses.
		activator.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 0.1f);
		return activator;
	}
}
