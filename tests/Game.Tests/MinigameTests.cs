using System;
using Micosmo.SensorToolkit;
using Rewired;
using UnityEngine;
using Xunit;

public class MinigameTests : GameTest
{
	FPP_Player player;

	MinigameManager Tools => player.minigameManager;

	/// <summary>In the hideout with the player spawned and ready; the intro camera of the first visit is skipped with Esc, as a player does.</summary>
	void ReachHideout()
	{
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		SkipHideoutIntro();
		player = WorldManager.Instance.localPlayer;
	}

	void Hold(Item tool)
	{
		player.inventory.AddItem(tool);
		player.inventory.ActivateCurrentSlot();
	}

	/// <summary>Walks up to a thing of the scene and looks at it.</summary>
	T Face<T>(string name) where T : Component
	{
		T target = GameObject.Find(name).GetComponentInChildren<T>();
		player.SetPlayerPosition(target.transform.position - new Vector3(0f, 1.6f, 1.2f), Vector3.zero);
		Assert.True(Engine.RunUntil(() => player.currentDetected == target.gameObject && player.CheckIfCanInteract(), 60));
		Engine.RunFrames(5);
		Assert.Same(target.gameObject, player.currentDetected);
		return target;
	}

	static void Press(string action) => PressAction(action);

	static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Engine.Frame();
		Input.SetKey(key, false);
		Engine.Frame();
	}

	/// <summary>A mouse click on a thing of a minigame: the pointer over its middle as the main camera sees it, then the left button pressed and let go.</summary>
	static void Click(Component target)
	{
		Camera cam = Camera.main;
		Vector3 at = cam.transform.InverseTransformPoint(target.GetComponent<Collider>().bounds.center);
		float focal = Screen.height * 0.5f / (float)Math.Tan(cam.fieldOfView * Math.PI / 360.0);
		Input.mousePosition = new Vector3(Screen.width * 0.5f + at.x / at.z * focal, Screen.height * 0.5f + at.y / at.z * focal, 0f);
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Input.SetMouseButton(0, false);
		Engine.Frame();
	}

	static T Running<T>() where T : MonoBehaviour => UnityEngine.Object.FindObjectOfType<T>();

	[Fact]
	public void TheSimpleLockpickFindsTheSweetSpotAndUnlocksTheDoor()
	{
		ReachHideout();
		Hold(Tools.simpleLockpickItem);
		Openable door = Face<Openable>("SimpleLockDoor");
		Press("Interact");
		BasicLockpickMinigame game = Running<BasicLockpickMinigame>();
		Assert.True(player.minigameActive);
		Assert.True(Engine.RunUntil(() =>
		{
			float off = game.lockpick.rotY - game.unlockAngle;
			ReInput.SetAxis("Mouse X", Math.Abs(off) < 2f ? 0f : Math.Sign(off));
			return Math.Abs(off) < 2f;
		}, 300));
		ReInput.SetButton("Rotate lock", true);
		Assert.True(Engine.RunUntil(() => !door.isLocked, 300));
		ReInput.SetButton("Rotate lock", false);
		Assert.True(door.unlockedByPlayer);
		Engine.RunFrames(60);
		Assert.Null(Running<BasicLockpickMinigame>());
		Assert.False(player.minigameActive);
	}

	[Fact]
	public void TheBobbyPinSetsEachPinAtItsTensionAndUnlocksTheDoor()
	{
		ReachHideout();
		Hold(Tools.bobbyPinItem);
		Openable door = Face<Openable>("BobbyPinDoor");
		Press("Interact");
		AdvancedLockpickMinigame game = Running<AdvancedLockpickMinigame>();
		Assert.Equal(3, game.maxPins);
		Engine.Frame();
		for (int i = 0; i < game.maxPins; i++)
		{
			AdvancedPin pin = game.pins[i];
			ReInput.SetButton("Use", true);
			ReInput.SetAxis("Mouse Y", -0.3f);
			Assert.True(Engine.RunUntil(() => pin.canUnlock, 300));
			ReInput.SetAxis("Mouse Y", 0f);
			ReInput.SetButton("Use", false);
			Engine.RunFrames(40);
			Assert.True(pin.isUnlocked);
		}
		Assert.False(door.isLocked);
		Assert.Equal(0f, player.inventory.itemSlots[0].ReturnCurrentDamage());
	}

	[Fact]
	public void TheMasterLockIsPickedByLearningEachTurnFromTheFailures()
	{
		ReachHideout();
		player.skillManager.LearnSkill("masterLockpickSkill");
		Hold(Tools.bobbyPinItem);
		Openable door = Face<Openable>("MasterLockDoor");
		Press("Interact");
		MasterLockpickMinigame game = Running<MasterLockpickMinigame>();
		var learned = new System.Collections.Generic.List<string>();
		while (door.isLocked && learned.Count < 4)
		{
			Press("Minigame left");
			if (game.currentUnlock > learned.Count)
			{
				learned.Add("Minigame left");
				continue;
			}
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
		Assert.True(Engine.RunUntil(() => padlock.code.Length == 4, 60));
		Press("Interact");
		Running<PadlockMinigame>();
		foreach (char digit in padlock.code)
		{
			for (int n = 1; n < digit - '0'; n++) Key(KeyCode.D);
			Key(KeyCode.S);
		}
		Engine.RunFrames(40);
		Assert.False(door.isLocked);
		Assert.True(padlock == null);
		Engine.RunFrames(60);
		Assert.Null(Running<PadlockMinigame>());
	}

	[Fact]
	public void TheKeypadCodeUnlocksTheDoorsItGuards()
	{
		ReachHideout();
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		Press("Relock");
		KeypadMinigame game = Running<KeypadMinigame>();
		foreach (char digit in keypad.code) Click(game.keypadButtonsInOrder.Find(b => b.key == digit.ToString()));
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
		Assert.Null(GameObject.Find("Note"));
		Engine.RunFrames(60);
		Assert.Null(Running<KeypadMinigame>());
		Assert.False(player.minigameActive);
	}

	[Fact]
	public void PullingTheFusesInTheirOrderCutsTheKeypadsPower()
	{
		ReachHideout();
		player.skillManager.LearnSkill("hackerSkill");
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		Press("Interact");
		FuseMinigame game = Running<FuseMinigame>();
		foreach (Fuse fuse in game.fuses.ToArray()) Click(fuse);
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
		Assert.Equal(6, keypad.attemptsLeftForFuse);
	}

	/// <summary>Physics' part when a safe's item trigger is switched on: it reports the loot lying inside.</summary>
	static void LootSensedIn(TriggerSensor trigger, string loot)
	{
		Assert.True(Engine.RunUntil(() => trigger.gameObject.activeSelf, 600));
		trigger.OnTriggerEnter(GameObject.Find(loot).GetComponent<Collider>());
	}

	[Fact]
	public void TheElectronicSafesCodeOpensIt()
	{
		ReachHideout();
		ElectronicSafe safe = GameObject.Find("ElectronicSafe").GetComponent<ElectronicSafe>();
		LootSensedIn(safe.itemTrigger, "Cash");
		Engine.RunFrames(90);
		Face<ElectronicSafe>("ElectronicSafe");
		Press("Relock");
		ElectronicSafeMinigame game = Running<ElectronicSafeMinigame>();
		Click(game.keypadButtonsInOrder.Find(k => k.enterKey));
		Assert.Equal(2, safe.attemptsLeft);
		Assert.True(Engine.RunUntil(() => !game.resetting, 60));
		foreach (char digit in safe.code) Click(game.keypadButtonsInOrder.Find(k => k.key == digit.ToString()));
		Click(game.keypadButtonsInOrder.Find(k => k.enterKey));
		Assert.True(safe == null);
		Assert.NotNull(GameObject.Find("ElectronicSafe"));
		Engine.RunFrames(60);
		Assert.Null(Running<ElectronicSafeMinigame>());
	}

	[Fact]
	public void TheSafesDialTurnsRightLeftRightToItsThreeNumbers()
	{
		ReachHideout();
		Safe safe = Face<Safe>("PracticeSafe");
		Assert.True(Engine.RunUntil(() => safe.values.Count == 3, 300));
		int[] combination = safe.values.ToArray();
		Press("Interact");
		SafeMinigame game = Running<SafeMinigame>();
		ReInput.SetButton("Quicker safe rotation", true);
		for (int i = 0; i < 3; i++)
		{
			string turn = i == 1 ? "Minigame left" : "Minigame right";
			ReInput.SetButton(turn, true);
			Assert.True(Engine.RunUntil(() => Mathf.FloorToInt(game.currentNumber) == combination[i], 60 * 60));
			ReInput.SetButton(turn, false);
			Assert.True(Engine.RunUntil(() => game.currentValueIndex == i + 1, 60));
		}
		ReInput.SetButton("Quicker safe rotation", false);
		Assert.Equal(combination, safe.discoveredValues);
		Assert.NotEqual(combination, safe.values);
		Engine.RunFrames(70);
		Assert.Null(Running<SafeMinigame>());
	}

	/// <summary>Waits until the click minigame's arrow points into its area (or out of it), doing physics' part for the 2D trigger each frame, then clicks.</summary>
	static void ClickInArea(ClickMinigame game, bool inArea = true)
	{
		Collider zone = game.clickArea.GetComponentInChildren<Collider>(), tip = game.arrowRotate.GetComponentInChildren<Collider>();
		Assert.True(Engine.RunUntil(() =>
		{
			bool inside = zone.bounds.Contains(tip.bounds.center);
			if (inside) game.clickArea.triggerSensor.OnTriggerEnter(tip);
			else game.clickArea.triggerSensor.OnTriggerExit(tip);
			return inside == inArea;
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
		Assert.False(shutter.isActive);
		Engine.RunFrames(60);
		Assert.Null(Running<ClickMinigame>());
	}

	[Fact]
	public void MatchingTheSymbolsAtTheHackermansTableUnlocksTheElectronicsOnIt()
	{
		ReachHideout();
		player.skillManager.LearnSkill("hackerSkill");
		Pickupable laptop = GameObject.Find("Locked Laptop").GetComponent<Pickupable>();
		HackermansTable table = Face<HackermansTable>("HackermansTable");
		table.itemSensor.OnTriggerEnter(laptop.GetComponent<Collider>());
		Assert.True(table.detectedLockedElectronic);
		Press("Interact");
		SymbolMinigame game = Running<SymbolMinigame>();
		Assert.True(Engine.RunUntil(() =>
		{
			foreach (RandomSymbol symbol in game.randomizers)
			{
				if (!symbol.isCorrect && symbol.spawnedSymbol != null && symbol.spawnedSymbol.name == game.randomizedSymbols[symbol.symbolIndex].name)
					symbol.OnClicked();
			}
			return laptop.assignedItem.itemName == "Laptop";
		}, 60 * 30));
		Assert.False(laptop.assignedItem.isElectronicallyLocked);
	}

	[Fact]
	public void DrillingTheCarsDoorLockOpensItAndSetsOffItsAlarm()
	{
		ReachHideout();
		player.skillManager.LearnSkill("carTheftSkill");
		Hold(GameObject.Find("LockedCar").GetComponent<CarController>().requiredItem);
		CarController car = Face<CarTrigger>("LockedCar").carScript;
		Press("Interact");
		DrillMinigame game = Running<DrillMinigame>();
		ReInput.SetButton("Use", true);
		Assert.True(Engine.RunUntil(() => game.drillObj.localPosition.x > game.xPosToClick, 60 * 10));
		ReInput.SetButton("Use", false);
		Assert.True(Engine.RunUntil(() => !car.isLocked, 60));
		Assert.True(car.alarmTriggered);
		Engine.RunFrames(60);
		Assert.Null(Running<DrillMinigame>());
		Assert.Equal(10f, player.inventory.itemSlots[0].ReturnCurrentDamage());
	}

	[Fact]
	public void HotwiringTheIgnitionStartsTheCarAndThePlayerDrivesOff()
	{
		ReachHideout();
		player.skillManager.LearnSkill("carTheftSkill");
		CarController car = Face<CarTrigger>("OldCar").carScript;
		Press("Interact");
		HotwireMinigame game = Running<HotwireMinigame>();
		foreach (HotwireHole hole in game.randomHoles.ToArray()) Click(hole);
		Assert.True(Engine.RunUntil(() => !car.requiresIgnitionHack, 60));
		Assert.True(Engine.RunUntil(() => player.drivingCar, 120));
		Assert.Same(car, WorldManager.Instance.carManager.currentCar);
		Assert.True(car.engineOn);
	}

	[Fact]
	public void CuttingAlongTheWindowsEdgesDropsTheGlass()
	{
		ReachHideout();
		Hold(Tools.glassKnifeItem);
		CustomWindow window = Face<CustomWindow>("CustomWindow");
		GameObject glass = window.GetComponent<Destroyable>().deactivate;
		Press("Interact");
		Running<WindowMinigame>();
		ReInput.SetButton("Use", true);
		Assert.True(Engine.RunUntil(() =>
		{
			WindowCutAngle cut = Array.Find(UnityEngine.Object.FindObjectsOfType<WindowCutAngle>(), c => c.isActive);
			ReInput.SetAxis("Mouse X", cut != null && cut.positiveX ? 1f : 0f);
			ReInput.SetAxis("Mouse Y", cut != null && cut.negativeY ? -1f : 0f);
			return !glass.activeSelf;
		}, 60 * 10));
		ReInput.SetButton("Use", false);
		Assert.True(window.enterables.activeSelf);
		Engine.RunFrames(70);
		Assert.Null(Running<WindowMinigame>());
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
		Assert.Equal(note.assignedKeypad.code, reading.mainTxt.text);
		Press("Escape");
		Assert.Null(Running<NoteMinigame>());
		Assert.False(player.minigameActive);
	}

	[Fact]
	public void TheRemoteHackToolStopsItsBarsOnTheMarksAndUnlocksTheChosenKeypad()
	{
		UnityEngine.Random.InitState(1);
		ReachHideout();
		Weapon tool = player.weaponManager.weapons.Find(w => w.name == "Remote Hack Tool");
		Hold(tool.assignedItem);
		RemoteHackTool screen = tool.FPP_Object.GetComponent<RemoteHackTool>();
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		Assert.True(Engine.RunUntil(() => screen.nearbyKeypads.Count == 2, 300));
		while (screen.nearbyKeypads[screen.currentKeypadIndex] != keypad) Press("Next keypad");
		Press("Use");
		foreach (HackBar bar in screen.bars)
		{
			Assert.True(Engine.RunUntil(() => bar.isActive && Math.Abs(bar.movingBar.anchoredPosition.x - bar.mainBar.anchoredPosition.x) < 1f, 300));
			Press("Use");
		}
		Engine.Frame();
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
		Assert.Equal(5f, player.inventory.itemSlots[0].ReturnCurrentDamage());
	}

	[Fact]
	public void EachBlockedTurnWearsThePickUntilItBreaksAndTheDoorStaysLocked()
	{
		ReachHideout();
		player.skillManager.LearnSkill("masterLockpickSkill");
		player.inventory.AddItem(Tools.bobbyPinItem);
		player.inventory.AddItem(Tools.simpleLockpickItem, 97f);
		player.inventory.currentItemIndex = 0;
		player.inventory.ActivateCurrentSlot();
		Face<Openable>("MasterLockDoor");
		Press("Interact");
		MasterLockpickMinigame picking = Running<MasterLockpickMinigame>();
		Press(picking.unlocks[0] == 0 ? "Minigame right" : "Minigame left");
		Assert.Equal(0, picking.currentUnlock);
		Assert.InRange(player.inventory.itemSlots[0].ReturnCurrentDamage(), 6f, 12f);
		Press("Escape");

		player.inventory.ChangeItemSlotNr(1);
		Openable door = Face<Openable>("SimpleLockDoor");
		Press("Interact");
		BasicLockpickMinigame game = Running<BasicLockpickMinigame>();
		ReInput.SetAxis("Mouse X", game.unlockAngle > 0f ? 1f : -1f);
		Engine.RunFrames(60);
		ReInput.SetAxis("Mouse X", 0f);
		ReInput.SetButton("Rotate lock", true);
		Engine.RunFrames(60);
		ReInput.SetButton("Rotate lock", false);
		Assert.Null(player.inventory.itemSlots[1].assignedItem);
		Assert.True(door.isLocked);
		Assert.Null(Running<BasicLockpickMinigame>());
		Assert.False(player.minigameActive);
	}

	[Fact]
	public void SmashingThePadlockBreaksItOffAndFreesTheDoor()
	{
		ReachHideout();
		Padlock padlock = Face<Padlock>("Padlock");
		Openable door = padlock.assignedDoors[0];
		padlock.RPC_DealDamage(120f, player.Object.Id);
		Assert.True(door.isLocked);
		padlock.RPC_DealDamage(120f, player.Object.Id);
		Engine.Frame();
		Assert.True(padlock == null);
		Assert.False(door.isLocked);
		Assert.NotNull(Running<AddForceDestroyed>());
	}

	[Fact]
	public void WrongFusesAndCodesUseUpTheKeypadsTriesThenItLocksUpAndSoundsTheAlarm()
	{
		ReachHideout();
		player.skillManager.LearnSkill("hackerSkill");
		Keypad keypad = Face<Keypad>("FrontDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		Press("Interact");
		FuseMinigame fuses = Running<FuseMinigame>();
		Click(fuses.fuses[1]);
		Assert.Equal(5, keypad.attemptsLeftForFuse);
		Press("Escape");

		Face<Keypad>("FrontDoorKeypad");
		Press("Relock");
		KeypadMinigame game = Running<KeypadMinigame>();
		string wrong = keypad.code == "1111" ? "2222" : "1111";
		for (int attempt = 0; attempt < 3; attempt++)
		{
			Assert.True(Engine.RunUntil(() => !game.resetting, 120));
			foreach (char digit in wrong) Click(game.keypadButtonsInOrder.Find(b => b.key == digit.ToString()));
		}
		Assert.Equal(0, keypad.attemptsLeft);
		Assert.True(keypad.alarmSource.isPlaying);
		Assert.True(keypad.blockFuseMinigame);
		Assert.True(keypad.assignedDoors[0].isLocked);
		Engine.RunFrames(60);
		Assert.Null(Running<KeypadMinigame>());
	}

	[Fact]
	public void AMistimedClickOnTheShutterSetsOffItsKeypadsAlarm()
	{
		ReachHideout();
		Keypad keypad = GameObject.Find("FrontDoorKeypad").GetComponent<Keypad>();
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		WindowShutter shutter = Face<WindowShutterTrigger>("ShutterPanel").assignedShutter;
		Press("Interact");
		ClickInArea(Running<ClickMinigame>(), false);
		Assert.True(keypad.alarmSource.isPlaying);
		Assert.True(shutter.isActive);
		Engine.RunFrames(60);
		Assert.Null(Running<ClickMinigame>());
	}

	[Fact]
	public void WhileTheEmergencyPowerRunsCuttingTheKeypadsFusesOpensNothingUntilTheUnitIsCut()
	{
		ReachHideout();
		player.skillManager.LearnSkill("hackerSkill");
		Keypad keypad = Face<Keypad>("BackDoorKeypad");
		Assert.True(Engine.RunUntil(() => keypad.codeGenerated, 300));
		Press("Interact");
		foreach (Fuse fuse in Running<FuseMinigame>().fuses.ToArray()) Click(fuse);
		Assert.True(keypad.isOnEmergencyPower);
		Assert.True(keypad.blockFuseMinigame);
		Assert.True(keypad.assignedDoors[0].isLocked);
		Engine.RunFrames(60);

		Face<EmergencyPowerUnit>("EmergencyPowerUnit");
		Press("Interact");
		foreach (Fuse fuse in Running<FuseMinigame>().fuses.ToArray()) Click(fuse);
		Assert.False(keypad.emergencyPowerUnit.isWorking);
		Engine.Frame();
		Assert.True(keypad.isUnlocked);
		Assert.False(keypad.assignedDoors[0].isLocked);
	}
}
