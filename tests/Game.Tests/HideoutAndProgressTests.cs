/*
 * Plays the hideout's furniture, daily runs, skills, abilities, the end-of-run screens and the
 * tutorial through the player's own input, and checks what the game keeps and shows. Most facts
 * start with ReachHideout, which opens the hideout and skips its intro. Face and LookAt place and
 * aim the player, and PickUp tries four sides of an item until the interaction hub detects it.
 * Click and PointerClick press UI buttons found by name. Run chains Travel to the Suburb, an
 * optional action there and GoHome, after which the hideout is loaded again and its objects must
 * be found anew.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

public class HideoutAndProgressTests : GameTest
{
	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	/// <summary>The hideout scene opened as a load brings it up, until the player is spawned.</summary>
	static void OpenHideout()
	{
		// The hideout's build index is looked up by name in GameScenes.Build rather than fixed.
		Load(System.Array.IndexOf(GameScenes.Build, "PlayerHideout"));
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
	}

	/// <summary>In the hideout with the player spawned; the intro camera of the first visit is skipped with Esc.</summary>
	internal static void ReachHideout()
	{
		OpenHideout();
		HideoutIntro intro = Find<HideoutIntro>();
		// Waits up to 60 frames until the intro either shows its camera or is off. Escape is then
		// held until the intro turns off (at most 10 frames) and released, and 20 more frames run.
		Engine.RunUntil(() => !intro.enabled || intro.introCamera.gameObject.activeSelf, 60);
		Input.SetKey(KeyCode.Escape, true);
		Engine.RunUntil(() => !intro.enabled, 10);
		Input.SetKey(KeyCode.Escape, false);
		Engine.RunFrames(20);
	}

	/// <summary>The player stands on the floor a step from the point, on the side the heading (degrees around the vertical, 0 = looking along +z) looks from, and looks at it.</summary>
	internal static void Face(Vector3 at, float distance = 1.2f, float heading = 0f)
	{
		Quaternion turn = Quaternion.Euler(0f, heading, 0f);
		// The stand point is on the floor (y = 0.1), distance back from the point along the
		// heading. With heading 90, forward turns to +x, so for a point at (2, 1, 0) and distance
		// 1.2 the player stands at (0.8, 0.1, 0) looking along +x.
		Vector3 stand = new Vector3(at.x, 0.1f, at.z) - turn * Vector3.forward * distance;
		Player.SetPlayerPosition(stand, new Vector3(0f, heading, 0f));
		// The camera's height is the stand height plus its local offset. With an offset of 1.6 and
		// a point 0.9 high, drop is 0.8 and the pitch is atan2(0.8, 1.2), about 33.7 degrees down.
		float drop = stand.y + Player.cameraTransform.localPosition.y - at.y;
		Player.cameraTransform.localRotation = Quaternion.Euler((float)(System.Math.Atan2(drop, distance) * 180.0 / System.Math.PI), 0f, 0f);
		// The move is waited for until the body is within 1 cm of the stand point (up to 10
		// frames), and one more frame lets detection follow.
		Engine.RunUntil(() => Vector3.Distance(Player.transform.position, stand) < 0.01f, 10);
		Engine.Frame();
	}

	/// <summary>The player walks up to the object and looks at its middle, until the interaction hub has it as the detected object.</summary>
	static void LookAt(Component target, float distance = 1.2f)
	{
		Face(target.GetComponent<Collider>().bounds.center, distance);
		// Fails the test unless the interaction hub reports the target as detected within 30
		// frames.
		Assert.True(Engine.RunUntil(() => Player.currentDetected == target.gameObject, 30));
	}

	static void Press(string action, int frames = 1) => PressAction(action, frames, 2);

	/// <summary>
	/// Skips pickups without an item; Array.Find gives null when nothing with that name lies in the
	/// scene.
	/// </summary>
	static Pickupable Lying(string itemName) => System.Array.Find(Object.FindObjectsOfType<Pickupable>(), p => p.assignedItem != null && p.assignedItem.itemName == itemName);

	/// <summary>The player picks up the thing lying in the hideout; it comes into the hand.</summary>
	internal static ItemSlot PickUp(string itemName)
	{
		// from the side where no other thing lies in front of it
		bool Seen() => Player.currentDetected != null && Player.currentDetected.GetComponent<Pickupable>()?.assignedItem.itemName == itemName;
		Vector3 at = Lying(itemName).GetComponent<Collider>().bounds.center;
		// Assert.Contains with a predicate stops at the first heading that passes, trying 0, 90,
		// 180 and 270 in turn. The player is left facing from the first side where the item is
		// seen within 30 frames, and the assertion fails if no side works.
		Assert.Contains(new[] { 0f, 90f, 180f, 270f }, heading =>
		{
			Face(at, 1.2f, heading);
			return Engine.RunUntil(Seen, 30);
		});
		// After Interact, 50 frames let the item reach the hand before the selected slot is
		// returned.
		Press("Interact");
		Engine.RunFrames(50);
		return Player.inventory.itemSlots[Player.inventory.currentItemIndex];
	}

	/// <summary>The player's left click on the named button under the object, as the event system delivers it.</summary>
	internal static void Click(Component under, string name) => PointerClick(System.Array.Find(under.GetComponentsInChildren<UnityEngine.UI.Button>(true), b => b.name == name).gameObject);

	/// <summary>The player uses the pinboard of the scene (the hideout's, or the run's at a location) by its activator, unless it is open already.</summary>
	internal static Pinboard OpenPinboard()
	{
		Pinboard pinboard = Pinboard.Instance;
		// Waits up to 60 frames for the pinboard to have its player, plus one frame, before
		// checking whether it is open already.
		Assert.True(Engine.RunUntil(() => pinboard.player != null, 60));
		Engine.Frame();
		if (!pinboard.pinboardActive)
		{
			LookAt(pinboard.GetComponentInChildren<PinboardActivator>());
			Press("Interact");
		}
		return pinboard;
	}

	/// <summary>From the hideout, the host clicks the location (the Suburb unless told) on the pinboard and the start job button; the crew gets out of the truck there.</summary>
	internal static void Travel(string location = GameScenes.Location)
	{
		Pinboard pinboard = OpenPinboard();
		// Buttons are found by GameObject name, and the location's button carries the scene's
		// name.
		Click(pinboard, location);
		Click(pinboard, "Start job");
		Assert.True(Engine.RunUntil(() => ActiveScene == location && Player != null && Player.spawnedAndReady && WM.isReadyToPlay(), 3000));
		Engine.RunFrames(60);
	}

	/// <summary>The host clicks to go home on the run's pinboard; the summary takes the crew back to the hideout the next day.</summary>
	internal static void GoHome()
	{
		// Return home ends the day. The hideout reached afterwards is a new load, so references
		// taken before the run must be found again, as the weed rack is.
		Click(OpenPinboard(), "Return home");
		Assert.True(Engine.RunUntil(GameScenes.Reached, 3000));
		Engine.RunFrames(60);
	}

	/// <summary>A day's run: the crew goes to the Suburb from the pinboard, the player does what is given there, and they come back the next day.</summary>
	static void Run(System.Action there = null)
	{
		Travel();
		there?.Invoke();
		GoHome();
	}

	/// <summary>The host holds Interact on the finalize button with the quota short: it warns first, and a second hold fails the quota.</summary>
	internal static void FailQuota()
	{
		LookAt(Find<FinalizeButton>());
		// Each hold lasts 72 frames (1.2 s). The 60 frames after the first hold let the warning
		// show before the second hold, which must fail the quota within 120 frames.
		PressAction("Interact", 72, 60);
		Assert.True(Said("quota finalize warning"));
		PressAction("Interact", 72, 2);
		Assert.True(Engine.RunUntil(() => WM.quotaFailed, 120));
	}

	/// <summary>The player orders the goods on the computer's store and leaves the computer; the drone brings them in a box that breaks open on the floor.</summary>
	internal static void Order(params string[] goods)
	{
		Computer pc = Computer.Instance;
		LookAt(pc);
		Press("Interact");
		Click(pc, "Store");
		ComputerStore store = pc.GetComponentInChildren<ComputerStore>();
		// Each name is clicked as a store button and then added to the cart, so a name given twice
		// is ordered twice, as the book test does.
		foreach (string name in goods)
		{
			Click(store, name);
			Click(store, "Add to cart");
		}
		Click(store, "Checkout");
		Click(store, "Order");
		// Escape leaves the computer. A DropBox must then appear within 900 frames and break open,
		// vanishing within 600 more.
		Press("Escape");
		Assert.True(Engine.RunUntil(() => Find<DropBox>() != null, 900));
		Assert.True(Engine.RunUntil(() => Find<DropBox>() == null, 600));
		Engine.RunFrames(60);
	}

	/// <summary>The player takes the crowbar lying in the hideout and breaks the wooden crate with two blows, which wear the crowbar.</summary>
	static ItemSlot WornCrowbar()
	{
		ItemSlot hand = PickUp("Crowbar");
		Destroyable crate = GameObject.Find("Wooden Crate").GetComponent<Destroyable>();
		// The crate is faced again from 0.8 m before each blow, with 45 frames after each swing;
		// the two blows leave the crowbar at 10 damage.
		for (int i = 0; i < 2; i++)
		{
			LookAt(crate, 0.8f);
			Press("Use");
			Engine.RunFrames(45);
		}
		Assert.Equal(10f, hand.ReturnCurrentDamage());
		return hand;
	}

	/// <summary>The player looks down at the top of the furniture and drops what is in hand there.</summary>
	static Pickupable PutOn(Component furniture)
	{
		// The item in hand is noted before dropping, so its Pickupable can be found afterwards by
		// the same Item; the result is null if the drop made none.
		Item item = Player.inventory.itemSlots[Player.inventory.currentItemIndex].assignedItem;
		Bounds top = furniture.GetComponent<Collider>().bounds;
		// Aims at the middle of the collider's top face from 1.2 m on its -z side, the default
		// heading 0.
		Face(new Vector3(top.center.x, top.max.y, top.center.z));
		Press("Drop");
		Engine.RunFrames(5);
		return System.Array.Find(Object.FindObjectsOfType<Pickupable>(), p => p.assignedItem == item);
	}

	[Fact]
	public void TheFirstVisitPlaysTheIntroCameraUntilEscapeThenThePlayerStandsAtTheSpawn()
	{
		OpenHideout();
		HideoutIntro intro = Find<HideoutIntro>();
		Assert.True(Engine.RunUntil(() => intro.introCamera.gameObject.activeSelf, 60));
		Assert.True(intro.introPlayer.activeSelf);
		// During the intro the player is held at a height of -10, while the intro's completion key
		// is already in the ES3 cache.
		Assert.Equal(-10f, Player.transform.position.y);
		Assert.True(ES3.KeyExists("HideoutIntroComplete", new ES3Settings(ES3.Location.Cache)));
		Engine.RunFrames(30);
		Assert.True(intro.introCamera.isPlaying);
		Assert.Same(intro.introCamera.gameObject, Camera.main.gameObject);

		Input.SetKey(KeyCode.Escape, true);
		Engine.RunFrames(5);
		Assert.False(intro.introCamera.gameObject.activeSelf);
		Assert.False(intro.introPlayer.activeSelf);
		Assert.Equal(WM.spawnPoints[0].playerSpawns[0].position.x, Player.transform.position.x);
		Assert.True(Player.transform.position.y > -1f);
		Assert.False(Player.characterController.pause);
	}

	[Fact]
	public void BuyingTheExpansionPays15000AndSwapsInTheBiggerHideoutForGood()
	{
		ReachHideout();
		HideoutExpansion expansion = Find<HideoutExpansion>();
		GameObject door = expansion.expandedHideout.transform.GetChild(0).gameObject;
		// RPC_AddMoney adds a difference, so adding 16000 minus the current amount sets the money
		// to exactly 16000; the next frame lets it apply.
		WM.RPC_AddMoney(16000 - WM.sharedMoney);
		Engine.Frame();
		LookAt(expansion.expandTrigger.transform);
		Press("Interact");

		// 16000 minus the 1000 left means 15000 was paid. The standard hideout is hidden, the
		// expanded one and its first child are shown, and the purchase is saved in the cache.
		Assert.Equal(1000, WM.sharedMoney);
		Assert.False(expansion.standardHideout.activeSelf);
		Assert.True(expansion.expandedHideout.activeSelf);
		Assert.True(door.activeSelf);
		Assert.True(ES3.Load("HideoutExpansion", false, new ES3Settings(ES3.Location.Cache)));
	}

	[Fact]
	public void TheTerminalRefundsAToolLeftOnARunExchangesCreditsAndBringsBackItems()
	{
		ReachHideout();
		PickUp("Crowbar");
		// The crowbar is dropped at the Suburb and left there, which makes it a lost tool.
		Run(() =>
		{
			Assert.Equal("Crowbar", Player.inventory.itemSlots[Player.inventory.currentItemIndex].assignedItem.itemName);
			Press("Drop");
		});

		WM.RPC_AddMoney(1000 - WM.sharedMoney);
		Engine.Frame();
		LookAt(Find<Terminal>());
		Press("Interact");
		TerminalMinigame terminal = Find<TerminalMinigame>();
		Assert.NotNull(terminal);
		Assert.True(Player.minigameActive);
		// The lost crowbar is listed at ₡200 and refunded at ₡50, a quarter of that; the refund
		// later raises the money from 500 to 550.
		Assert.StartsWith("item slots: 0\nhealth: 0", terminal.furnitureUpgradesTxt.text);
		Assert.Equal("Crowbar (₡200)\n", terminal.lostToolsTxt.text);
		Assert.Equal("₡50", terminal.refundValueTxt.text);

		Click(terminal, "Exchange");
		Assert.True(terminal.pages[3].activeSelf);
		// Exchange 1 takes 500 credits (1000 → 500) and leaves the quota at 200; Exchange 2 with
		// 500 left changes nothing.
		Click(terminal, "Exchange 1");
		Engine.RunFrames(10);
		Assert.Equal(500, WM.sharedMoney);
		Assert.Equal(200, WM.quotaManager.currentQuota);
		Click(terminal, "Exchange 2");
		Assert.Equal(500, WM.sharedMoney);

		Click(terminal, "Lost tools");
		Click(terminal, "Refund");
		Assert.Equal(550, WM.sharedMoney);
		Assert.Empty(WM.lostTools);
		Assert.False(terminal.refundButton.interactable);

		// The golden watch is in the storage list. Selecting it opens page 6, and Retrieve moves
		// it within 0.1 of the RewardSpawn point.
		Pickupable watch = Lying("Golden Watch");
		Click(terminal, "Storage");
		Assert.True(terminal.pages[1].activeSelf);
		HideoutItemButton listed = terminal.hideoutItems.Find(b => b.item == watch);
		Assert.Equal("Golden Watch", listed.txt.text);
		PointerClick(listed.gameObject);
		Assert.True(terminal.pages[6].activeSelf);
		Assert.Equal("Golden Watch", terminal.selectedItemTxt.text);
		Click(terminal, "Retrieve");
		Assert.True(Vector3.Distance(GameObject.FindGameObjectWithTag("RewardSpawn").transform.position, watch.transform.position) < 0.1f);

		Press("Escape");
		Assert.Null(Find<TerminalMinigame>());
		Assert.False(Player.minigameActive);
	}

	/// <summary>In the click minigame the player clicks each time the turning arrow is over the area, until the locks are open.</summary>
	internal static void ClickInTime(ClickMinigame click)
	{
		Collider2D zone = click.clickArea.GetComponentInChildren<Collider2D>(), tip = click.arrowRotate.GetComponentInChildren<Collider2D>();
		// One wait and one click per required click, with up to 300 frames each until the sensor
		// reports and the tip's centre comes within 10 of the area's centre.
		for (int i = 0; i < click.requiredClicks; i++)
		{
			// the sensor's detection is as old as the last physics step: wait for the tip to be well inside the area too
			Assert.True(Engine.RunUntil(() => click.clickArea.triggerSensor.Detections.Count > 0 && Vector3.Distance(tip.bounds.center, zone.bounds.center) < 10f, 300));
			Press("Minigame click");
		}
	}

	[Fact]
	public void TheRepairBenchRepairsAWornToolPutOnItForAQuarterOfItsValueByWear()
	{
		ReachHideout();
		WornCrowbar();
		RepairBench bench = Find<RepairBench>();
		// The crowbar keeps its 10 damage on the bench, and two frames later it is among the bench
		// sensor's detections.
		Pickupable crowbar = PutOn(bench);
		Assert.Equal(10f, crowbar.currentDamage);
		Engine.RunFrames(2);
		Assert.Contains(crowbar.gameObject, bench.sensor.Detections);
		// The money is set to exactly 500 so the charge can be read off: the repair leaves 495, a
		// charge of 5 credits.
		WM.RPC_AddMoney(500 - WM.sharedMoney);
		Engine.Frame();
		LookAt(bench);
		Press("Interact");
		ClickMinigame click = Find<ClickMinigame>();
		Assert.NotNull(click);

		ClickInTime(click);
		Assert.Equal(0f, crowbar.currentDamage);
		Assert.Equal(495, WM.sharedMoney);
		Engine.RunFrames(60);
		Assert.Null(Find<ClickMinigame>());
	}

	[Fact]
	public void SeedsBoughtArePlantedWithTheWeedKeeperSkillGrowOvernightAndAreHarvestedAsAPackage()
	{
		ReachHideout();
		// The books need a skill point: 30 XP gives one, which Use on the book spends.
		Order("weed seeds", "weedKeeperSkill book");
		WM.RPC_AddXP(30);
		PickUp("weedKeeperSkill book");
		Press("Use");
		Assert.True(Player.skillManager.CheckIfSkillLearned("weedKeeperSkill"));
		WeedRack rack = Find<WeedRack>();
		PickUp("weed seeds");
		LookAt(rack);
		Press("Interact");
		Assert.True(rack.seedsPlanted);
		Assert.True(rack.plantedObj.activeSelf);
		Assert.False(Player.inventory.CheckIfHasInAnySlot(rack.requiredWeedSeeds));

		// A day's run lets the seeds grow. The rack is found anew in the reloaded hideout, and its
		// grown model must show within 120 frames.
		Run();
		rack = Find<WeedRack>();
		Assert.True(Engine.RunUntil(() => rack.grownObj.activeSelf, 120));
		Assert.True(rack.readyToBeHarvested);
		Assert.False(rack.plantedObj.activeSelf);
		LookAt(rack);
		Press("Interact");
		WeedMinigame weed = Find<WeedMinigame>();
		// Holding the minigame click grows the weed image. Once its height reaches 98 (at most 120
		// frames), the release harvests the package into the inventory.
		ReInput.SetButton("Minigame click", true);
		Engine.RunUntil(() => weed.weedImage.rectTransform.sizeDelta.y >= 98f, 120);
		ReInput.SetButton("Minigame click", false);
		Engine.RunFrames(2);
		Assert.True(Player.inventory.CheckIfHasInAnySlot(rack.harvestedPackage));
		Assert.False(rack.readyToBeHarvested);
	}

	[Fact]
	public void TheRadioFirstAidAndCandyBowlServeThePlayer()
	{
		ReachHideout();
		Radio radio = Find<Radio>();
		LookAt(radio);
		Press("Interact");
		Assert.True(radio.radioActive);
		Assert.True(radio.radioSource.isPlaying);

		// Damage is set to 40 before each service. The first aid clears it for 10 credits; the
		// candy bowl takes 25 off (40 → 15), grants 10 XP and refuses a second use the same day.
		Player.damage = 40f;
		int money = WM.sharedMoney;
		LookAt(Find<ReusableFirstAid>());
		Press("Interact");
		Assert.Equal(0f, Player.damage);
		Assert.Equal(money - 10, WM.sharedMoney);

		Player.damage = 40f;
		CandyBowl bowl = Find<CandyBowl>();
		LookAt(bowl);
		Press("Interact");
		Assert.Equal(15f, Player.damage);
		Assert.Equal(10, Player.skillManager.currentExperience);
		Engine.RunFrames(20);
		Press("Interact");
		Assert.Equal(15f, Player.damage);
		Assert.True(Said("candy bowl used today"));
	}

	[Fact]
	public void APoliceJammerBoughtForARunAndPlacedAtTheLocationDisruptsThePoliceNetwork()
	{
		ReachHideout();
		Order("Police jammer");
		PickUp("Police jammer");
		Run(() =>
		{
			// Nothing is disrupted after 30 frames at the Suburb; dropping the jammer disrupts the
			// police network within 60.
			Engine.RunFrames(30);
			Assert.False(WM.policeManager.disruptedNetwork);
			Press("Drop");
			Assert.True(Engine.RunUntil(() => WM.policeManager.disruptedNetwork, 60));
		});
	}

	[Fact]
	public void TheMoneyPrinterPaysAQuarterOfTheQuotaWhenTheTierChanges()
	{
		ReachHideout();
		WM.RPC_AddMoney(2000 - WM.sharedMoney);
		Engine.Frame();
		// the quota of 1000 is met: credits exchanged twice at the terminal, and the golden watch sent over from the delivery box
		LookAt(Find<Terminal>());
		Press("Interact");
		TerminalMinigame terminal = Find<TerminalMinigame>();
		Click(terminal, "Exchange");
		Click(terminal, "Exchange 2");
		Click(terminal, "Exchange 2");
		Press("Escape");
		PickUp("Golden Watch");
		Vector3 box = Find<DeliveryBox>().transform.position;
		Face(new Vector3(box.x, 0.1f, box.z));
		Press("Drop");
		Engine.RunFrames(30);
		LookAt(Find<LootLever>());
		Press("Interact");
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentQuota == 800 + 250, 600));

		LookAt(Find<FinalizeButton>());
		// The hold has no frames after it, so the tier change is watched from its first frame.
		PressAction("Interact", 72, 0);
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentTier == 2, 120));
		int money = (int)WM.sharedMoneySecured; // with the crew's cut, which is paid with the new tier
		Engine.RunFrames(5);
		// The printer pays 250, a quarter of the 1000 quota, on top of the secured money, and pays
		// it once: the amount is the same five frames later.
		Assert.Equal(money + 250, WM.sharedMoney);
		Engine.RunFrames(5);
		Assert.Equal(money + 250, WM.sharedMoney);
	}

	[Fact]
	public void FurnitureRefusesWhenCreditsItemsOrSkillsAreMissing()
	{
		ReachHideout();
		// 14999 is one short of the 15000 the expansion costs, so it is refused and nothing is
		// paid.
		WM.RPC_AddMoney(14999 - WM.sharedMoney);
		Engine.Frame();
		HideoutExpansion expansion = Find<HideoutExpansion>();
		LookAt(expansion.expandTrigger.transform);
		Press("Interact");
		Assert.Equal(14999, WM.sharedMoney);
		Assert.False(expansion.expandedHideout.activeSelf);
		Assert.True(Said("not enough credits"));

		RepairBench bench = Find<RepairBench>();
		LookAt(bench);
		Press("Interact");
		Assert.Null(Find<ClickMinigame>());
		Assert.True(Said("no damaged items detected"));
		WornCrowbar();
		PutOn(bench);
		// 4 credits is one fewer than the 5 the repair cost. The queued messages are cleared so
		// that Said only sees the new refusal.
		WM.RPC_AddMoney(4 - WM.sharedMoney);
		Engine.RunFrames(30);
		Player.queuedMessageList.Clear();
		LookAt(bench);
		Press("Interact");
		Assert.Null(Find<ClickMinigame>());
		Assert.True(Said("not enough credits"));

		// Without the weedKeeper skill the rack refuses the seeds, which stay in the inventory.
		WM.RPC_AddMoney(500 - WM.sharedMoney);
		Order("weed seeds");
		WeedRack rack = Find<WeedRack>();
		PickUp("weed seeds");
		LookAt(rack);
		Press("Interact");
		Assert.False(rack.seedsPlanted);
		Assert.True(Player.inventory.CheckIfHasInAnySlot(rack.requiredWeedSeeds));

		HackermansTable table = Find<HackermansTable>();
		LookAt(table);
		// Sixty frames of looking let the table detect the locked electronic and fade its image
		// above 0.9. Interact then asks for the hacker skill and opens no symbol minigame.
		Engine.RunFrames(60);
		Assert.True(table.detectedLockedElectronic);
		Assert.True(table.detectedImage.alpha > 0.9f);
		Player.queuedMessageList.Clear();
		Press("Interact");
		Assert.Null(Find<SymbolMinigame>());
		Assert.True(Said("required skill") && Said(">hackerSkill<"));
	}

	[Fact]
	public void XPLevelsThePlayerUpAndTheSkillPointLearnsTheSkillOfABook()
	{
		ReachHideout();
		PlayerSkills skills = Player.skillManager;
		ItemSlot hand = PickUp("hackerSkill book");
		Item book = hand.assignedItem;
		Assert.True(book.isSkillBook);
		// Starting from 0, 30 XP reaches level 2: the first level takes 25, leaving 5 toward the
		// next 75, and gives one skill point.
		WM.RPC_AddXP(30);
		Engine.Frame();
		Assert.Equal(2, skills.currentLevel);
		Assert.Equal(1, skills.skillPoints);
		Assert.Equal(5, skills.currentExperience);
		Assert.Equal(75, skills.nextLevelExperience);
		Assert.True(Said("leveled up"));

		Press("Use");
		Assert.True(skills.CheckIfSkillLearned("hackerSkill"));
		Assert.Equal(0, skills.skillPoints);
		Assert.False(Player.inventory.CheckIfHasInAnySlot(book));
		Assert.True(Said("new skill learned: hackerSkill"));

		Run();
		// After the run the skill manager is a new object, yet the level, the experience and the
		// learned skill carry over.
		Assert.NotSame(skills, Player.skillManager);
		Assert.True(Player.skillManager.CheckIfSkillLearned("hackerSkill"));
		Assert.Equal(2, Player.skillManager.currentLevel);
		Assert.Equal(5, Player.skillManager.currentExperience);
	}

	[Fact]
	public void ABookTeachesNothingWithoutAPointTheRequiredSkillOrWhenAlreadyKnown()
	{
		ReachHideout();
		WM.RPC_AddMoney(1000 - WM.sharedMoney);
		Order("masterLockpickSkill book", "weedKeeperSkill book", "weedKeeperSkill book");
		PlayerSkills skills = Player.skillManager;
		PickUp("masterLockpickSkill book");
		Press("Use");
		// With no points the first book is refused.
		Assert.True(Said("you have no skill points"));

		// 30 XP then 75: the first reaches level 2 with 5 left over, and the second brings that to
		// 80, past the 75 needed, for level 3 and two points.
		WM.RPC_AddXP(30);
		WM.RPC_AddXP(75);
		Engine.RunFrames(3);
		Assert.Equal(2, skills.skillPoints);
		Press("Use");
		// The master book needs advancedLockpickSkill first, so it is refused and both points are
		// kept.
		Assert.False(skills.CheckIfSkillLearned("masterLockpickSkill"));
		Assert.True(Said("required skill: advancedLockpickSkill"));
		Assert.Equal(2, skills.skillPoints);

		Press("Drop");
		PickUp("weedKeeperSkill book");
		Press("Use");
		Assert.True(skills.CheckIfSkillLearned("weedKeeperSkill"));
		Assert.Equal(1, skills.skillPoints);
		// The second copy is refused as already learned, and both the point and the book stay.
		ItemSlot hand = PickUp("weedKeeperSkill book");
		Press("Use");
		Assert.True(Said("skill already learned"));
		Assert.Equal(1, skills.skillPoints);
		Assert.Equal("weedKeeperSkill book", hand.assignedItem.itemName);
	}

	/// <summary>The mouse pointer, this far from the screen's centre in pixels (y up).</summary>
	static void Point(float x, float y)
	{
		// The frame lets the radial menu follow the pointer.
		Input.mousePosition = new Vector3(Screen.width / 2f + x, Screen.height / 2f + y, 0f);
		Engine.Frame();
	}

	[Fact]
	public void AnAbilityFromTheVoucherIsPickedInTheRadialMenuWithThePointerAndAClickThatUsesItUp()
	{
		ReachHideout();
		AbilitiesManager abilities = Player.abilitiesManager;
		PickUp("Ability voucher");
		LookAt(Find<VoucherMachine>());
		Press("Interact");
		// Assert.Single checks that the voucher unlocked exactly one ability and returns it. Its
		// index tells which button is live: the top one (0) or the bottom one (1).
		SpecialAbility learned = Assert.Single(abilities.abilities, a => a.isUnlocked);
		int index = abilities.abilities.IndexOf(learned);
		Pickupable tv = Lying("Television"), watch = Lying("Golden Watch");
		RadialMenuManager radial = Player.radialMenuManager;
		UltimateRadialMenu menu = radial.radialMenus[0];
		AbilitiesSelector selector = menu.GetComponent<AbilitiesSelector>();
		Engine.RunFrames(30);

		// the first button is at the top, the second at the bottom
		ReInput.SetButton("abilityMenu", true);
		Engine.RunFrames(2);
		Assert.True(menu.IsEnabled);
		Assert.True(radial.anyMenuActive);
		Assert.False(Player.CheckIfCanInteract());
		Assert.True(menu.UltimateRadialButtonList[1 - index].buttonDisabled);
		Assert.False(menu.UltimateRadialButtonList[index].buttonDisabled);
		// 10 pixels up is near the centre, where no button is selected (-1).
		Point(0f, 10f);
		Assert.Equal(-1, menu.CurrentButtonIndex);
		// 200 pixels down or up picks the other button. When the learned ability is 0, at the top,
		// the other one is reached at y = -200.
		Point(20f, index == 0 ? -200f : 200f);
		Assert.Equal(1 - index, menu.CurrentButtonIndex);
		Assert.Equal("abilities locked desc", selector.descTxt.text);
		// A click on the locked button keeps the menu open and uses nothing.
		LeftClick();
		Assert.True(menu.IsEnabled);
		Assert.False(abilities.abilities[1 - index].usedUp);
		Point(-20f, index == 0 ? 200f : -200f);
		Assert.Equal(index, menu.CurrentButtonIndex);
		Assert.Equal(learned.abilityDesc, selector.descTxt.text);

		// Clicking the learned ability closes the menu and uses it up. The television's marker
		// follows the ability's markLootOver500, while the watch gets no marker.
		LeftClick();
		Assert.False(menu.IsEnabled);
		Assert.False(radial.anyMenuActive);
		Assert.True(learned.usedUp);
		Assert.True(Said("ability activated: " + learned.abilityName));
		Assert.Equal(learned.markLootOver500, tv.alwaysSpawnMarker);
		Assert.False(watch.alwaysSpawnMarker);
		ReInput.SetButton("abilityMenu", false);

		// Reopened 20 frames later, the used ability's button is disabled and a click no longer
		// closes the menu.
		Engine.RunFrames(20);
		ReInput.SetButton("abilityMenu", true);
		Engine.RunFrames(2);
		Assert.True(menu.UltimateRadialButtonList[index].buttonDisabled);
		LeftClick();
		Assert.True(menu.IsEnabled);
	}

	/// <summary>
	/// Builds a new settings object on each use, naming the file that holds the world rewards.
	/// </summary>
	static ES3Settings WorldRewards => new ES3Settings(BackupManager.WORLD_REWARDS_FILE_NAME);

	/// <summary>The main menu first (it brings up Steam, which the victory screen's leaderboard goes through), then the hideout.</summary>
	static void ReachHideoutFromTheMenu()
	{
		Load(1);
		Engine.Frame();
		ReachHideout();
	}

	/// <summary>
	/// Waits for a different WorldManager instance as well as the reached scene, so the scene that
	/// was already up does not count.
	/// </summary>
	static void RunUntilReloaded(WorldManager before) => Assert.True(Engine.RunUntil(() => WM != before && GameScenes.Reached(), Program.MaxFrames));

	[Fact]
	public void PayingTheDebtShowsTheVictoryScreenWhereAChosenWorldRewardIsKeptAndContinueStartsANewRun()
	{
		ReachHideoutFromTheMenu();
		WM.gainedWorldXP = 40f;
		WM.RPC_AddMoney(2000 - WM.sharedMoney);
		VictoryManager victory = WM.victoryManager;
		Engine.Frame();
		victory.RPC_ActivateVictory();
		Assert.True(victory.canvasObject.activeSelf);
		Assert.True(victory.victoryBG.activeSelf);
		Assert.False(victory.deadBG.activeSelf);
		Assert.Equal("victory", victory.titleTxts[0].text);
		Assert.Same(victory.victoryMusic, victory.musicSource.clip);
		Assert.True(Player.characterController.pause);
		// The victory count is saved at once in the world rewards file.
		Assert.Equal(1, ES3.Load("Victories Standard mode", 0, WorldRewards));

		// Within 600 frames three reward choices appear, the world level is 2 and the faster drone
		// reward is not offered.
		Assert.True(Engine.RunUntil(() => victory.spawnedUIs.Count > 0, 600));
		Assert.Equal(2, WM.worldLevel);
		Assert.Equal(3, victory.spawnedUIs.Count);
		Assert.DoesNotContain(victory.spawnedUIs, ui => ui.assignedReward.rewardPref == "fasterDroneReward");
		// Picking keepCreditsReward clears the choices and saves the reward as unlocked.
		PointerClick(victory.spawnedUIs.Find(ui => ui.assignedReward.rewardPref == "keepCreditsReward").gameObject);
		Assert.Empty(victory.spawnedUIs);
		Assert.True(victory.CheckIfRewardUnlocked("keepCreditsReward"));
		Assert.True(ES3.Load("keepCreditsReward", false, WorldRewards));

		Assert.True(Engine.RunUntil(() => victory.globalScoreTexts[0].text.Contains("rewards unlocked"), 600));
		Assert.True(victory.continueButton.activeSelf);
		Assert.Equal(80f, WM.currentWorldXP);
		Assert.Contains("global rank: #1", victory.globalScoreTexts[0].text);
		Assert.Contains("rewards unlocked: 1/5", victory.globalScoreTexts[0].text);

		WorldManager before = WM;
		// Continue reloads the run: the new WorldManager keeps level 2, the 80 XP and the reward,
		// starts at day 1 and keeps all 2000 credits.
		PointerClick(victory.continueButton);
		RunUntilReloaded(before);
		Assert.False(WM.victoryManager.canvasObject.activeSelf);
		Assert.Equal(2, WM.worldLevel);
		Assert.Equal(80f, WM.currentWorldXP);
		Assert.True(WM.victoryManager.CheckIfRewardUnlocked("keepCreditsReward"));
		Assert.Equal(2000, WM.sharedMoney);
		Assert.Equal(1, WM.currentDay);
	}

	[Fact]
	public void AFailedQuotaEndsInGameOverAndTheNewRunKeepsThreeQuartersOfTheCreditsAndTheRefundChest()
	{
		ReachHideoutFromTheMenu();
		WM.gainedWorldXP = 20f;
		WM.RPC_AddMoney(2000 - WM.sharedMoney);
		// The crowbar must be among the refund chest sensor's detections before the quota fails.
		RefundChest chest = Find<RefundChest>();
		PickUp("Crowbar");
		Pickupable crowbar = PutOn(chest);
		Engine.Frame();
		Assert.Contains(crowbar.gameObject, chest.sensor.Detections);
		VictoryManager victory = WM.victoryManager;
		FailQuota();
		Assert.Same(victory.gameOverMusic, victory.musicSource.clip);
		Assert.True(Engine.RunUntil(() => victory.canvasObject.activeSelf, 1800)); // the snipers shoot the player, the last one alive
		Assert.True(WM.allDeadFailure);
		Assert.True(victory.deadBG.activeSelf);
		Assert.False(victory.victoryBG.activeSelf);
		Assert.Equal("game over", victory.titleTxts[0].text);
		// A game over records no victory.
		Assert.False(ES3.KeyExists("Victories Standard mode", WorldRewards));

		Assert.True(Engine.RunUntil(() => victory.continueButton.activeSelf, 600));
		// World XP stays at the 20 gained, and no reward choices are offered.
		Assert.Equal(20f, WM.currentWorldXP);
		Assert.Empty(victory.spawnedUIs);
		WorldManager before = WM;
		PointerClick(victory.continueButton);
		RunUntilReloaded(before);
		// The new run keeps three quarters of 2000 plus 150 in integer arithmetic: 2150 × 3 / 4 =
		// 1612.
		Assert.Equal((2000 + 150) * 3 / 4, WM.sharedMoney);
		Assert.Equal(1, WM.currentDay);
	}

	[Fact]
	public void TheTutorialFromTheMenuGuidesStepByStepThenSavesItsCompletionAndReturnsToTheMenu()
	{
		Load(1);
		// The menu page named TRY TUTORIAL must show within 600 frames before its Play tutorial
		// button is clicked.
		GameObject page = Find<MainMenu>().pages.Find(p => p.name == "TRY TUTORIAL");
		Assert.True(Engine.RunUntil(() => page.activeSelf, 600));
		Click(page.transform, "Play tutorial");
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		Assert.True(ES3.FileExists("TutorialSaveBeta.es3"));
		TutorialJobs tutorial = WM.tutorialJobs;
		TutorialJobsUI tasks = Find<TutorialJobsUI>();
		// objects[0] is the guide arrow and objects[1] the truck, and both are hidden during the
		// first job.
		GameObject arrow = Find<TutorialObject>().objects[0];
		Engine.RunFrames(70);
		Assert.True(tutorial.tutorialActive);
		Assert.Equal(0, tutorial.currentActiveJob);
		Assert.False(Find<HideoutIntro>().introCamera.gameObject.activeSelf);
		Assert.True(tutorial.pinboard.blockUsage);
		Assert.True(tutorial.storeButton.lockedObj.activeSelf);
		Assert.False(tutorial.storeButton.button.interactable);
		Assert.Equal("tutorial welcome", Player.subtitles.subtitlesTxt.text);
		Assert.Equal("learn the hacker skill", tasks.spawnedTasks[0].mainTxt.text);
		Assert.False(arrow.activeSelf);
		Assert.Equal(1, Player.skillManager.skillPoints);
		GameObject truck = Find<TutorialObject>().objects[1];
		Assert.False(truck.activeSelf);
		// Reaching the truck during job 0 brings no truck message, because that step has not
		// started yet.
		Player.SetPlayerPosition(truck.transform.position, Vector3.zero);
		Engine.RunFrames(30);
		Assert.False(Said("this is your truck"));

		// The book is found by the skill it teaches rather than by its item name.
		Pickupable book = System.Array.Find(Object.FindObjectsOfType<Pickupable>(), p => p.assignedItem.skillLearnID == "hackerSkill");
		LookAt(book);
		Press("Interact");
		Assert.True(Player.inventory.CheckIfHasInAnySlot(book.assignedItem));
		Assert.True(Engine.RunUntil(Player.CheckIfCanInteract, 60));
		Press("Use");
		Assert.True(Engine.RunUntil(() => tutorial.currentActiveJob == 1, 60));
		Engine.RunFrames(70);
		Assert.False(tutorial.pinboard.blockUsage);
		Assert.True(tutorial.storeButton.lockedObj.activeSelf);
		Assert.False(tutorial.jobsButton.lockedObj.activeSelf);
		Assert.Equal("walk to the truck", tasks.spawnedTasks[0].mainTxt.text);
		Assert.True(arrow.activeSelf);

		TutorialTrigger zone = Find<TutorialTrigger>();
		// Waits up to 600 frames for the messages to clear, so Said below can only match the truck
		// message.
		Assert.True(Engine.RunUntil(() => !Player.messageShow && Player.queuedMessageList.Count == 0, 600));
		Player.SetPlayerPosition(zone.transform.position, Vector3.zero);
		Assert.True(Engine.RunUntil(() => Said("this is your truck"), 30));
		Assert.True(Engine.RunUntil(() => tutorial.currentActiveJob == 2, 60));
		Engine.RunFrames(40);
		Assert.True(ES3.Load("TutorialCompleted", false, WorldRewards));
		Steamworks.SteamUserStats.GetAchievement("COMPLETE_TUTORIAL", out bool achieved);
		Assert.True(achieved);
		// Allows up to 25 seconds (1500 frames) for the tutorial to return to the main menu.
		Assert.True(Engine.RunUntil(() => ActiveScene == "MainMenu", 60 * 25));
	}

	[Fact]
	public void TheTutorialsPageListsTutorialsByCategoryWithTheBoundKeysAndMinigamesShowTheirHint()
	{
		// The translations carry {key1} and {key2} placeholders, which the bound keys replace: E
		// and G for items, Esc for the terminal hint.
		I2.Loc.LocalizationManager.AddTranslations("English", new Dictionary<string, string>
		{
			["items desc"] = "Press {key1} to pick up, {key2} to drop",
			["terminal hint"] = "Leave with {key1}",
		});
		ReachHideout();
		Press("Escape");
		Assert.True(Player.pauseActive);
		Click(Player.pauseMenu, "Tutorials");
		TutorialsPageUI page = Player.GetComponentInChildren<TutorialsPageUI>();
		Assert.Equal(3, page.tutorialButtons.Count);
		Assert.Equal(new[] { "items", "moving", "lockpicking" }, page.tutorialButtons.ConvertAll(b => b.tutorialNameTxt.text));
		Assert.Equal("items", page.tutorialNameTxt.text);
		Assert.Equal("Press E to pick up, G to drop", page.tutorialDescTxts[0].text);
		Assert.True(page.tutorialWithImgObj.activeSelf);

		// No translation was added for lockpicking, so its description shows the term itself, on
		// the page without an image.
		PointerClick(page.tutorialButtons[2].gameObject);
		Assert.Equal("lockpicking", page.tutorialNameTxt.text);
		Assert.Equal("lockpicking desc", page.tutorialDescTxts[0].text);
		Assert.False(page.tutorialWithImgObj.activeSelf);
		Assert.True(page.tutorialNoImgObj.activeSelf);
		Press("Escape"); // back to the pause menu's main page
		Press("Escape");
		Assert.False(Player.pauseActive);

		LookAt(Find<Terminal>());
		Press("Interact");
		MinigameTutorialUI hint = Find<TerminalMinigame>().GetComponentInChildren<MinigameTutorialUI>();
		Assert.Equal("Leave with Esc", hint.minigameDescTxt.text);
		// An alpha of 1 means the hint is fully visible.
		Assert.Equal(1f, hint.GetComponent<CanvasGroup>().alpha);
	}
}
