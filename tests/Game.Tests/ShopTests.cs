/*
 * Drives the hideout through the player's own inputs and checks what each shop, machine and piece
 * of furniture does. Helpers here open the hideout (directly or through the menus), stand the
 * player in front of a thing, then press actions or click UI buttons through the event system, so
 * each test goes through the same input path a player would. Most tests share the money they
 * assert on: team money starts at 500, and each purchase is checked as a subtraction from it.
 * Saved values are read back from the ES3 cache, and the restart and travel tests check that state
 * survives a scene change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsaneSystems.Radar;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The hideout's computer and its websites, the arcade machines, the jewellery chain and the wardrobe.</summary>
public class ShopTests : GameTest
{
	/// <summary>Opens the hideout as the game does when it loads it, waits for the local player and, on a first visit, skips the intro.</summary>
	static FPP_Player EnterHideout(bool firstVisit = true)
	{
		// The scene is looked up by name in the build list, so the hideout stays reachable even if
		// scenes are reordered; if the name is missing, IndexOf returns -1 and the load fails.
		Load(Array.IndexOf(GameScenes.Build, "PlayerHideout"));
		Assert.True(Engine.RunUntil(GameScenes.Reached, 600));
		// A return visit must pass false, because the intro only plays on a first visit and
		// skipping it again would wait on something that never comes.
		if (firstVisit) SkipHideoutIntro();
		Engine.RunFrames(90);
		return WorldManager.Instance.localPlayer;
	}

	/// <summary>Starts the program as a player does: the menus bring them to the hideout (a new game, or the saved one).</summary>
	static FPP_Player StartTheGame()
	{
		// Scene 0 is the program's first scene; the menus then carry on by themselves, which can
		// take up to Program.MaxFrames.
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		return WorldManager.Instance.localPlayer;
	}

	/// <summary>Stands the player on the floor a step in front of the thing (on its near side along z), looking at its middle.</summary>
	static void Face(FPP_Player player, Component target)
	{
		// The collider's bounds centre is the aim point, so the target must have a Collider or
		// this throws.
		Vector3 at = target.GetComponent<Collider>().bounds.center;
		// The feet go on the floor at y 0.1, one metre back along z from the centre, so every
		// target is approached from its low-z side.
		player.SetPlayerPosition(new Vector3(at.x, 0.1f, at.z - 1f), Vector3.zero);
		// The pitch is atan2(1.7 - centre height, 1 m) in degrees, taking the eye as 1.7 above the
		// floor; a centre at 0.7 gives atan2(1, 1) = 45, and a positive x angle tilts the camera
		// down. A centre at 1.7 gives 0, straight ahead.
		player.cameraTransform.localRotation = Quaternion.Euler((float)(Math.Atan2(1.7 - at.y, 1.0) * 180.0 / Math.PI), 0f, 0f);
		Engine.RunFrames(5);
		// The result is not asserted, so a target the player cannot reach fails later at the
		// press, not here.
		Engine.RunUntil(() => player.canInteract, 60);
	}

	static void Press(string action, int frames = 1) => PressAction(action, frames);

	/// <summary>The player's left click on the named button under the object, as the event system delivers it.</summary>
	static void Click(Component under, string name) => PointerClick(under.GetComponentsInChildren<Button>(true).First(b => b.name == name).gameObject);

	/// <summary>
	/// Walks up to the single computer and uses it, asserting that it switched on; the caller then
	/// clicks its pages.
	/// </summary>
	static Computer UseComputer(FPP_Player player)
	{
		Computer pc = Computer.Instance;
		Face(player, pc);
		Press("Interact");
		Assert.True(pc.computerActive);
		return pc;
	}

	/// <summary>Waits for the drone's box to fall and break open on the floor, and for the named thing that breaks out of it to fall there too.</summary>
	static T Delivered<T>(string name) where T : Component
	{
		// The first wait covers the drone's flight until its box appears; the second waits until
		// the box breaks open and is gone.
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DropBox>() != null, 600));
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DropBox>() == null, 300));
		// Single requires exactly one spawned copy with that name, so running this twice in one
		// test only works for different names.
		T thing = Object.FindObjectsOfType<T>().Single(t => t.name == name + "(Clone)");
		// The extra frames let the item settle after falling out of the box.
		Engine.RunFrames(60);
		return thing;
	}

	/// <summary>A short press on furniture uses it (a long one would carry it).</summary>
	static void Use(FPP_Player player, Component furniture)
	{
		Face(player, furniture);
		Press("Interact");
	}

	/// <summary>Picks up the named thing lying in the hideout; it comes into the hand.</summary>
	static ItemSlot PickUp(FPP_Player player, string name)
	{
		Face(player, Object.FindObjectsOfType<Pickupable>().First(p => p.name == name));
		Press("Interact");
		// The frames cover the pickup into the hand; the slot returned is the one the inventory
		// currently selects.
		Engine.RunFrames(50);
		return player.inventory.itemSlots[player.inventory.currentItemIndex];
	}

	static void OpenOrClose(FPP_Player player, Openable lid)
	{
		Face(player, lid);
		Press("Interact");
		Engine.RunFrames(60);
	}

	/// <summary>
	/// Only activeSelf is checked, so a part whose parent is hidden still counts as shown.
	/// </summary>
	static string[] Shown(IEnumerable<Component> parts) => parts.Where(p => p.gameObject.activeSelf).Select(p => p.name).ToArray();

	/// <summary>
	/// Lets GameObject arrays use the same check through their transforms.
	/// </summary>
	static string[] Shown(IEnumerable<GameObject> parts) => Shown(parts.Select(p => p.transform));

	[Fact]
	public void TheComputerZoomsOntoItsScreensAndGivesThePlayerBackOnEscape()
	{
		FPP_Player player = EnterHideout();
		Computer pc = UseComputer(player);
		Assert.True(pc.beingUsed);
		Assert.False(player.cameraObject.activeSelf);
		Engine.RunFrames(60);
		// Within 60 frames the computer's camera has moved to screen position 1 (within 5 cm),
		// where the stats clicker is active.
		Assert.True(Vector3.Distance(pc.cameraObj.transform.position, pc.screenMoveTo[1].position) < 0.05f);
		Assert.True(pc.statsClicker.activeSelf);
		// Switching screens advances currentMoveTo to 2, which swaps the stats clicker for the
		// main one.
		Press("Next camera");
		Assert.Equal(2, pc.currentMoveTo);
		Assert.True(pc.mainClicker.activeSelf);
		Assert.False(pc.statsClicker.activeSelf);
		Click(pc, "Store");
		Assert.True(pc.pages[1].activeSelf);
		Assert.False(pc.pages[0].activeSelf);
		// Escape turns the computer off at once and resets it to page 0; the player's own camera
		// only returns after the zoom back, hence the 40 frames.
		Press("Escape");
		Assert.False(pc.computerActive);
		Assert.True(pc.pages[0].activeSelf);
		Engine.RunFrames(40);
		Assert.True(player.cameraObject.activeSelf);
		Assert.False(pc.cameraObj.gameObject.activeSelf);
		Assert.False(pc.beingUsed);
	}

	[Fact]
	public void AnOrderIsPaidWithItsFastDeliveryLowersTheStockAndComesByDroneInABoxThatBreaksOpen()
	{
		FPP_Player player = EnterHideout();
		WorldManager wm = WorldManager.Instance;
		Computer pc = UseComputer(player);
		Click(pc, "Store");
		ComputerStore store = pc.GetComponentInChildren<ComputerStore>();
		Click(store, "Lockpick");
		Click(store, "Add to cart");
		Click(store, "Add to cart");
		Click(store, "Checkout");
		// Two lockpicks make 240, so one costs 120; ticking fast delivery adds 20 for 260, and 500
		// - 260 leaves 240 team money.
		Assert.Equal(240, store.cartValue);
		PointerClick(store.fastDeliveryToggle.gameObject);
		Assert.Equal(260, store.cartValue);
		Assert.Equal("total: ₡260", store.totalCostTxt.text);
		Click(store, "Order");
		Assert.Equal(500 - 260, wm.sharedMoney);
		DroneDeliverySystem delivery = Object.FindObjectOfType<DroneDeliverySystem>();
		// Fast delivery brings the drone in at the fast spawn point, checked right after the
		// order, before it has moved far.
		Assert.True(Vector3.Distance(delivery.fastDeliverySpawn.position, Object.FindObjectOfType<DeliveryDrone>().transform.position) < 1f);
		// Ordering two leaves 3 in stock, and the same count is written to the save cache under
		// the item's name.
		Assert.Equal(3, store.shopButtons[0].amountInStock);
		Assert.Equal(3, ES3.Load("Lockpick_stockAmount", 0, new ES3Settings(ES3.Location.Cache)));
		Assert.True(store.thanksOrderPage.activeSelf);
		Assert.Empty(store.itemsInCart);

		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DropBox>() != null, 600));
		// While the box is still closed, no lockpick exists in the world yet.
		Assert.DoesNotContain(Object.FindObjectsOfType<Pickupable>(), p => p.assignedItem.itemName == "Lockpick");
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DropBox>() == null, 300));
		Engine.RunFrames(60);
		Pickupable[] picks = Object.FindObjectsOfType<Pickupable>().Where(p => p.assignedItem.itemName == "Lockpick").ToArray();
		Assert.Equal(2, picks.Length);
		// they broke out above the box and fell to rest on the floor (or on each other)
		Assert.All(picks, p => Assert.True(p.GetComponent<Rigidbody>().IsSleeping() && p.transform.position.y < 0.8f));
		// The drone leaves on its own after the drop, within 900 frames.
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DeliveryDrone>() == null, 900));
	}

	/// <summary>Orders the named furniture on the computer's furniture website and leaves the computer.</summary>
	static void OrderFurniture(FPP_Player player, string name)
	{
		Computer pc = UseComputer(player);
		Click(pc, "Furniture");
		FurnitureWebsite site = pc.GetComponentInChildren<FurnitureWebsite>();
		Click(site, name);
		Click(site, "Order");
		Assert.True(site.thankYouPage.activeSelf);
		Press("Escape");
	}

	[Fact]
	public void FurnitureIsDeliveredPlacedAndBackAfterARestartWithItsBonusesAndAReceiverByTheComputerShowsItemsOnTheRadar()
	{
		// This test goes through the menus, not a direct load, so that the restart later reloads
		// the same save.
		FPP_Player player = StartTheGame();
		SkipHideoutIntro();
		Engine.RunFrames(90);
		WeaponManager hands = player.weaponManager;
		OrderFurniture(player, "Military receiver");
		// The receiver costs 350 of the 500.
		Assert.Equal(500 - 350, WorldManager.Instance.sharedMoney);
		FurnitureObject receiver = Delivered<FurnitureObject>("Military receiver");
		Assert.Equal("Furniture", receiver.tag);
		Engine.RunFrames(40);
		Face(player, receiver);
		// Holding Interact for 90 frames is a long press, which picks the furniture up; the placed
		// object is destroyed and a shadow follows the player instead.
		Press("Interact", 90);
		Assert.True(hands.furnitureMode);
		Assert.True(receiver == null);
		// The position and identity rotation put the carried furniture where the later radar check
		// expects it near the computer.
		player.SetPlayerPosition(new Vector3(-15f, 0.1f, 4f), Vector3.zero); // carried beside the computer
		player.cameraTransform.localRotation = Quaternion.identity;
		Engine.RunFrames(5);
		// Holding the rotate button for 30 frames turns the shadow, so the yaw checked next must
		// no longer be zero.
		ReInput.SetButton("Rotate furniture left", true);
		Engine.RunFrames(30);
		ReInput.SetButton("Rotate furniture left", false);
		Engine.Frame();
		FurnitureShadow shadow = hands.furnitureShadow;
		Assert.True(shadow.gameObject.activeSelf);
		Assert.NotEqual(0f, shadow.extraEulerAngles.y);
		// The shadow's pose is recorded before placing, because placing destroys the shadow; after
		// the restart the receiver must stand exactly here.
		Vector3 spot = shadow.transform.position;
		Quaternion turn = shadow.transform.rotation;
		Press("Interact");
		Assert.False(hands.furnitureMode);
		Assert.True(shadow == null);
		Engine.RunFrames(40);
		OrderFurniture(player, "Weight bench");
		// The weight bench costs the remaining 150, leaving 0.
		Assert.Equal(0, WorldManager.Instance.sharedMoney);
		Vector3 benchSpot = Delivered<FurnitureObject>("Weight bench").transform.position;
		// The bench's bonus does not change stamina during this session; only after the restart
		// does it read 115.
		Assert.Equal(100f, player.maxStamina);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DeliveryDrone>() == null, 900)); // no quitting while the drone is about
		Assert.True(GameScenes.QuitToMenu());
		// Resetting the engine and registering the scenes again gives a fresh start that only has
		// the save to go on.
		Engine.Reset();
		GameScenes.Register();
		player = StartTheGame();
		Engine.RunFrames(120);
		// Spawned furniture carries the "(Clone)" suffix; sorting by name makes the receiver index
		// 0 and the bench index 1.
		FurnitureObject[] placed = Object.FindObjectsOfType<FurnitureObject>().Where(f => f.name.EndsWith("(Clone)")).OrderBy(f => f.name).ToArray();
		Assert.Equal(new[] { "Military receiver(Clone)", "Weight bench(Clone)" }, placed.Select(f => f.name));
		Assert.Equal((spot, turn), (placed[0].transform.position, placed[0].transform.rotation));
		Assert.Equal(benchSpot, placed[1].transform.position);
		Assert.Equal(115f, player.maxStamina);
		// After the restart the inventory has 6 slots, checked along with the stamina.
		Assert.Equal(6, player.inventory.itemSlots.Count);

		Radar radar = Radar.Instance;
		// With the receiver placed near the computer, the radar reports a receiver nearby and
		// shows its upgrade UI.
		Assert.True(radar.receiverIsNearby);
		Assert.True(radar.upgradeInstalledUI.activeSelf);
		Computer pc = UseComputer(player);
		PlayerStats stats = pc.GetComponentInChildren<PlayerStats>();
		// One of two bonuses is active, and the single bonus entry is named Police radio.
		Assert.Equal("(1/2)", stats.bonusesCountTxt.text);
		Assert.Equal("Police radio", Assert.Single(stats.bonusSpawns).GetComponent<BonusUI>().bonusNameTxt.text);
		Pickupable ring = Object.FindObjectsOfType<Pickupable>().First(p => p.name == "Gold ring");
		IconHintData[] icons = radar.GetComponentsInChildren<IconHintData>();
		// The radar lists exactly two objects, the gold ring and the player, compared by name
		// order because the order of the icons is not fixed.
		Assert.Equal(new[] { ring.gameObject, player.gameObject }.OrderBy(g => g.name), icons.Select(i => i.selfRadarObject.gameObject).OrderBy(g => g.name));
		IconHintData icon = icons.Single(i => i.selfRadarObject.gameObject == ring.gameObject);
		// A left click on the ring's icon places a marker at the ring and adds one selection
		// image; a right click removes both.
		PointerClick(icon.gameObject);
		Assert.Equal(ring.transform.position, GameObject.Find("RadarMarker(Clone)").transform.position);
		Assert.Single(radar.selectedUIRoot.GetComponentsInChildren<Image>());
		PointerClick(icon.gameObject, PointerEventData.InputButton.Right);
		Assert.Null(GameObject.Find("RadarMarker(Clone)"));
		Assert.Empty(radar.selectedUIRoot.GetComponentsInChildren<Image>());
	}

	/// <summary>The host uses the pinboard, clicks the Suburb and starts the job; the location loads.</summary>
	static FPP_Player TravelToSuburb(FPP_Player player)
	{
		UsePinboard(player);
		// The pinboard button carries the location's name from GameScenes.Location.
		Click(Pinboard.Instance, GameScenes.Location);
		Click(Pinboard.Instance.summaryButtons.transform, "Start job");
		// The location is ready only once it is active, the local player exists and the world
		// manager says it is ready to play; up to 3000 frames are allowed for the load.
		Assert.True(Engine.RunUntil(() => ActiveScene == GameScenes.Location && WorldManager.Instance.localPlayer != null && WorldManager.Instance.isReadyToPlay(), 3000));
		Engine.RunFrames(60);
		return WorldManager.Instance.localPlayer;
	}

	/// <summary>The host uses the run's pinboard and clicks to go home; the summary passes and the hideout loads.</summary>
	static FPP_Player ReturnHome(FPP_Player player)
	{
		UsePinboard(player);
		Click(Pinboard.Instance.runInfoButtons.transform, "Return home");
		// Coming home passes the run summary first, so the wait is on the hideout scene being
		// active and reached.
		Assert.True(Engine.RunUntil(() => ActiveScene == "PlayerHideout" && GameScenes.Reached(), 2000));
		Engine.RunFrames(90);
		return WorldManager.Instance.localPlayer;
	}

	/// <summary>The player walks up to the scene's pinboard and uses it.</summary>
	static void UsePinboard(FPP_Player player)
	{
		Face(player, Pinboard.Instance.GetComponentInChildren<PinboardActivator>());
		Press("Interact");
		Assert.True(Pinboard.Instance.pinboardActive);
	}

	[Fact]
	public void TipsAreBoughtForAResidenceAndItsCompletionIsClaimedOnceItsLootIsTaken()
	{
		FPP_Player player = EnterHideout();
		WorldManager wm = WorldManager.Instance;
		Computer pc = UseComputer(player);
		Click(pc, "Tips");
		TipsRoutines tips = pc.GetComponentInChildren<TipsRoutines>();
		// The location page lists exactly these two residences, in this order.
		Assert.Equal(new[] { "Dave's", "Baker's house" }, tips.locationPages[0].GetComponentsInChildren<PosessionButtonUI>().Select(b => b.name));
		Click(tips, "Baker's house");
		Posession residence = tips.currentPosession;
		// The residence number 021 prefixes its save keys, as in 021_cake_stand below.
		Assert.Equal("021", residence.posessionNumber);
		Assert.False(tips.claimRewards.activeSelf);
		TipInstance routine = tips.spawnedTips[0];
		Assert.True(routine.lockedObj.activeSelf);
		Assert.Equal("₡100", routine.costTxt.text);
		// The first tip costs 100 (500 to 400) and unlocks the NPC routine; the second costs 50
		// (to 350) and unlocks hints.
		Click(routine, "Buy");
		Assert.True(residence.unlockedNPCBehaviours);
		Assert.Equal(400, wm.sharedMoney);
		Assert.Equal("The baker sleeps from ten to five", tips.spawnedTips[0].unlockedTipTxt.text);
		Click(tips.spawnedTips[1], "Buy");
		Assert.True(residence.unlockedHints);
		Assert.Equal(350, wm.sharedMoney);
		// After both purchases, three tip texts are shown.
		Assert.Equal(new[] { "The baker sleeps from ten to five", "The back door is never locked", "The safe code is under the mat" }, tips.spawnedTips.Select(t => t.unlockedTipTxt.text));

		// left from the residence's page, the site opens on its tabs; the location's tab shows its list again
		Press("Escape");
		Engine.RunFrames(60);
		UseComputer(player);
		Click(pc, "Tips");
		// Reopened, the tips site shows neither the locations page nor a selected residence until
		// a tab is clicked.
		Assert.False(tips.locationsPage.activeSelf || tips.selectedPage.activeSelf);
		Click(tips, GameScenes.Location);
		Assert.True(tips.locationsPage.activeSelf && tips.locationPages[0].activeSelf);
		Press("Escape");
		Engine.RunFrames(60);

		player = TravelToSuburb(player);
		PickUp(player, "Cake stand");
		// Taking the cake stand records a key made from the residence number and the item, which
		// the claim later depends on.
		Assert.Contains("021_cake_stand", WorldManager.Instance.pickedItemPrefsToReset);
		player = ReturnHome(player);
		// The world manager is fetched again because the hideout has reloaded.
		wm = WorldManager.Instance;
		pc = UseComputer(player);
		Click(pc, "Tips");
		tips = pc.GetComponentInChildren<TipsRoutines>();
		Click(tips, "Baker's house");
		// With the loot taken, the residence offers its claim.
		Assert.True(tips.claimRewards.activeSelf);
		int quota = wm.quotaManager.currentQuota;
		Click(tips, "Claim");
		Assert.True(tips.currentPosession.rewardsClaimed);
		// Claiming adds 500 to the current quota and gives 10 XP, then swaps the claim button for
		// the claimed marker.
		Assert.Equal(quota + 500, wm.quotaManager.currentQuota);
		Assert.Equal(10, player.skillManager.currentExperience);
		Assert.True(tips.rewardsClaimed.activeSelf);
		Assert.False(tips.claimRewards.activeSelf);
	}

	[Fact]
	public void TheStatsScreenShowsThePlayersLevelMoneyQuotaAndCompletedResidences()
	{
		FPP_Player player = EnterHideout();
		WorldManager wm = WorldManager.Instance;
		// 30 XP gives level 2 with 5 toward 75 and one skill point, so the first level took 25;
		// 500 + 250 shows as 750.
		player.skillManager.ReceiveXP(30);
		wm.RPC_AddMoney(250);
		// One frame lets the stats texts update before the computer is opened.
		Engine.Frame();
		Computer pc = UseComputer(player);
		PlayerStats stats = pc.GetComponentInChildren<PlayerStats>();
		Assert.Equal("player level: 2", stats.levelTxt.text);
		Assert.Equal("experience: 5/75", stats.xpTxt.text);
		Assert.Equal("skill points: 1", stats.skillPointsTxt.text);
		Assert.Equal("team money: ₡750", stats.moneyTxt.text);
		Assert.Equal("$" + wm.quotaManager.currentQuota + "/" + wm.quotaManager.requiredQuota, stats.quotaTxt.text);
		Assert.Equal("days left " + wm.quotaManager.daysRemaining, stats.daysTxt.text);
		Assert.Equal(player.nickname, stats.nickTxt.text);
		// The number of residences is counted from objects tagged PosessionScript, so the expected
		// total follows the scene.
		int residences = GameObject.FindGameObjectsWithTag("PosessionScript").Length;
		Assert.Equal("completed locations: 0/" + residences, stats.completedLocationsTxt.text);
		Assert.Equal("(0/2)", stats.bonusesCountTxt.text);
	}

	[Fact]
	public void TheSpyCameraPageCyclesTheFeedsOfThePlacedCameras()
	{
		FPP_Player player = EnterHideout();
		Computer pc = UseComputer(player);
		Click(pc, "Store");
		ComputerStore store = pc.GetComponentInChildren<ComputerStore>();
		Click(store, "Spy camera");
		Click(store, "Add to cart");
		Click(store, "Add to cart");
		Click(store, "Checkout");
		Click(store, "Order");
		Press("Escape");
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DropBox>() != null, 600));
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<DropBox>() == null, 300));
		Engine.RunFrames(60);
		// Both ordered cameras count as placed cameras while lying on the floor.
		SpyCamera[] cams = Object.FindObjectsOfType<SpyCamera>(); // the two delivered, lying where the box broke open
		Assert.Equal(2, cams.Length);
		UseComputer(player);
		Click(pc, "Cameras");
		SpyCameraManager feeds = pc.GetComponentInChildren<SpyCameraManager>();
		Assert.Equal("CAM 1", feeds.currentCamTxt.text);
		// The feed starts on CAM 1 with a loading screen and no previous button; the view shows
		// after up to 80 frames.
		Assert.True(feeds.loadingFeedObj.activeSelf);
		Assert.False(feeds.prevCamButton.activeSelf);
		Engine.RunFrames(80);
		Assert.True(feeds.camViewObj.activeSelf);
		Assert.False(feeds.loadingFeedObj.activeSelf);
		// Exactly one camera renders at a time; Next switches to CAM 2, turns the first off and
		// hides Next, since CAM 2 is the last.
		Assert.Equal(1, cams.Count(c => c.cameraObj.activeSelf));
		GameObject first = cams.First(c => c.cameraObj.activeSelf).cameraObj;
		Click(feeds, "Next");
		Assert.Equal("CAM 2", feeds.currentCamTxt.text);
		Assert.False(first.activeSelf);
		Assert.Equal(1, cams.Count(c => c.cameraObj.activeSelf));
		Assert.False(feeds.nextCamButton.activeSelf);
		Press("Escape");
		// Leaving the computer turns every camera off.
		Assert.All(cams, c => Assert.False(c.cameraObj.activeSelf));
	}

	[Fact]
	public void TheSlotMachineTakesFiftyCreditsSpinsAndPaysWhatTheReelsShow()
	{
		FPP_Player player = EnterHideout();
		WorldManager wm = WorldManager.Instance;
		SlotMachine machine = Object.FindObjectOfType<SlotMachine>();
		int before = wm.sharedMoney;
		Face(player, machine);
		UnityEngine.Random.InitState(12); // a lucky pull: the machine's draw lines its reels up
		Press("Interact");
		Assert.True(machine.checkWin);
		// One pull takes a use, leaving 19, and saves that count straight away.
		Assert.Equal(19, machine.remainingUses);
		Assert.Equal(19, ES3.Load("SlotMachineUses", 0, new ES3Settings(ES3.Location.Cache)));
		Assert.True(Engine.RunUntil(() => !machine.checkWin, 1200));
		Engine.Frame();
		// Distinct over each reel's last sprite, with Assert.Single, requires all reels to show
		// the same symbol.
		int[] shown = machine.slots.Select(reel => reel.spriteIndexes.Last()).Distinct().ToArray();
		// The symbol index selects the prize: 0 pays 1000, 1 and 3 pay 250, 2 pays 500; money
		// moves by prize - 50, which is also the machine's profit.
		int prize = new[] { 1000, 250, 500, 250 }[Assert.Single(shown)];
		Assert.Equal(before - 50 + prize, wm.sharedMoney);
		Assert.Equal(prize - 50, machine.profit);
	}

	[Fact]
	public void TheLuckyWheelSpinsOnceADayAndPaysTheFieldItStopsOn()
	{
		FPP_Player player = EnterHideout();
		WorldManager wm = WorldManager.Instance;
		LuckySpinMachine wheel = Object.FindObjectOfType<LuckySpinMachine>();
		int before = wm.sharedMoney;
		Use(player, wheel);
		Assert.True(wheel.spinning);
		// The daily use drops to 0 as soon as the spin starts; the default of 1 makes a missing
		// key fail the check.
		Assert.Equal(0, ES3.Load("SpinMachineUses", 1, new ES3Settings(ES3.Location.Cache)));
		Assert.True(Engine.RunUntil(() => !wheel.spinning, 1200));
		Engine.Frame();
		// The field the wheel stops on is the nearest hit of the wheel's ray sensor.
		LuckySpinWinTrigger won = wheel.raySensor.GetNearestDetection().GetComponent<LuckySpinWinTrigger>();
		// A field pays its reward in credits or in XP according to its flags, and 0 in the kind it
		// does not pay.
		Assert.Equal(before + (won.creditReward ? won.reward : 0), wm.sharedMoney);
		Assert.Equal(won.xpReward ? won.reward : 0, player.skillManager.currentExperience);
		Engine.RunFrames(20);
		int after = wm.sharedMoney;
		// A second use the same day does not spin and pays nothing.
		Use(player, wheel);
		Assert.False(wheel.spinning);
		Assert.Equal(after, wm.sharedMoney);
	}

	[Fact]
	public void AGiftVoucherInsertedInTheMachineGivesARandomPrizeAndAnAbilityVoucherARandomAbility()
	{
		FPP_Player player = EnterHideout();
		Face(player, Object.FindObjectsOfType<Pickupable>().First(p => p.name == "Gift voucher"));
		Press("Interact");
		Engine.RunFrames(50);
		ItemSlot hand = player.inventory.itemSlots[player.inventory.currentItemIndex];
		Assert.True(hand.assignedItem.isVoucher);
		VoucherMachine machine = Object.FindObjectOfType<VoucherMachine>();
		Use(player, machine);
		// Using the machine with a voucher in hand empties the hand slot and blocks the machine
		// while it shows the randomizing page.
		Assert.Null(hand.assignedItem);
		Assert.True(machine.blocked);
		Assert.True(machine.randomizingPage.activeSelf);
		Engine.RunFrames(200);
		Assert.True(machine.winPage.activeSelf);
		// The prize is the only "(Clone)" pickable, and it must be one of the machine's random
		// rewards.
		Pickupable prize = Object.FindObjectsOfType<Pickupable>().Single(p => p.name.EndsWith("(Clone)"));
		Assert.Contains(machine.randomRewards, r => r.GetComponent<Pickupable>().assignedItem == prize.assignedItem);
		Assert.Equal(prize.assignedItem.itemName, machine.whatWonTxt.text);
		// it drops out of the machine to the floor at the player's feet
		Bounds lies = prize.GetComponent<Collider>().bounds;
		// The prize rests with its bottom at 0.1 and within half a metre of the win spawn point
		// horizontally.
		Assert.Equal(0.1f, lies.min.y, 3);
		Assert.True(Vector3.Distance(machine.winSpawnPos.position, new Vector3(lies.center.x, machine.winSpawnPos.position.y, lies.center.z)) < 0.5f);
		// After another 250 frames the machine returns to its main page and is unblocked.
		Engine.RunFrames(250);
		Assert.True(machine.mainPage.activeSelf);
		Assert.False(machine.blocked);

		hand = PickUp(player, "Ability voucher");
		Use(player, machine);
		Assert.Null(hand.assignedItem);
		// An ability voucher unlocks exactly one ability, whose name is shown and also announced.
		SpecialAbility learned = Assert.Single(player.abilitiesManager.abilities, a => a.isUnlocked);
		Assert.True(machine.winPage.activeSelf);
		Assert.Equal(player.abilitiesManager.GetAbilityName(learned.abilityID), machine.whatWonTxt.text);
		Assert.True(Told("new ability unlocked: " + machine.whatWonTxt.text));
	}

	[Fact]
	public void AFakeIsVerifiedAtTheBenchAndSoldInTheChest()
	{
		FPP_Player player = EnterHideout();
		WorldManager wm = WorldManager.Instance;
		Pickupable lying = Object.FindObjectsOfType<Pickupable>().First(p => p.name == "silver bracelet");
		Jewelry looks = lying.GetComponent<Jewelry>();
		// Before verification, a fake is drawn with its fake material.
		Assert.Same(looks.fakeMat, lying.GetComponentInChildren<MeshRenderer>().sharedMaterials[0]);
		ItemSlot book = PickUp(player, "jewelerSkill book");
		// The XP lets the player learn the skill from the book; using the book consumes it.
		player.skillManager.ReceiveXP(30);
		Press("Use");
		Assert.True(player.skillManager.CheckIfSkillLearned("jewelerSkill"));
		Assert.Null(book.assignedItem);
		Assert.True(Engine.RunUntil(player.CheckIfCanInteract, 120));
		ItemSlot hand = PickUp(player, "silver bracelet");
		// A picked-up fake carries the property "fake" until it is verified.
		Assert.Equal(new[] { "fake" }, hand.customPropertyPerItem);

		Use(player, Object.FindObjectOfType<JewelryTable>());
		JewelryMinigame check = Object.FindObjectOfType<JewelryMinigame>();
		Assert.True(player.minigameActive);
		// The minigame has 9 buttons, and clicking only the jewels verifies the piece.
		Assert.Equal(9, check.buttonList.Count);
		foreach (JewelClickable jewel in check.buttonList.Where(b => b.isJewel).ToList()) Click(jewel, jewel.name);
		Assert.Equal(new[] { "fakeverified" }, hand.customPropertyPerItem);
		Assert.Equal(1, wm.inspectedJewelry);
		Engine.RunFrames(80);
		// The minigame closes by itself within 80 frames.
		Assert.True(check == null);
		Assert.False(player.minigameActive);
		Use(player, Object.FindObjectOfType<JewelryTable>());
		Assert.Null(Object.FindObjectOfType<JewelryMinigame>());
		// A second use on a verified piece refuses with a message instead of starting the
		// minigame.
		Assert.True(Told("jewelry already verified"));

		JewelryDisposalChest chest = Object.FindObjectOfType<JewelryDisposalChest>();
		OpenOrClose(player, chest.openable);
		Assert.True(chest.openable.isOpen);
		// Facing the chest's floor makes the drop land inside the open chest.
		Face(player, chest.transform.Find("Floor"));
		Press("Drop");
		Assert.Null(hand.assignedItem);
		Pickupable dropped = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "silver bracelet");
		int quota = wm.quotaManager.currentQuota;
		// Closing the chest sells what is inside: the quota rises by 300 / 3 = 100 and the
		// bracelet is destroyed.
		OpenOrClose(player, chest.openable);
		Engine.RunFrames(30);
		Assert.Equal(quota + 300 / 3, wm.quotaManager.currentQuota);
		Assert.True(dropped == null);
	}

	[Fact]
	public void ThreeGoldPiecesSmeltIntoAGoldBarOnceTheFurnaceIsShut()
	{
		FPP_Player player = EnterHideout();
		JewelryFurnace furnace = Object.FindObjectOfType<JewelryFurnace>();
		Pickupable[] gold = Object.FindObjectsOfType<Pickupable>().Where(p => p.name == "gold necklace").ToArray();
		// Opening then shutting the door starts the smelting, with smoke playing.
		OpenOrClose(player, furnace.door);
		OpenOrClose(player, furnace.door);
		Assert.True(furnace.working);
		Assert.True(furnace.smokeVfx.isPlaying);
		Assert.True(Engine.RunUntil(() => !furnace.working, 11 * 60));
		Engine.Frame();
		// Every gold piece is consumed and exactly one gold bar appears, which is counted in
		// smeltedGoldBars.
		Assert.All(gold, piece => Assert.True(piece == null));
		Assert.Single(Object.FindObjectsOfType<Pickupable>(), p => p.assignedItem.itemName == "gold bar");
		Assert.Equal(1, WorldManager.Instance.smeltedGoldBars);
	}

	[Fact]
	public void TheWardrobeChangesThePlayersLookAndGlovesAndTheyStaySavedForTheNextVisit()
	{
		FPP_Player player = EnterHideout();
		Use(player, Object.FindObjectOfType<ClothCloset>());
		CustomizeAppearance wardrobe = Object.FindObjectOfType<CustomizeAppearance>();
		Assert.True(player.minigameActive);
		Assert.Equal(new[] { "Head bald" }, Shown(wardrobe.heads));
		// The wardrobe and the player model change together, so each click is checked on both.
		Click(wardrobe, "Head +");
		Assert.Equal(new[] { "Head beard" }, Shown(wardrobe.heads));
		Assert.Equal(new[] { "Head beard" }, Shown(player.characterCustomization.heads));
		Click(wardrobe, "Gloves +");
		// The gloves buttons switch the preview to the gloves and hide the character; the torso
		// buttons bring the character back.
		Assert.True(wardrobe.glovesObj.activeSelf);
		Assert.False(wardrobe.characterObj.activeSelf);
		Click(wardrobe, "Gloves -");
		Assert.Equal(new[] { "Gloves latex" }, Shown(player.glovesCustomization.glovesRenderers));
		Click(wardrobe, "Torso +");
		Assert.True(wardrobe.characterObj.activeSelf);
		Assert.Equal(new[] { "Torso hoodie" }, Shown(wardrobe.torsos));
		// A second click goes from hoodie to suit, the torso that must be saved.
		Click(wardrobe, "Torso +");
		Quaternion facing = wardrobe.characterObj.transform.rotation;
		// Ten frames on the right stick turn the preview model.
		ReInput.SetAxis("Right Joystick X", 1f);
		Engine.RunFrames(10);
		ReInput.SetAxis("Right Joystick X", 0f);
		Assert.NotEqual(facing, wardrobe.characterObj.transform.rotation);
		Press("Escape");
		// Escape destroys the wardrobe; the minigame flag clears a few frames later.
		Assert.True(wardrobe == null);
		Engine.RunFrames(20);
		Assert.False(player.minigameActive);

		// Reloading the hideout, without the intro, must bring back the head, torso and gloves
		// chosen here.
		player = EnterHideout(firstVisit: false);
		Assert.Equal(new[] { "Head beard" }, Shown(player.characterCustomization.heads));
		Assert.Equal(new[] { "Torso suit" }, Shown(player.characterCustomization.torsos));
		Assert.Equal(new[] { "Gloves latex" }, Shown(player.glovesCustomization.glovesRenderers));
	}

	[Fact]
	public void TheCustomizationWebsiteSetsStylesIconTruckPaintAndToolSkinsWithToolsLockedByLevel()
	{
		FPP_Player player = EnterHideout();
		Computer pc = UseComputer(player);
		Click(pc, "Customization");
		CustomizationWebsite site = pc.GetComponentInChildren<CustomizationWebsite>();
		Click(site, "Tools");
		Assert.True(site.pages[0].activeSelf);
		Click(site, "Looks");
		Click(site, "Walk +");
		Click(site, "Run +");
		Click(site, "Icon +");
		// After one click each, walk and run are 1 and the icon is 0, shown as sprite 0.
		Assert.Equal((1, 1, 0), (player.walkAnimType, player.runAnimType, player.vipIcon));
		Assert.Equal("walk sneaky", site.walkAnimTxt.text);
		Assert.Equal("<sprite=0>", site.currentIconTxt.text);

		Click(site, "Back");
		Assert.True(site.pages[0].activeSelf);
		Click(site, "Truck");
		TruckCustomization truck = site.truckCustomizationManager;
		PointerClick(site.customColorToggle.gameObject);
		(site.r_slider.value, site.g_slider.value, site.b_slider.value) = (200f, 20f, 40f);
		Click(site, "Apply colour");
		Assert.All(truck.truckRenderers, body => Assert.Same(truck.customMat, body.sharedMaterial));
		// The custom colour keeps the slider values with an alpha of 100.
		Assert.Equal(new Color32(200, 20, 40, 100), (Color32)truck.customMat.color);
		Click(site, "Sticker +");
		Engine.Frame();
		Assert.True(truck.leftStickerRenderer.enabled);
		Assert.Same(truck.allStickers[0].material, truck.leftStickerRenderer.sharedMaterial);
		var saved = new ES3Settings(ES3.Location.Cache);
		Assert.True(ES3.Load("IsCustomColor", false, saved));
		// The custom colour flag and sticker index 0 are saved to the cache.
		Assert.Equal(0, ES3.Load("LeftSticker", -1, saved));

		// The XP lifts the player to the level that unlocks the crowbar's skins, and reopening the
		// computer shows them.
		player.skillManager.ReceiveXP(30);
		Press("Escape");
		Engine.RunFrames(60);
		UseComputer(player);
		Click(pc, "Customization");
		Click(site, "Tools");
		Click(site, "Crowbar");
		Click(site, "Skin +");
		Engine.RunFrames(40);
		ToolCustomization skin = player.GetComponentInChildren<ToolCustomization>(true);
		Assert.Equal(1, ES3.Load("CrowbarSkin", 0, saved));
		// Skin index 1 shows as "2/3", a one-based position out of three.
		Assert.Equal("2/3", site.toolIndexTxt.text);
		Assert.Same(skin.materials[1], skin.renderers[0].GetComponent<MeshRenderer>().sharedMaterial);
	}

	[Fact]
	public void ADlcThroneAndWebsiteStayLockedUntilTheDlcIsOwned()
	{
		FPP_Player player = StartTheGame();
		SkipHideoutIntro();
		Engine.RunFrames(90);
		Computer pc = UseComputer(player);
		WebsiteButton club = pc.GetComponentsInChildren<WebsiteButton>().Single(b => b.name == "Collector's club");
		Assert.True(club.lockedObj.activeSelf);
		Click(pc, "Collector's club");
		// A locked website does not open; its page stays hidden.
		Assert.False(pc.pages.Last().activeSelf);
		Click(pc, "Furniture");
		FurnitureWebsite site = pc.GetComponentInChildren<FurnitureWebsite>();
		FurnitureButton throne = site.GetComponentsInChildren<FurnitureButton>().Single(b => b.name == "Golden throne");
		Assert.True(throne.lockedObj.activeSelf);
		Click(site, "Golden throne");
		Assert.False(site.selectedPage.activeSelf);

		// Marking the DLC installed only shows once the computer is reopened.
		Steamworks.SteamApps.SetDlcInstalled(new Steamworks.AppId_t(GameScenes.ShopDlc), true);
		Press("Escape");
		Engine.RunFrames(60);
		UseComputer(player);
		Click(pc, "Furniture");
		Assert.False(throne.lockedObj.activeSelf);
		Click(site, "Golden throne");
		Assert.True(site.selectedPage.activeSelf);
	}

	[Fact]
	public void WhatThePlayerCannotPayForIsRefused()
	{
		FPP_Player player = EnterHideout();
		WorldManager wm = WorldManager.Instance;
		Computer pc = UseComputer(player);
		Click(pc, "Store");
		ComputerStore store = pc.GetComponentInChildren<ComputerStore>();
		Click(store, "Crowbar");
		Click(store, "Add to cart");
		// After the crowbar is added, its add button hides, so a second click adds nothing and the
		// cart holds one.
		Assert.False(store.addToCartButton.activeSelf);
		Click(store, "Add to cart");
		Assert.Single(store.itemsInCart);
		Click(store, "Checkout");
		Click(store.spawnedCartItems[0], "Remove");
		Assert.Empty(store.itemsInCart);
		// Removing the last item empties the cart and returns to the main page.
		Assert.True(store.mainPage.activeSelf);

		// Taking away 480 leaves 20, too little for a lockpick, an armchair, a tip or a pull.
		wm.RPC_AddMoney(-480);
		Engine.Frame();
		Click(store, "Lockpick");
		Assert.False(store.addToCartButton.activeSelf);
		Press("Escape");
		Engine.RunFrames(60);
		UseComputer(player);
		Click(pc, "Furniture");
		FurnitureWebsite furniture = pc.GetComponentInChildren<FurnitureWebsite>();
		Click(furniture, "Armchair");
		Click(furniture, "Order");
		Assert.False(furniture.thankYouPage.activeSelf);
		Press("Escape");
		Engine.RunFrames(60);
		UseComputer(player);
		Click(pc, "Tips");
		TipsRoutines tips = pc.GetComponentInChildren<TipsRoutines>();
		Click(tips, "Baker's house");
		Click(tips.spawnedTips[0], "Buy");
		Assert.False(tips.currentPosession.unlockedNPCBehaviours);
		Press("Escape");
		Engine.RunFrames(60);

		SlotMachine slots = Object.FindObjectOfType<SlotMachine>();
		Use(player, slots);
		Assert.True(Told("not enough credits"));
		Assert.False(slots.checkWin);
		// The refused pull keeps uses at 20 and money at 20, and nothing was ordered, so there is
		// no drone.
		Assert.Equal(20, slots.remainingUses);
		Assert.Equal(20, wm.sharedMoney);
		Assert.Null(Object.FindObjectOfType<DeliveryDrone>());
	}

	[Fact]
	public void TheJewelleryBenchWantsTheSkill()
	{
		FPP_Player player = EnterHideout();
		PickUp(player, "silver bracelet");
		Use(player, Object.FindObjectOfType<JewelryTable>());
		Assert.Null(Object.FindObjectOfType<JewelryMinigame>());
		// Without the jewelry skill, the bench blocks the interaction and no minigame starts.
		Assert.True(player.currentObjectBlockInteract);
	}

	[Fact]
	public void TheTipsSiteListsAResidencesJobsAndGivesOneOnlyFromItsRequiredLevel()
	{
		FPP_Player player = EnterHideout();
		Computer pc = UseComputer(player);
		Click(pc, "Tips");
		TipsRoutines tips = pc.GetComponentInChildren<TipsRoutines>();
		Click(tips, "Dave's");
		Assert.Equal("completed jobs: 0/2", tips.completedJobsTxt.text);
		// Each job row is joined from its name, reward and level text.
		Assert.Equal(new[] { "plant the package: $300, required level: 1", "break the window: $150, required level: 2" },
			tips.spawnedJobInfos.Select(row => row.txt.text + ": " + row.rewardTxt.text + ", " + row.levelReqTxt.text));
		JobInfoUI window = tips.spawnedJobInfos[1];
		Click(window, "Accept");
		// At level 1, accepting the level 2 job is refused with a message.
		Assert.True(Told("required level: 2"));
		Assert.False(window.assignedJob.isAccepted);

		// 30 XP reaches level 2, so the same button now accepts the job.
		player.skillManager.ReceiveXP(30);
		Engine.Frame();
		Click(window, "Accept");
		Assert.True(tips.currentPosession.jobs[1].isAccepted);
		// The acceptance is saved under the residence number and job index; only that job's accept
		// button hides.
		Assert.True(ES3.Load("010_job1_accepted", false, new ES3Settings(ES3.Location.Cache)));
		Assert.False(tips.spawnedJobInfos[1].acceptButton.activeSelf);
		Assert.True(tips.spawnedJobInfos[0].acceptButton.activeSelf);
	}
}
