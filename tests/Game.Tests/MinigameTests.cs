/*
 * Plays the game's lock, safe and hacking minigames end to end through simulated input, then
 * checks what each one changed in the world. Each test loads the hideout and arms the player with
 * money, XP, tools or skills. It walks the player up to an object, opens that object's minigame
 * and steps it frame by frame, then asserts on the door, keypad, safe, car or item state.
 * ReachHideout must run first because it sets the player field that the other helpers read. Buy
 * and Learn build on PickUp and Hold, and LookAt places the player so that an Interact press
 * reaches the intended object. Most waits go through Engine.RunUntil with a frame limit, so a
 * stuck minigame fails an assertion instead of running on.
 */
using System;
using Micosmo.SensorToolkit;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MinigameTests : GameTest
{
	/// <summary>
	/// Set by ReachHideout and set again by TravelToTheSuburb once the location has loaded, so
	/// helpers always act on the current scene's local player.
	/// </summary>
	FPP_Player player;

	/// <summary>
	/// Reads through player, so it can only be used after ReachHideout. Tests take the tool items
	/// to buy from its fields.
	/// </summary>
	MinigameManager Tools => player.minigameManager;

	/// <summary>In the hideout with the player spawned and ready; the intro camera of the first visit is skipped with Esc, as a player does.</summary>
	void ReachHideout()
	{
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		// The intro is skipped before player is read, so the helpers never act while the intro
		// camera has control.
		SkipHideoutIntro();
		player = WorldManager.Instance.localPlayer;
	}

	/// <summary>The thing lying in the scene whose item this is, if any.</summary>
	static Pickupable Lying(Item item) => Array.Find(UnityEngine.Object.FindObjectsOfType<Pickupable>(), p => p.assignedItem == item);

	/// <summary>The player looks at what lies there and picks it up with Interact.</summary>
	void PickUp(Pickupable thing)
	{
		LookAt(thing);
		Press("Interact");
		// Waits until interaction is allowed again, which the test takes as the pick-up having
		// finished.
		Assert.True(Engine.RunUntil(() => player.CheckIfCanInteract(), 120));
		// Unity's overloaded == makes a destroyed object compare equal to null even though the C#
		// reference still exists, so this proves the pickup was removed from the scene.
		Assert.True(thing == null);
	}

	/// <summary>The player's click on a button of a screen, as the event system delivers it.</summary>
	static void UIClick(Component under, string name)
	{
		// The true argument includes inactive children, so buttons on store pages not shown yet
		// are still found. The name must match exactly, and a miss leaves button null, so the next
		// line throws.
		Button button = Array.Find(under.GetComponentsInChildren<Button>(true), b => b.name == name);
		PointerClick(button.gameObject);
	}

	/// <summary>Orders the tools on the computer store's page with money that the test gives, waits for the drone's box to land
	/// and break open, and picks up each tool.</summary>
	void Buy(params Item[] tools)
	{
		// The money is added before the order so that checkout can be paid.
		WM.RPC_AddMoney(2000);
		Computer pc = Face<Computer>("Computer");
		Press("Interact");
		UIClick(pc, "Store");
		foreach (Item tool in tools)
		{
			// Each tool's button is found by the tool's itemName and added to the cart, so all
			// tools arrive in a single order.
			UIClick(pc, tool.itemName);
			UIClick(pc, "Add to cart");
		}
		UIClick(pc, "Checkout");
		UIClick(pc, "Order");
		// Leaves the computer screen so the player is free to move to the delivered items.
		Press("Escape");
		// Allows up to 1800 frames for the drone drop, and waits until every tool, not just the
		// first, lies in the scene.
		Assert.True(Engine.RunUntil(() => Array.TrueForAll(tools, t => Lying(t) != null), 60 * 30));
		// The extra frames let the broken-open box's contents settle, since LookAt aims at each
		// item's collider centre.
		Engine.RunFrames(60);
		foreach (Item tool in tools) PickUp(Lying(tool));
	}

	/// <summary>Takes the item in hand with its slot's number key.</summary>
	void Hold(Item item)
	{
		// Slot indices are zero-based and the number keys start at 1, so slot 2 is selected with
		// Alpha3.
		int slot = player.inventory.itemSlots.FindIndex(s => s.assignedItem == item);
		Assert.True(Engine.RunUntil(() => player.CheckIfCanInteract(), 120));
		Key(KeyCode.Alpha1 + slot);
		// Confirms that the key press moved currentItemIndex onto the wanted item.
		Assert.Same(item, player.inventory.itemSlots[player.inventory.currentItemIndex].assignedItem);
	}

	/// <summary>Picks up the skill's book where it lies and reads it with the point of a level that the test's XP brings.</summary>
	void Learn(string skill)
	{
		// Adds exactly the XP still missing for the next level. For example, with
		// nextLevelExperience 100 and currentExperience 40 it adds 60, giving one level and its
		// point to spend on the book.
		WM.RPC_AddXP(player.skillManager.nextLevelExperience - player.skillManager.currentExperience);
		// Gives the level-up two frames to apply before the book is read.
		Engine.RunFrames(2);
		// Books are found by the skill id plus " book", for example "hackerSkill book".
		Pickupable book = GameObject.Find(skill + " book").GetComponent<Pickupable>();
		// The item is taken before PickUp, because picking up destroys the pickupable it is read
		// from.
		Item item = book.assignedItem;
		PickUp(book);
		Hold(item);
		Press("Use");
		Assert.True(player.skillManager.CheckIfSkillLearned(skill));
	}

	/// <summary>Walks up to a thing of the scene and looks at it.</summary>
	T Face<T>(string name) where T : Component
	{
		// GameObject.Find needs the exact object name. The component is searched in children too,
		// so a trigger below a named root is found.
		T target = GameObject.Find(name).GetComponentInChildren<T>();
		LookAt(target);
		return target;
	}

	/// <summary>Stands the player on the floor a step in front of the thing (on its near side along z), looking at its middle, until the interaction hub has it.</summary>
	void LookAt(Component target)
	{
		// Aims at the collider's bounds centre rather than the transform's origin.
		Vector3 at = target.GetComponent<Collider>().bounds.center;
		// Puts the player's feet near the floor, 1.2 units on the -z side of the target, so each
		// target must be reachable from that side.
		player.SetPlayerPosition(new Vector3(at.x, 0.1f, at.z - 1.2f), Vector3.zero);
		// One frame lets the camera follow the new position before its height is read.
		Engine.Frame();
		// drop is how far the camera sits above the target's centre.
		float drop = player.cameraTransform.position.y - at.y;
		// The pitch is atan2(drop, 1.2) converted to degrees, and a positive x rotation tilts a
		// Unity camera downward. For example, with drop 1.2 it is atan2(1.2, 1.2), which is 45
		// degrees.
		player.cameraTransform.localRotation = Quaternion.Euler((float)(Math.Atan2(drop, 1.2) * 180.0 / Math.PI), 0f, 0f);
		// The detection must land on this exact object and interaction must be allowed. Either
		// alone is not enough for a following Interact to reach it.
		Assert.True(Engine.RunUntil(() => player.currentDetected == target.gameObject && player.CheckIfCanInteract(), 60));
		Engine.RunFrames(5);
		// Checked again after five frames so that a detection that flickers away from the target
		// fails here, not later inside a minigame.
		Assert.Same(target.gameObject, player.currentDetected);
	}

	static void Press(string action, int frames = 1, int after = 1) => PressAction(action, frames, after);

	static void Key(KeyCode key)
	{
		// The key is held down for one frame and released on the next, so the game sees both the
		// press and the release.
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
		Engine.Frame();
	}

	/// <summary>
	/// Returns null when no such component is active. Tests use this both to get the running
	/// minigame and, through Assert.Null, to prove it closed.
	/// </summary>
	static T Running<T>() where T : MonoBehaviour => UnityEngine.Object.FindObjectOfType<T>();

	/// <summary>From the hideout, the host uses the pinboard, clicks the suburb and starts the job; the location loads with the player's items.</summary>
	void TravelToTheSuburb()
	{
		// The pinboard singleton only accepts use once it knows its player, so the test waits for
		// that first.
		Assert.True(Engine.RunUntil(() => Pinboard.Instance.player != null, 60));
		Pinboard pinboard = Face<PinboardActivator>("PinboardActivator").pinboard;
		Press("Interact");
		Assert.True(pinboard.pinboardActive);
		// The suburb's button carries the location scene's name.
		UIClick(pinboard, GameScenes.Location);
		UIClick(pinboard.summaryButtons.transform, "Start job");
		// Scene loading, player spawn and world readiness are covered by one long wait of up to
		// 3000 frames.
		Assert.True(Engine.RunUntil(() => ActiveScene == GameScenes.Location && WM != null && WM.localPlayer != null && WM.localPlayer.spawnedAndReady && WM.isReadyToPlay(), 3000));
		Engine.RunFrames(120);
		// The location has its own local player, so the field is switched to it.
		player = WM.localPlayer;
	}

	[Fact]
	public void TheSimpleLockpickBoughtAtHomeFindsTheSweetSpotOfTheSuburbsBackDoor()
	{
		ReachHideout();
		Buy(Tools.simpleLockpickItem);
		TravelToTheSuburb();
		Openable door = Face<Openable>("Back door");
		// Checks that the lockpick bought in the hideout was carried to the location and is
		// already in hand.
		Assert.Same(player.minigameManager.simpleLockpickItem, player.inventory.itemSlots[player.inventory.currentItemIndex].assignedItem);
		Press("Interact");
		BasicLockpickMinigame game = Running<BasicLockpickMinigame>();
		Assert.True(player.minigameActive);
		Assert.True(Engine.RunUntil(() =>
		{
			// off is the signed gap between the pick's angle and the lock's sweet spot.
			float off = game.lockpick.rotY - game.unlockAngle;
			// Drives Mouse X at full strength by the sign of off and releases it within 2 degrees.
			// For example, with rotY 30 and unlockAngle 12, off is 18 and the axis is 1. At an off
			// of 1.5 the axis is 0 and the wait ends.
			ReInput.SetAxis("Mouse X", Math.Abs(off) < 2f ? 0f : Math.Sign(off));
			return Math.Abs(off) < 2f;
		}, 300));
		// Rotate lock is held only once the pick sits on the sweet spot, and is kept down until
		// the door reports unlocked.
		ReInput.SetButton("Rotate lock", true);
		Assert.True(Engine.RunUntil(() => !door.isLocked, 300));
		ReInput.SetButton("Rotate lock", false);
		Assert.True(door.unlockedByPlayer);
		Engine.RunFrames(60);
		// After 60 frames the minigame object must be gone and the player's minigame flag cleared.
		Assert.Null(Running<BasicLockpickMinigame>());
		Assert.False(player.minigameActive);
	}

	[Fact]
	public void TheBobbyPinSetsEachPinAtItsTensionAndPushedTooFarItSlipsAndWears()
	{
		ReachHideout();
		Buy(Tools.bobbyPinItem);
		Openable door = Face<Openable>("BobbyPinDoor");
		Press("Interact");
		AdvancedLockpickMinigame game = Running<AdvancedLockpickMinigame>();
		// Three pins here, and the loop below sets each of them in turn.
		Assert.Equal(3, game.maxPins);
		// One frame lets the minigame start before any input arrives.
		Engine.Frame();
		ReInput.SetButton("Use", true);
		// A full downward push drives pin 0 past its tension until it slips and turns inactive.
		ReInput.SetAxis("Mouse Y", -1f);
		Assert.True(Engine.RunUntil(() => !game.pins[0].isActive, 300));
		ReInput.SetAxis("Mouse Y", 0f);
		ReInput.SetButton("Use", false);
		// The slip wears the pin in slot 0 by an amount between 20 and 25.
		Assert.InRange(player.inventory.itemSlots[0].ReturnCurrentDamage(), 20f, 25f);
		// The slipped pin becomes active again, and the extra frames let it settle before the
		// careful pass.
		Assert.True(Engine.RunUntil(() => game.pins[0].isActive, 120));
		Engine.RunFrames(30);
		for (int i = 0; i < game.maxPins; i++)
		{
			AdvancedPin pin = game.pins[i];
			ReInput.SetButton("Use", true);
			// A gentle push of -0.3 stops at the point where the pin can be set.
			ReInput.SetAxis("Mouse Y", -0.3f);
			Assert.True(Engine.RunUntil(() => pin.canUnlock, 300));
			ReInput.SetAxis("Mouse Y", 0f);
			ReInput.SetButton("Use", false);
			// After Use is released, 40 frames pass before the pin must report unlocked.
			Engine.RunFrames(40);
			Assert.True(pin.isUnlocked);
		}
		Assert.False(door.isLocked);
	}

	[Fact]
	public void TheMasterLockIsPickedByLearningEachTurnFromTheFailures()
	{
		ReachHideout();
		Buy(Tools.bobbyPinItem);
		Learn("advancedLockpickSkill");
		Learn("masterLockpickSkill");
		Hold(Tools.bobbyPinItem);
		Openable door = Face<Openable>("MasterLockDoor");
		Press("Interact");
		MasterLockpickMinigame game = Running<MasterLockpickMinigame>();
		var learned = new System.Collections.Generic.List<string>();
		// learned holds the turns found so far. It is capped at 4, so a lock that never opens
		// stops the loop.
		while (door.isLocked && learned.Count < 4)
		{
			Press("Minigame left");
			// If currentUnlock passed the count of known turns, left was the next step and is
			// recorded.
			if (game.currentUnlock > learned.Count)
			{
				learned.Add("Minigame left");
				continue;
			}
			// Otherwise the step is taken to be right, and the whole known sequence is pressed
			// again from its first turn. With a lock of left, right, left, the rounds record left,
			// then right, then left, and the list ends with 3 entries.
			learned.Add("Minigame right");
			foreach (string turn in learned) Press(turn);
		}
		Assert.False(door.isLocked);
		Assert.Equal(3, learned.Count);
	}

	[Fact]
	public void ThePadlockOpensOnItsCodeAndUnlocksTheDoorItHangsOn()
	{
		ReachHideout();
		Padlock padlock = Face<Padlock>("Padlock");
		Openable door = padlock.assignedDoors[0];
		// The padlock draws its code at runtime, so the test waits for all four digits.
		Assert.True(Engine.RunUntil(() => padlock.code.Length == 4, 60));
		Press("Interact");
		Running<PadlockMinigame>();
		foreach (char digit in padlock.code)
		{
			// Each wheel is stepped with D one time fewer than its digit, then confirmed with S.
			// For example, '3' gives two D presses and '1' gives none.
			for (int n = 1; n < digit - '0'; n++) Key(KeyCode.D);
			Key(KeyCode.S);
		}
		Engine.RunFrames(40);
		Assert.False(door.isLocked);
		// Unity's null check shows that the padlock object was destroyed on opening.
		Assert.True(padlock == null);
		Engine.RunFrames(60);
		Assert.Null(Running<PadlockMinigame>());
	}

	[Fact]
	public void TheKeypadCodeUnlocksTheDoorsItGuardsAndTheVaultsAdvancedKeypadHasItsOwnPad()
	{
		ReachHideout();
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		// The keypad's code minigame is opened with the Relock action.
		Press("Relock");
		KeypadMinigame game = Running<KeypadMinigame>();
		// Each code character is clicked on the button whose key matches it.
		foreach (char digit in keypad.code) MouseClick(game.keypadButtonsInOrder.Find(b => b.key == digit.ToString()));
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
		// Unlocking also removes the scene's Note object.
		Assert.Null(GameObject.Find("Note"));
		Engine.RunFrames(60);
		Assert.Null(Running<KeypadMinigame>());
		Assert.False(player.minigameActive);

		Keypad vault = Face<Keypad>("AdvancedKeypad");
		// The vault keypad starts with 4 fuse attempts.
		Assert.Equal(4, vault.attemptsLeftForFuse);
		Press("Relock");
		game = Running<KeypadMinigame>();
		// The instance name shows that the vault opened the advanced prefab, not the plain
		// keypad's.
		Assert.Equal("AdvancedKeypadMinigame(Clone)", game.name);
		foreach (char digit in vault.code) MouseClick(game.keypadButtonsInOrder.Find(b => b.key == digit.ToString()));
		Assert.True(vault.isUnlocked);
		Assert.False(vault.assignedDoors[0].isLocked);
	}

	[Fact]
	public void PullingTheFusesInTheirOrderCutsTheKeypadsPower()
	{
		ReachHideout();
		Learn("hackerSkill");
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		Press("Interact");
		FuseMinigame game = Running<FuseMinigame>();
		MouseClick(game.fuses[0]); // the loop clicks this one again once it is out: that is no wrong fuse
		// ToArray takes a copy, because clicking fuses can change the minigame's fuses list during
		// the loop.
		foreach (Fuse fuse in game.fuses.ToArray()) MouseClick(fuse);
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
		// All 6 fuse attempts remain, so the repeated click on fuse 0 was not counted as a
		// mistake.
		Assert.Equal(6, keypad.attemptsLeftForFuse);
	}

	[Fact]
	public void TheElectronicSafesCodeOpensIt()
	{
		ReachHideout();
		ElectronicSafe safe = GameObject.Find("ElectronicSafe").GetComponent<ElectronicSafe>();
		// The trigger must first appear and then disappear before the safe counts as set up.
		// mainObj must then be active.
		Assert.True(Engine.RunUntil(() => safe.itemTrigger.gameObject.activeSelf, 600));
		Assert.True(Engine.RunUntil(() => !safe.itemTrigger.gameObject.activeSelf, 120));
		Assert.True(safe.mainObj.activeSelf);
		Face<ElectronicSafe>("ElectronicSafe");
		Press("Relock");
		ElectronicSafeMinigame game = Running<ElectronicSafeMinigame>();
		// Pressing Enter with no digits uses up one attempt, leaving 2.
		MouseClick(game.keypadButtonsInOrder.Find(k => k.enterKey));
		Assert.Equal(2, safe.attemptsLeft);
		// Digits are only entered after the display has finished resetting.
		Assert.True(Engine.RunUntil(() => !game.resetting, 60));
		foreach (char digit in safe.code) MouseClick(game.keypadButtonsInOrder.Find(k => k.key == digit.ToString()));
		MouseClick(game.keypadButtonsInOrder.Find(k => k.enterKey));
		// The ElectronicSafe component is destroyed while its GameObject stays in the scene.
		Assert.True(safe == null);
		Assert.NotNull(GameObject.Find("ElectronicSafe"));
		Engine.RunFrames(60);
		Assert.Null(Running<ElectronicSafeMinigame>());
	}

	[Fact]
	public void TheElectronicSafesFuseBoxTakesTheSecondHackerSkillWhichTheFirstOneComesBefore()
	{
		ReachHideout();
		// 30 XP is added to gain a skill point before the first hacker skill is known.
		WM.RPC_AddXP(30);
		Engine.RunFrames(2);
		Pickupable book = GameObject.Find("hackerSkill2 book").GetComponent<Pickupable>();
		Item second = book.assignedItem;
		PickUp(book);
		Hold(second);
		Press("Use");
		// Reading the second book first is refused, and the book stays in the inventory for later.
		Assert.False(player.skillManager.CheckIfSkillLearned("hackerSkill2"));
		Learn("hackerSkill");
		ElectronicSafe safe = Face<ElectronicSafe>("ElectronicSafe");
		// Without hackerSkill2 the safe blocks interaction, so Interact opens no fuse minigame.
		Assert.True(player.currentObjectBlockInteract);
		Press("Interact");
		Assert.Null(Running<FuseMinigame>());

		Hold(second);
		Press("Use");
		Assert.True(player.skillManager.CheckIfSkillLearned("hackerSkill2"));
		Face<ElectronicSafe>("ElectronicSafe");
		Press("Interact");
		FuseMinigame game = Running<FuseMinigame>();
		// Fuse 1 is the wrong one here and leaves 3 fuse attempts.
		MouseClick(game.fuses[1]);
		Assert.Equal(3, safe.attemptsLeftForFuse);
		Engine.RunFrames(60);
		foreach (Fuse fuse in game.fuses.ToArray()) MouseClick(fuse);
		// Cutting every fuse destroys the safe component.
		Assert.True(safe == null);
	}

	[Fact]
	public void TheSafesDialTurnsRightLeftRightToItsThreeNumbersWithTheStethoscopeOnIt()
	{
		ReachHideout();
		// The stethoscope item is read from the safe minigame prefab that the minigame manager
		// holds.
		Item stethoscope = Tools.safeMinigame.GetComponent<SafeMinigame>().stethoItem;
		Buy(stethoscope);
		Safe safe = Face<Safe>("PracticeSafe");
		Assert.True(Engine.RunUntil(() => safe.values.Count == 3, 300));
		// The combination is copied before playing, because safe.values ends up different from it.
		int[] combination = safe.values.ToArray();
		Press("Interact");
		SafeMinigame game = Running<SafeMinigame>();
		Assert.True(game.usingStetho);
		// A short turn with no trailing frame must not yet show either direction arrow.
		Press("Minigame left", 2, 0);
		Assert.False(game.arrowLeft.enabled || game.arrowRight.enabled);
		Engine.RunFrames(60);
		// Quicker rotation stays held for all three numbers.
		ReInput.SetButton("Quicker safe rotation", true);
		for (int i = 0; i < 3; i++)
		{
			// Turns go right, left, right for values 0, 1 and 2.
			string turn = i == 1 ? "Minigame left" : "Minigame right";
			ReInput.SetButton(turn, true);
			// The dial stops when its whole number matches, so 37.8 counts as 37.
			Assert.True(Engine.RunUntil(() => Mathf.FloorToInt(game.currentNumber) == combination[i], 60 * 60));
			ReInput.SetButton(turn, false);
			// Releasing the turn records the number and moves currentValueIndex on by one.
			Assert.True(Engine.RunUntil(() => game.currentValueIndex == i + 1, 60));
		}
		ReInput.SetButton("Quicker safe rotation", false);
		Assert.Equal(combination, safe.discoveredValues);
		Assert.NotEqual(combination, safe.values);
		Engine.RunFrames(70);
		Assert.Null(Running<SafeMinigame>());
	}

	/// <summary>Waits until the click minigame's arrow points into its area (or away from it), then clicks; the engine's trigger tells the area.</summary>
	static void ClickInArea(ClickMinigame game, bool inArea = true)
	{
		// The click area and the arrow tip are compared through their 2D colliders' bounds.
		Collider2D zone = game.clickArea.GetComponentInChildren<Collider2D>(), tip = game.arrowRotate.GetComponentInChildren<Collider2D>();
		Assert.True(Engine.RunUntil(() =>
		{
			Vector3 off = tip.bounds.center - zone.bounds.center;
			// A hit needs the tip's centre within 15 units on x and 10 on y of the zone's centre.
			// A miss needs the two bounds not to touch at all.
			return inArea ? Math.Abs(off.x) < 15f && Math.Abs(off.y) < 10f : !zone.bounds.Intersects(tip.bounds);
		}, 300));
		Press("Minigame click");
	}

	[Fact]
	public void ClickingTheTimingAreasThreeTimesOpensTheWindowShutter()
	{
		ReachHideout();
		WindowShutter shutter = Face<WindowShutterTrigger>("ShutterPanel").assignedShutter;
		Press("Interact");
		ClickMinigame game = Running<ClickMinigame>();
		for (int i = 0; i < 3; i++) ClickInArea(game);
		Assert.Equal(3, game.currentClick);
		// With three clicks done, the shutter reports inactive.
		Assert.False(shutter.isActive);
		Engine.RunFrames(60);
		Assert.Null(Running<ClickMinigame>());
	}

	[Fact]
	public void TheCarAlarmPanelIsSilencedByTimedClicksAndSetOffByAMistimedOne()
	{
		ReachHideout();
		Learn("hackerSkill");
		CarController locked = Face<CarAlarm>("LockedCar").carScript;
		Press("Interact");
		ClickMinigame game = Running<ClickMinigame>();
		for (int i = 0; i < 3; i++) ClickInArea(game);
		// Three timed clicks remove the locked car's alarm, and 60 frames later its trigger object
		// is off.
		Assert.False(locked.hasAlarm);
		Engine.RunFrames(60);
		Assert.False(locked.alarmTrigger.activeSelf);

		CarController old = Face<CarAlarm>("OldCar").carScript;
		Press("Interact");
		// A click made only when the arrow is clear of the area sets off the old car's alarm and
		// spawns an alert.
		ClickInArea(Running<ClickMinigame>(), false);
		Assert.True(old.alarmTriggered);
		Assert.NotNull(GameObject.Find("CarAlarmAlert(Clone)"));
	}

	[Fact]
	public void MatchingTheSymbolsAtTheHackermansTableUnlocksTheElectronicsOnIt()
	{
		ReachHideout();
		Learn("hackerSkill");
		Pickupable laptop = GameObject.Find("Locked Laptop").GetComponent<Pickupable>();
		HackermansTable table = Face<HackermansTable>("HackermansTable");
		Assert.True(table.detectedLockedElectronic);
		Press("Interact");
		SymbolMinigame game = Running<SymbolMinigame>();
		RandomSymbol first = game.randomizers[0], second = game.randomizers[1];
		// Shows is true when a randomizer currently displays the target symbol stored at its
		// symbolIndex.
		bool Shows(RandomSymbol symbol) => symbol.spawnedSymbol != null && symbol.spawnedSymbol.name == game.randomizedSymbols[symbol.symbolIndex].name;
		// Waits for the first symbol to match while not every symbol does, so a wrong click is
		// still possible.
		Assert.True(Engine.RunUntil(() => Shows(first) && !game.randomizers.TrueForAll(Shows), 300));
		UIClick(first, first.name);
		Assert.True(first.isCorrect);
		// The second randomizer is clicked while it shows a mismatch.
		Assert.True(Engine.RunUntil(() => second.spawnedSymbol != null && !Shows(second), 300));
		UIClick(second, second.name);
		Assert.Same(game.fail, game.sfxSource.lastOneShot);
		// The wrong click plays the fail sound and clears the progress of the first symbol.
		Assert.False(first.isCorrect);
		// Each frame, every matching and not yet correct symbol is clicked, until the laptop item
		// is renamed "Laptop".
		Assert.True(Engine.RunUntil(() =>
		{
			foreach (RandomSymbol symbol in game.randomizers)
			{
				if (!symbol.isCorrect && Shows(symbol)) UIClick(symbol, symbol.name);
			}
			return laptop.assignedItem.itemName == "Laptop";
		}, 60 * 30));
		Assert.False(laptop.assignedItem.isElectronicallyLocked);
	}

	[Fact]
	public void DrillingTheCarsDoorLockOpensItAndSetsOffItsAlarmButDrillingPastTheSpotSlips()
	{
		ReachHideout();
		Learn("carTheftSkill");
		CarController car = GameObject.Find("LockedCar").GetComponent<CarController>();
		// The drill is the car's requiredItem, bought like any tool.
		Buy(car.requiredItem);
		Face<CarTrigger>("LockedCar");
		Press("Interact");
		DrillMinigame game = Running<DrillMinigame>();
		ReInput.SetButton("Use", true);
		// Holding Use past the spot ends with the fail clip.
		Assert.True(Engine.RunUntil(() => game.sfx.lastOneShot == game.failClip, 60 * 10));
		ReInput.SetButton("Use", false);
		// After release the drill must travel back below x -0.24 while the car stays locked.
		Assert.True(Engine.RunUntil(() => game.drillObj.localPosition.x < -0.24f, 60));
		Assert.True(car.isLocked);
		ReInput.SetButton("Use", true);
		// The second try lets go as soon as the drill passes xPosToClick.
		Assert.True(Engine.RunUntil(() => game.drillObj.localPosition.x > game.xPosToClick, 60 * 10));
		ReInput.SetButton("Use", false);
		Assert.True(Engine.RunUntil(() => !car.isLocked, 60));
		Assert.True(car.alarmTriggered);
		Engine.RunFrames(60);
		Assert.Null(Running<DrillMinigame>());
		// A successful drill wears the held item by 10.
		Assert.Equal(10f, player.inventory.itemSlots[player.inventory.currentItemIndex].ReturnCurrentDamage());
	}

	[Fact]
	public void HotwiringTheIgnitionStartsTheCarAndThePlayerDrivesOff()
	{
		ReachHideout();
		Learn("carTheftSkill");
		CarController car = Face<CarTrigger>("OldCar").carScript;
		Press("Interact");
		HotwireMinigame game = Running<HotwireMinigame>();
		// The first three holes outside randomHoles are the wrong wires, and they send the
		// minigame into its reset.
		foreach (HotwireHole hole in game.holes.FindAll(h => !game.randomHoles.Contains(h)).GetRange(0, 3)) MouseClick(hole);
		Assert.True(Engine.RunUntil(() => game.resetting, 120));
		Assert.True(car.requiresIgnitionHack);
		Assert.True(Engine.RunUntil(() => !game.resetting, 120));
		// Clicking randomHoles in list order, on a copy, completes the hotwire and the player
		// drives off.
		foreach (HotwireHole hole in game.randomHoles.ToArray()) MouseClick(hole);
		Assert.True(Engine.RunUntil(() => !car.requiresIgnitionHack, 60));
		Assert.True(Engine.RunUntil(() => player.drivingCar, 120));
		Assert.Same(car, WorldManager.Instance.carManager.currentCar);
		Assert.True(car.engineOn);
	}

	[Fact]
	public void CuttingAlongTheWindowsEdgesDropsTheGlass()
	{
		ReachHideout();
		Buy(Tools.glassKnifeItem);
		CustomWindow window = Face<CustomWindow>("CustomWindow");
		GameObject glass = window.GetComponent<Destroyable>().deactivate;
		Press("Interact");
		Running<WindowMinigame>();
		ReInput.SetButton("Use", true);
		Assert.True(Engine.RunUntil(() =>
		{
			// The cut edge that is currently active sets the direction of the push.
			WindowCutAngle cut = Array.Find(UnityEngine.Object.FindObjectsOfType<WindowCutAngle>(), c => c.isActive);
			// Mouse X is pushed to +1 on edges that run along positive x, and Mouse Y to -1 on
			// edges that run along negative y. Otherwise each axis is 0.
			ReInput.SetAxis("Mouse X", cut != null && cut.positiveX ? 1f : 0f);
			ReInput.SetAxis("Mouse Y", cut != null && cut.negativeY ? -1f : 0f);
			return !glass.activeSelf;
		}, 60 * 10));
		ReInput.SetButton("Use", false);
		Assert.True(window.enterables.activeSelf);
		Engine.RunFrames(70);
		Assert.Null(Running<WindowMinigame>());
		// Cutting the glass wears the knife in slot 0 by 7.5.
		Assert.Equal(7.5f, player.inventory.itemSlots[0].ReturnCurrentDamage());
	}

	[Fact]
	public void ANoteShowsTheCodeOfItsKeypad()
	{
		ReachHideout();
		Note note = Face<Note>("Note");
		Assert.True(Engine.RunUntil(() => note.assignedKeypad.codeGenerated, 300));
		Press("Interact");
		NoteMinigame reading = Running<NoteMinigame>();
		// The note's text shows its keypad's code exactly.
		Assert.Equal(note.assignedKeypad.code, reading.mainTxt.text);
		Press("Escape");
		Assert.Null(Running<NoteMinigame>());
		Assert.False(player.minigameActive);
	}

	[Fact]
	public void TheRemoteHackToolStopsItsBarsOnTheMarksAndUnlocksTheChosenKeypad()
	{
		// A fixed seed makes the random values of this run repeatable.
		UnityEngine.Random.InitState(1);
		ReachHideout();
		Weapon tool = player.weaponManager.weapons.Find(w => w.name == "Remote Hack Tool");
		Buy(tool.assignedItem);
		RemoteHackTool screen = tool.FPP_Object.GetComponent<RemoteHackTool>();
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		// Two keypads must be in range. Next keypad then cycles currentKeypadIndex until the
		// wanted one is selected.
		Assert.True(Engine.RunUntil(() => screen.nearbyKeypads.Count == 2, 300));
		while (screen.nearbyKeypads[screen.currentKeypadIndex] != keypad) Press("Next keypad");
		Press("Use");
		HackBar first = screen.bars[0];
		Engine.RunFrames(10);
		// Use is pressed while the first bar is more than 10 units off its mark, which must show
		// the fail animation.
		Assert.True(Engine.RunUntil(() => first.isActive && Math.Abs(first.movingBar.anchoredPosition.x - first.mainBar.anchoredPosition.x) > 10f, 300));
		Press("Use");
		Assert.True(screen.failAnim.gameObject.activeSelf);
		foreach (HackBar bar in screen.bars)
		{
			// Each bar is stopped within 1 unit of its mark.
			Assert.True(Engine.RunUntil(() => bar.isActive && Math.Abs(bar.movingBar.anchoredPosition.x - bar.mainBar.anchoredPosition.x) < 1f, 300));
			Press("Use");
		}
		Engine.Frame();
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
		// One completed hack wears the tool in slot 0 by 5.
		Assert.Equal(5f, player.inventory.itemSlots[0].ReturnCurrentDamage());
	}

	[Fact]
	public void EachBlockedTurnWearsThePickUntilItBreaksAndTheDoorStaysLocked()
	{
		ReachHideout();
		Buy(Tools.bobbyPinItem, Tools.simpleLockpickItem);
		Learn("advancedLockpickSkill");
		Learn("masterLockpickSkill");
		Hold(Tools.bobbyPinItem);
		Face<Openable>("MasterLockDoor");
		Press("Interact");
		MasterLockpickMinigame picking = Running<MasterLockpickMinigame>();
		// Presses the turn opposite to the one chosen by unlocks[0] being 0. It must not advance
		// currentUnlock, and it wears the pin by 6 to 12.
		Press(picking.unlocks[0] == 0 ? "Minigame right" : "Minigame left");
		Assert.Equal(0, picking.currentUnlock);
		Assert.InRange(player.inventory.itemSlots[0].ReturnCurrentDamage(), 6f, 12f);
		Press("Escape");

		Engine.RunFrames(30);
		Hold(Tools.simpleLockpickItem);
		// The slot is stored because the broken pick leaves it empty, and the item can no longer
		// be searched for.
		int slot = player.inventory.currentItemIndex;
		Openable door = Face<Openable>("SimpleLockDoor");
		Press("Interact");
		BasicLockpickMinigame game = Running<BasicLockpickMinigame>();
		// Moves the pick for 60 frames by the sign of unlockAngle, then turns the lock repeatedly
		// until the slot is empty.
		ReInput.SetAxis("Mouse X", game.unlockAngle > 0f ? 1f : -1f);
		Engine.RunFrames(60);
		ReInput.SetAxis("Mouse X", 0f);
		Assert.True(Engine.RunUntil(() =>
		{
			PressAction("Rotate lock", 20, 5);
			return player.inventory.itemSlots[slot].assignedItem == null;
		}, 60 * 60));
		Assert.True(door.isLocked);
		Engine.RunFrames(60);
		Assert.Null(Running<BasicLockpickMinigame>());
		Assert.False(player.minigameActive);
	}

	[Fact]
	public void SmashingThePadlockWithTheCrowbarShakesItInPlaceThenBreaksItOffAndWearsTheCrowbar()
	{
		ReachHideout();
		PickUp(GameObject.Find("Crowbar").GetComponent<Pickupable>());
		Padlock padlock = Face<Padlock>("Padlock");
		Openable door = padlock.assignedDoors[0];
		Vector3 hangs = padlock.transform.localPosition;
		Press("Use");
		Engine.RunFrames(45);
		// One hit leaves the padlock at 180 health, unmoved, with the crowbar worn by 5.
		Assert.Equal(180f, padlock.health);
		Assert.Equal(hangs, padlock.transform.localPosition);
		Assert.Equal(5f, player.inventory.itemSlots[0].ReturnCurrentDamage());
		// A hit every 45 frames continues until the padlock is destroyed, leaving a physics debris
		// object and total wear of 50.
		Assert.True(Engine.RunUntil(() =>
		{
			Press("Use");
			Engine.RunFrames(45);
			return padlock == null;
		}, 60 * 60));
		Assert.False(door.isLocked);
		Assert.NotNull(Running<AddForceDestroyed>());
		Assert.Equal(50f, player.inventory.itemSlots[0].ReturnCurrentDamage());
	}

	[Fact]
	public void WrongFusesAndCodesUseUpTheKeypadsTriesThenItLocksUpAndSoundsTheAlarm()
	{
		ReachHideout();
		Learn("hackerSkill");
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		Press("Interact");
		FuseMinigame fuses = Running<FuseMinigame>();
		// A wrong fuse costs one fuse attempt, leaving 5.
		MouseClick(fuses.fuses[1]);
		Assert.Equal(5, keypad.attemptsLeftForFuse);
		Press("Escape");

		Face<Keypad>("FrontDoorKeypad");
		Press("Relock");
		KeypadMinigame game = Running<KeypadMinigame>();
		// The wrong code is "1111" unless that is the real code, in which case it is "2222".
		string wrong = keypad.code == "1111" ? "2222" : "1111";
		// Three wrong codes, each entered after the display resets, use up every attempt. The
		// keypad then sounds its alarm and blocks the fuse minigame.
		for (int attempt = 0; attempt < 3; attempt++)
		{
			Assert.True(Engine.RunUntil(() => !game.resetting, 120));
			foreach (char digit in wrong) MouseClick(game.keypadButtonsInOrder.Find(b => b.key == digit.ToString()));
		}
		Assert.Equal(0, keypad.attemptsLeft);
		Assert.True(keypad.alarmSource.isPlaying);
		Assert.True(keypad.blockFuseMinigame);
		Assert.True(keypad.assignedDoors[0].isLocked);
		Engine.RunFrames(60);
		Assert.Null(Running<KeypadMinigame>());
	}

	[Fact]
	public void AMistimedClickOnTheShutterSetsOffItsKeypadsAlarmWhereverTheDialsAreaStands()
	{
		ReachHideout();
		Keypad keypad = GameObject.Find("FrontDoorKeypad").GetComponent<Keypad>();
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		WindowShutter shutter = Face<WindowShutterTrigger>("ShutterPanel").assignedShutter;
		UnityEngine.Random.InitState(12); // the dial's area turns to its top, where the minigame below the hideout meets the hideout's floor
		Press("Interact");
		ClickMinigame game = Running<ClickMinigame>();
		Bounds area = game.clickArea.GetComponentInChildren<Collider2D>().bounds;
		// Checks that the seed really put the click area over some 3D collider of the scene.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<Collider>(), c => c.bounds.Intersects(area));
		ClickInArea(game, false);
		// The miss sets off the front door keypad's alarm and leaves the shutter active.
		Assert.True(keypad.alarmSource.isPlaying);
		Assert.True(shutter.isActive);
		Engine.RunFrames(60);
		Assert.Null(Running<ClickMinigame>());
	}

	[Fact]
	public void WhileTheEmergencyPowerRunsCuttingTheKeypadsFusesOpensNothingUntilTheUnitIsCut()
	{
		ReachHideout();
		Learn("hackerSkill");
		Keypad keypad = Face<Keypad>("BackDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		Press("Interact");
		// Cutting every fuse switches the keypad to emergency power and blocks the fuse minigame,
		// so the door stays locked.
		foreach (Fuse fuse in Running<FuseMinigame>().fuses.ToArray()) MouseClick(fuse);
		Assert.True(keypad.isOnEmergencyPower);
		Assert.True(keypad.blockFuseMinigame);
		Assert.True(keypad.assignedDoors[0].isLocked);
		Engine.RunFrames(60);

		Face<EmergencyPowerUnit>("EmergencyPowerUnit");
		Press("Interact");
		foreach (Fuse fuse in Running<FuseMinigame>().fuses.ToArray()) MouseClick(fuse);
		// Cutting the unit's own fuses stops it, and one frame later the keypad is unlocked.
		Assert.False(keypad.emergencyPowerUnit.isWorking);
		Engine.Frame();
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
	}
}
