// The minigames: the player's minigame manager with each minigame prefab and the tools and skills they take, and the hideout's practice corner of locked things that start them.
using Fusion;
using HighlightPlus;
using Micosmo.SensorToolkit;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScenes
{
	/// <summary>
	/// Adds a component of type T to a new child object, passing the active flag through to Child,
	/// and returns the component after Blanked. MasterLockpickPrefab and ClickPrefab use false
	/// here, so their lock UI starts on an inactive object.
	/// </summary>
	static T Blank<T>(string name, GameObject parent, bool active = true) where T : Component
	{
		T c = Child(name, parent, active).AddComponent<T>();
		return Blanked(c);
	}

	/// <summary>
	/// Links the player's minigame manager to the player in both directions, registers the skills,
	/// then fills each minigame slot with a built prefab. The hideout practice corner and the
	/// computer store read their items back from this manager, so this must run on the player
	/// prefab first.
	/// </summary>
	static void BuildPlayerMinigames(FPP_Player player)
	{
		GameObject root = player.gameObject;
		MinigameManager manager = Add<MinigameManager>("MinigameManager", root);
		player.minigameManager = manager;
		manager.player = player;
		// Each skill object sits under the skill manager's object, with its ID used as both
		// skillID and skillName. The skills list keeps the order of this array.
		foreach (string id in new[] { "masterLockpickSkill", "hackerSkill", "carTheftSkill", "hackerSkill2" })
		{
			Skill skill = Add<Skill>(id, player.skillManager.gameObject);
			skill.skillID = skill.skillName = id;
			player.skillManager.skills.Add(skill);
		}
		// The lookups run after the loop, when all four skills exist. If "hackerSkill2" were
		// dropped from the array, Find would return null and the next line would throw. If only
		// "hackerSkill" were dropped, otherSkillRequired would be left null.
		Skill hacker2 = player.skillManager.skills.Find(s => s.skillID == "hackerSkill2");
		hacker2.otherSkillRequired = player.skillManager.skills.Find(s => s.skillID == "hackerSkill");
		// The weapon manager stores the GameObject of the dust impact prefab, not its
		// NetworkObject.
		player.weaponManager.genericDustImpact = Prefab<NetworkObject>("Dust Impact").gameObject;

		// Each tool item is stored beside the minigame it opens. The bobby pin serves the advanced
		// lockpick, and the hideout's master lock door also asks for it.
		manager.simpleLockpickItem = ItemAsset("Simple Lockpick");
		manager.simpleLockpickMinigame = BasicLockpickPrefab();
		manager.bobbyPinItem = ItemAsset("Bobby Pin");
		manager.advancedLockpickMinigame = AdvancedLockpickPrefab();
		manager.masterLockpickMinigame = MasterLockpickPrefab();
		manager.glassKnifeItem = ItemAsset("Glass Knife");
		manager.windowMinigame = WindowPrefab();
		manager.padlockMinigame = PadlockPrefab();
		// One builder makes both keypads. Only the prefab name tells them apart.
		manager.keypadMinigame = KeypadPrefab("KeypadMinigame");
		manager.advancedKeypadMinigame = KeypadPrefab("AdvancedKeypadMinigame");
		manager.electronicSafeMinigame = ElectronicSafePrefab();
		// The stethoscope item is kept only on the safe minigame prefab. The practice safe and the
		// store both read it back through GetComponent<SafeMinigame>().stethoItem.
		manager.safeMinigame = SafePrefab(ItemAsset("Stethoscope"));
		manager.drillMinigame = DrillPrefab();
		manager.fuseMinigame = FusePrefab();
		manager.clickMinigame = ClickPrefab();
		manager.hotwireMinigame = HotwirePrefab();
		manager.symbolMinigame = SymbolPrefab();
		manager.noteMinigame = NotePrefab();
		// The returned weapon is ignored here. BuildMinigameStore later finds it in the weapon
		// manager by its name.
		RemoteHackTool(player);
	}

	static GameObject BasicLockpickPrefab()
	{
		BasicLockpickMinigame game = Prefab<BasicLockpickMinigame>("SimpleLockpickMinigame");
		game.innerLock = Child("InnerLock", game.gameObject).transform;
		game.innerLock.localRotation = Quaternion.Euler(-90f, -90f, 90f);
		game.lockpick = Add<LockpickFollow>("Lockpick", game.gameObject);
		// The broken-pick collider is a child of the lockpick and starts disabled. It is the only
		// entry that this code puts in brokenPicks.
		BoxCollider broken = Add<BoxCollider>("BrokenPick", game.lockpick.gameObject);
		broken.enabled = false;
		game.brokenPicks.Add(broken.transform);
		return Blanked(game).gameObject;
	}

	static GameObject AdvancedLockpickPrefab()
	{
		AdvancedLockpickMinigame game = Prefab<AdvancedLockpickMinigame>("AdvancedLockpickMinigame");
		// The broken bobby pin starts inactive and carries a Rigidbody on its "Half" child.
		game.brokenBobby = Child("BrokenBobby", game.gameObject, false);
		Add<Rigidbody>("Half", game.brokenBobby);
		// Four pins are made. Each one is highlightable and holds a back-reference to its
		// minigame, and it is passed through Blanked before it joins the pins list.
		for (int i = 0; i < 4; i++)
		{
			AdvancedPin pin = Add<AdvancedPin>("Pin" + i, game.gameObject);
			pin.gameObject.AddComponent<HighlightEffect>();
			pin.minigame = game;
			game.pins.Add(Blanked(pin));
		}
		return Blanked(game).gameObject;
	}

	static GameObject MasterLockpickPrefab()
	{
		MasterLockpickMinigame game = Prefab<MasterLockpickMinigame>("MasterLockpickMinigame");
		// Adds one rotation per unlock step, turning 20 degrees further each time. For i = 0..3
		// the y angles are -90, -70, -50 and -30, with z fixed at 90.
		for (int i = 0; i < 4; i++) game.rotationsPerUnlock.Add(new Vector3(0f, -90f + 20f * i, 90f));
		// A single lock UI is made, inactive, under a "Locks" child.
		game.lockUI = Blank<MasterLock>("Lock", Child("Locks", game.gameObject), false);
		game.lockUI.minigame = game;
		return Blanked(game).gameObject;
	}

	static GameObject PadlockPrefab()
	{
		PadlockMinigame game = Prefab<PadlockMinigame>("PadlockMinigame");
		// Four numbers are made, each on its own object that carries both a HighlightEffect and a
		// PadlockNumber.
		for (int i = 0; i < 4; i++) game.padlockNrs.Add(Add<HighlightEffect>("Number" + i, game.gameObject).gameObject.AddComponent<PadlockNumber>());
		return Blanked(game).gameObject;
	}

	/// <summary>A minigame's camera, tagged main and drawn over the player's view; the minigame's parts lie in front of it.</summary>
	static GameObject Viewed(Camera cam)
	{
		// The camera is given depth 1, which draws it after any camera of lower depth, so it
		// covers the player's view.
		cam.tag = "MainCamera";
		cam.depth = 1f;
		// Returns the topmost ancestor of the camera. That object, rather than the camera itself,
		// is what the minigame manager field receives.
		return cam.transform.root.gameObject;
	}

	/// <summary>A part that the player clicks, in a grid of columns a metre in front of its minigame's camera.</summary>
	static void Lay(Component part, int i, int columns)
	{
		// Columns are centred on x = 0, 0.15 apart, and each row sits 0.15 lower starting at y =
		// 0.2; i / columns is integer division. Example with 3 columns: i = 9 gives column 0, so x
		// = (0 - 1) × 0.15 = -0.15, and row 3, so y = 0.2 - 0.45 = -0.25.
		part.transform.localPosition = new Vector3((i % columns - (columns - 1) * 0.5f) * 0.15f, 0.2f - i / columns * 0.15f, 1f);
		// Each collider is 0.1 wide on a 0.15 grid, which leaves a 0.05 gap so that neighbouring
		// parts never overlap for a click.
		part.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.02f);
	}

	static GameObject KeypadPrefab(string name)
	{
		KeypadMinigame game = Prefab<KeypadMinigame>(name);
		// Key "0" is the tenth key, index 9. It lands in the fourth row under key "1", as on a
		// phone pad.
		foreach (string key in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" })
		{
			KeypadButton button = Add<HighlightEffect>("Key" + key, game.gameObject).gameObject.AddComponent<KeypadButton>();
			// The list count taken before the Add is this button's index, so the layout follows
			// the order of the array.
			Lay(button, game.keypadButtonsInOrder.Count, 3);
			button.key = key;
			button.minigame = game;
			game.keypadButtonsInOrder.Add(button);
		}
		// Returns the root above the minigame's camera, not game.gameObject.
		return Viewed(Blanked(game).mainCam);
	}

	static GameObject ElectronicSafePrefab()
	{
		ElectronicSafeMinigame game = Prefab<ElectronicSafeMinigame>("ElectronicSafeMinigame");
		game.keysObj = Child("Keys", game.gameObject);
		// Twelve keys fill a 3 by 4 grid. Cancel is at index 9 (bottom left), 0 at index 10
		// (bottom middle) and Enter at index 11 (bottom right).
		foreach (string key in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "Cancel", "0", "Enter" })
		{
			ElectronicSafeKey button = Add<HighlightEffect>("Key" + key, game.keysObj).gameObject.AddComponent<ElectronicSafeKey>();
			Lay(button, game.keypadButtonsInOrder.Count, 3);
			button.cancelKey = key == "Cancel";
			button.enterKey = key == "Enter";
			// Only single-character keys carry key text. Cancel and Enter get an empty key and are
			// told apart by their flags instead.
			button.key = key.Length == 1 ? key : "";
			button.minigame = game;
			game.keypadButtonsInOrder.Add(button);
		}
		return Viewed(Blanked(game).mainCam);
	}

	static GameObject SafePrefab(Item stethoscope)
	{
		SafeMinigame game = Prefab<SafeMinigame>("SafeMinigame");
		game.stethoItem = stethoscope;
		return Blanked(game).gameObject;
	}

	static GameObject DrillPrefab()
	{
		DrillMinigame game = Prefab<DrillMinigame>("DrillMinigame");
		// The drill is offset 0.25 to the left. Its bit is a child of the drill, so it moves with
		// it.
		game.drillObj = Child("Drill", game.gameObject).transform;
		game.drillObj.localPosition = new Vector3(-0.25f, 0f, 0f);
		game.drillRotate = Child("Bit", game.drillObj.gameObject).transform;
		return Blanked(game).gameObject;
	}

	static GameObject FusePrefab()
	{
		FuseMinigame game = Prefab<FuseMinigame>("FuseMinigame");
		// The four fuses form one row of four columns, at x = -0.225, -0.075, 0.075 and 0.225, all
		// at y = 0.2.
		for (int i = 0; i < 4; i++)
		{
			Fuse fuse = Add<Fuse>("Fuse" + i, game.gameObject);
			Lay(fuse, i, 4);
			fuse.minigame = game;
			fuse.highlight = fuse.gameObject.AddComponent<HighlightEffect>();
			fuse.fuseLight = Add<MeshRenderer>("Light", fuse.gameObject).gameObject.AddComponent<FuseLight>();
			game.fuses.Add(Blanked(fuse));
			// The same fuse goes into both lists, so here fuses and fusesByOrder hold the same
			// order.
			game.fusesByOrder.Add(fuse);
		}
		return Viewed(Blanked(game).mainCam);
	}

	static GameObject ClickPrefab()
	{
		ClickMinigame game = Prefab<ClickMinigame>("ClickMinigame");
		GameObject canvas = Child("Canvas", game.gameObject);
		canvas.AddComponent<Canvas>();
		game.clickArea = Child("ClickArea", canvas).AddComponent<ClickArea>();
		game.clickArea.gameObject.AddComponent<RectTransform>();
		game.clickArea.triggerSensor = game.clickArea.gameObject.AddComponent<TriggerSensor2D>();
		// In Unity's 2D physics, trigger contacts need a Rigidbody2D on one side. Making it
		// kinematic keeps physics from moving the click area.
		game.clickArea.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		BoxCollider2D zone = Add<BoxCollider2D>("Zone", game.clickArea.gameObject);
		zone.isTrigger = true;
		// The zone and the arrow's tip are both placed 100 units above their parents. When the
		// arrow turns to face the zone, its tip passes over the zone's trigger.
		zone.transform.localPosition = new Vector3(0f, 100f, 0f);
		zone.size = new Vector2(50f, 30f);
		game.arrowRotate = Child("Arrow", canvas).AddComponent<RectTransform>();
		Add<BoxCollider2D>("Tip", game.arrowRotate.gameObject).transform.localPosition = new Vector3(0f, 100f, 0f);
		game.clickUI = Blank<ClickUI>("Lock", Child("Locks", canvas), false);
		// The three lock icons are blank sprites that carry names only.
		for (int i = 0; i < 3; i++) game.lockIcons.Add(new Sprite { name = "Lock icon" + i });
		return Blanked(game).gameObject;
	}

	static GameObject HotwirePrefab()
	{
		HotwireMinigame game = Prefab<HotwireMinigame>("HotwireMinigame");
		// Six holes with 3 columns make two rows: y = 0.2 for holes 0–2 and y = 0.05 for holes
		// 3–5. Three cables are added after them.
		for (int i = 0; i < 6; i++)
		{
			HotwireHole hole = Add<HotwireHole>("Hole" + i, game.gameObject);
			Lay(hole, i, 3);
			hole.minigame = game;
			game.holes.Add(Blanked(hole));
		}
		for (int i = 0; i < 3; i++) game.cables.Add(Blanked(Add<MeshRenderer>("Cable" + i, game.gameObject).gameObject.AddComponent<HotwireCable>()));
		Blanked(game);
		// Blanked(game) runs before the camera is added. The new camera's root is what the manager
		// field receives.
		return Viewed(Add<Camera>("Camera", game.gameObject));
	}

	static GameObject SymbolPrefab()
	{
		SymbolMinigame game = Prefab<SymbolMinigame>("SymbolMinigame");
		GameObject canvas = Child("Canvas", game.gameObject);
		canvas.AddComponent<Canvas>();
		game.refreshLayout = Add<RefreshLayoutUI>("Layout", canvas);
		GameObject shapes = Child("Symbols", canvas);
		// The three shapes start inactive. The same list object is later handed to every
		// RandomSymbol.
		foreach (string shape in new[] { "Circle", "Square", "Triangle" }) game.allSymbols.Add(Child(shape, shapes, false).AddComponent<RectTransform>().gameObject);
		game.symbolsTopHolder = Child("Code", canvas).AddComponent<RectTransform>();
		// Three randomizers are made, with symbolIndex 0 to 2. Each button's click goes to that
		// symbol's own OnClicked.
		for (int i = 0; i < 3; i++)
		{
			RandomSymbol symbol = Add<RandomSymbol>("Symbol" + i, canvas);
			symbol.gameObject.AddComponent<Animation>();
			symbol.gameObject.AddComponent<Button>().onClick.AddListener(symbol.OnClicked);
			symbol.minigame = game;
			symbol.symbolIndex = i;
			symbol.allSymbols = game.allSymbols;
			game.randomizers.Add(symbol);
		}
		return Blanked(game).gameObject;
	}

	static GameObject WindowPrefab()
	{
		WindowMinigame game = Prefab<WindowMinigame>("WindowMinigame");
		game.knife = Child("Knife", game.gameObject).transform;
		Blanked(game);
		// The cuts are built from last to first, so each cut can point at the one already made
		// after it. Cut1 runs from the top-right corner down to the bottom-right and has no next
		// cut, which ends the chain. Cut0 runs along the top edge and points to Cut1.
		WindowCutAngle next = null;
		Vector3[] corners = { new Vector3(-0.5f, 0.5f, 1f), new Vector3(0.5f, 0.5f, 1f), new Vector3(0.5f, -0.5f, 1f) };
		for (int i = corners.Length - 2; i >= 0; i--)
		{
			WindowCutAngle cut = Blank<WindowCutAngle>("Cut" + i, game.gameObject);
			cut.startPoint.localPosition = corners[i];
			cut.endPoint.localPosition = corners[i + 1];
			cut.positiveX = i == 0;
			cut.negativeY = i == 1;
			cut.knife = game.knife;
			cut.camera = game.mainCam.transform;
			cut.windowMinigame = game;
			cut.nextAngle = next;
			next = cut;
		}
		// After the loop, next holds Cut0, the first cut. Only Cut0 is set active here, and the
		// knife starts at its start point, corners[0].
		next.isActive = true;
		game.knife.localPosition = corners[0];
		return game.gameObject;
	}

	static GameObject NotePrefab()
	{
		NoteMinigame game = Prefab<NoteMinigame>("NoteMinigame");
		return Blanked(game).gameObject;
	}

	/// <summary>The remote keypad hacking tool in the player's hands: its held object carries the tool's screen.</summary>
	static Weapon RemoteHackTool(FPP_Player player)
	{
		Weapon weapon = Tool(player.weaponManager, "Remote Hack Tool");
		RemoteHackTool tool = weapon.FPP_Object.AddComponent<RemoteHackTool>();
		tool.player = player;
		// Four pages start inactive. Page 2 holds the three hack bars and page 1 holds the info
		// layout; pages 0 and 3 get no children here.
		for (int i = 0; i < 4; i++) tool.pages.Add(Child("Page" + i, weapon.FPP_Object, false));
		for (int i = 0; i < 3; i++)
		{
			HackBar bar = Add<HackBar>("Bar" + i, tool.pages[2]);
			bar.toolScript = tool;
			// Each bar gets a target rect and a moving rect as separate children.
			bar.mainBar = Child("Target", bar.gameObject).AddComponent<RectTransform>();
			bar.movingBar = Child("Moving", bar.gameObject).AddComponent<RectTransform>();
			tool.bars.Add(Blanked(bar));
		}
		tool.refreshInfoLayout = Add<RefreshLayoutUI>("Info", tool.pages[1]);
		Blanked(tool);
		return weapon;
	}

	/// <summary>The hideout's practice corner: locked things along a wall, a step apart, each at eye height.</summary>
	static void BuildHideoutMinigames(WorldManager wm)
	{
		// Reads the items from the player prefab's minigame manager. If BuildPlayerMinigames has
		// not run on that prefab, minigameManager is unset and the lines below that read tools
		// fail.
		MinigameManager tools = wm.PlayerPrefab.GetComponent<FPP_Player>().minigameManager;
		wm.carManager = Add<CarManager>("CarManager", wm.gameObject);
		wm.carManager.carCamera = Blank<SCC_Camera>("CarCamera", wm.carManager.gameObject, false);
		// Places run along local x in steps of 2.2. Place 0 is the door at world x = -18, and
		// place 17, the dented car, is at x = -18 + 37.4 = 19.4.
		GameObject corner = Child("PracticeCorner", null);
		corner.transform.position = new Vector3(-18f, 0f, 15f);

		PracticeDoor("SimpleLockDoor", corner, 0).requiredLockpickItem = tools.simpleLockpickItem;
		PracticeDoor("BobbyPinDoor", corner, 1).requiredLockpickItem = tools.bobbyPinItem;
		// This door takes the same bobby pin as BobbyPinDoor, and it also asks for the master
		// lockpick skill.
		Openable master = PracticeDoor("MasterLockDoor", corner, 2);
		master.requiredLockpickItem = tools.bobbyPinItem;
		master.lockpickSkillID = "masterLockpickSkill";

		// The padlock shares place 3 with its door and sits 0.2 closer on z, so it hangs in front
		// of the door.
		Padlock padlock = Place<Padlock>("Padlock", corner, 3, 0.2f);
		padlock.transform.localPosition += new Vector3(0f, 0f, -0.2f);
		padlock.assignedDoors.Add(PracticeDoor("PadlockDoor", corner, 3));
		padlock.impactSounds.Add(new AudioClip { name = "Padlock hit" });
		padlock.impactObj = Prefab<NetworkObject>("Padlock Impact").gameObject;
		padlock.destroyedObj = Prefab<NetworkObject>("DestroyedPadlock").gameObject.AddComponent<AddForceDestroyed>().gameObject;

		// The door argument is built first, so each keypad is linked to the door one place to its
		// left.
		Keypad front = PracticeKeypad("FrontDoorKeypad", corner, 5, PracticeDoor("FrontDoor", corner, 4));
		Keypad back = PracticeKeypad("BackDoorKeypad", corner, 7, PracticeDoor("BackDoor", corner, 6));
		back.keypadName = "Back door";
		back.emergencyPowerUnit = Place<EmergencyPowerUnit>("EmergencyPowerUnit", corner, 8, 0.5f);

		// a closed safe: its walls, and in front its door hinged at the left edge (it swings out and round), which the electronic lock on it keeps shut until the code or the fuses remove the lock
		GameObject box = Child("Electronic safe", corner);
		// 9 × 2.2 = 19.8, the same x and y that Place would give place 9.
		box.transform.localPosition = new Vector3(9 * 2.2f, 1.7f, 0f);
		// The five boxes are the back panel at z = 0.6, the left and right sides at x = ±0.4, and
		// the top and bottom at y = ±0.4. Each is 0.6 deep and centred at z = 0.3. The front, at z
		// = 0, is left to the door plate.
		foreach (var (center, size) in new[] { (new Vector3(0f, 0f, 0.6f), new Vector3(0.8f, 0.8f, 0.05f)), (new Vector3(-0.4f, 0f, 0.3f), new Vector3(0.05f, 0.8f, 0.6f)),
			(new Vector3(0.4f, 0f, 0.3f), new Vector3(0.05f, 0.8f, 0.6f)), (new Vector3(0f, 0.4f, 0.3f), new Vector3(0.8f, 0.05f, 0.6f)), (new Vector3(0f, -0.4f, 0.3f), new Vector3(0.8f, 0.05f, 0.6f)) })
		{
			BoxCollider wall = box.AddComponent<BoxCollider>();
			wall.center = center;
			wall.size = size;
		}
		ElectronicSafe electronic = Add<ElectronicSafe>("ElectronicSafe", box);
		// The lock object sits on the left edge, x = -0.4. Its plate is centred 0.4 to the right,
		// so it spans the whole front, and a rotation about the object's own y axis swings it
		// around that edge.
		electronic.transform.localPosition = new Vector3(-0.4f, 0f, 0f);
		electronic.gameObject.AddComponent<NetworkObject>();
		BoxCollider plate = electronic.gameObject.AddComponent<BoxCollider>();
		plate.center = new Vector3(0.4f, 0f, 0f);
		plate.size = new Vector3(0.8f, 0.8f, 0.05f);
		Blanked(electronic).mainObj = box;
		Openable safeDoor = Blanked(electronic.gameObject.AddComponent<Openable>());
		safeDoor.windowEnterables = null;
		safeDoor.openByRotation = true;
		safeDoor.openedEulerAngles = new Vector3(0f, 170f, 0f); // wide open, out of the way of the safe's inside
		// The item trigger starts inactive. Its LootPlace box is centred on the same point, z =
		// 0.3, where the cash is laid.
		electronic.itemTrigger = Child("ItemTrigger", box, false).AddComponent<TriggerSensor>();
		Trigger(electronic.itemTrigger.gameObject, LootPlace, new Vector3(0f, 0f, 0.3f));
		Loot(ItemAsset("Cash"), box, new Vector3(0f, 0f, 0.3f));

		Safe safe = Place<Safe>("PracticeSafe", corner, 10, 0.8f);
		safe.isPracticeSafe = true;
		// This is the same item instance that the safe minigame prefab holds, so the practice safe
		// and the minigame share one stethoscope asset.
		safe.stethoscopeItem = tools.safeMinigame.GetComponent<SafeMinigame>().stethoItem;

		WindowShutter shutter = Place<WindowShutter>("WindowShutter", corner, 11, 1.5f);
		shutter.getWindowSensor = Blank<RangeSensor>("WindowSensor", shutter.gameObject);
		WindowShutterTrigger shutterTrigger = Add<WindowShutterTrigger>("ShutterPanel", shutter.gameObject);
		shutterTrigger.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.1f);
		// The shutter's panel stands 0.3 in front of the shutter. Linking the shutter to the front
		// keypad ties it to the front door's keypad.
		shutterTrigger.transform.localPosition = new Vector3(0f, 0f, -0.3f);
		shutterTrigger.assignedShutter = shutter;
		front.assignedShutters.Add(shutter);

		HackermansTable table = Place<HackermansTable>("HackermansTable", corner, 12, 1f);
		// The Furniture asset is created at runtime and only its name is set.
		table.gameObject.AddComponent<FurnitureObject>().assignedFurniture = ScriptableObject.CreateInstance<Furniture>();
		table.GetComponent<FurnitureObject>().assignedFurniture.furnitureName = "hackerman's table";
		table.itemSensor = Add<TriggerSensor>("ItemSensor", table.gameObject);
		Trigger(table.itemSensor.gameObject, LootPlace, new Vector3(0f, 0.6f, 0f));
		// Both gaining and losing an item call the same OnDetect, and the detected object passed
		// in is ignored.
		table.itemSensor.OnDetected.AddListener(g => table.OnDetect());
		table.itemSensor.OnLostDetection.AddListener(g => table.OnDetect());
		// The laptop is flagged as electronically locked, and its unlockedItem is the plain Laptop
		// asset.
		Item laptop = ItemAsset("Locked Laptop");
		laptop.isElectronicallyLocked = true;
		laptop.unlockedItem = ItemAsset("Laptop");
		Loot(laptop, table.gameObject, new Vector3(0f, 0.6f, 0f));

		// The cars take places 13, 16 and 17. Place passes size 0 for them, so they get no look-at
		// box, only the door and alarm colliders.
		PracticeCar("LockedCar", corner, 13).isLocked = true;
		PracticeCar("OldCar", corner, 16);
		CarController dented = PracticeCar("DentedCar", corner, 17); // open and started without a hack, its body dented: a car toolbox repairs it
		// Overrides the hack and alarm that PracticeCar switched on for every car.
		dented.requiresIgnitionHack = dented.hasAlarm = false;
		dented.carDamage = 40f;
		dented.carToolbox = RunItem("Car toolbox");

		CustomWindow window = Place<CustomWindow>("CustomWindow", corner, 14, 1f);
		window.glassCutterItem = tools.glassKnifeItem;
		window.enterables = Child("Enterables", window.gameObject, false);
		Destroyable glass = window.gameObject.AddComponent<Destroyable>();
		glass.customWindow = window;
		glass.deactivate = Child("Glass", window.gameObject);

		Note note = Place<Note>("Note", corner, 15, 0.3f);
		note.gameObject.tag = "Note";
		note.containKeypadCode = true;
		note.assignedKeypad = front;

		Openable vault = PracticeDoor("VaultDoor", corner, 0);
		Keypad advanced = PracticeKeypad("AdvancedKeypad", corner, 1, vault);
		advanced.keypadName = "Vault";
		advanced.isAdvancedKeypad = true;
		string[] books = { "advancedLockpickSkill", "masterLockpickSkill", "carTheftSkill", "hackerSkill2" };
		// These are world positions. With the corner at (-18, 0, 15), the books run from x = -13.5
		// to -10.5, at y = 1.5 and z = 18, each with 100 passed to SkillBook.
		for (int i = 0; i < books.Length; i++) SceneItem(SkillBook(books[i], 100), corner.transform.position + SecondRow + new Vector3(4.5f + i, 1.5f, 0f));
		foreach (Component thing in new Component[] { vault, advanced }) thing.transform.localPosition += SecondRow;
	}

	/// <summary>The practice corner's second row, behind the first: the vault's advanced keypad and a shelf of skill books.</summary>
	static readonly Vector3 SecondRow = new Vector3(0f, 0f, 3f);

	/// <summary>The size of a sensor's trigger box around the place where the loot lies.</summary>
	static readonly Vector3 LootPlace = new Vector3(0.6f, 0.4f, 0.4f);

	/// <summary>A thing of the practice corner at its place along the wall, with a collider of the given size that the player looks at.</summary>
	static T Place<T>(string name, GameObject corner, int place, float size) where T : Component
	{
		// The y of 1.7 is eye height. Example: place 12 gives local (26.4, 1.7, 0).
		T thing = Add<T>(name, corner);
		thing.transform.localPosition = new Vector3(place * 2.2f, 1.7f, 0f);
		// A NetworkObject is added only when T derives from NetworkBehaviour; this is checked on
		// the type at run time.
		if (typeof(NetworkBehaviour).IsAssignableFrom(typeof(T))) thing.gameObject.AddComponent<NetworkObject>();
		// A size of 0 or less skips the collider, which PracticeCar relies on.
		if (size > 0f) thing.gameObject.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.1f);
		return Blanked(thing);
	}

	static Openable PracticeDoor(string name, GameObject corner, int place)
	{
		Openable door = Place<Openable>(name, corner, place, 1f);
		// Resizes the 1 × 1 box that Place made into a door 1 wide and 2 tall.
		door.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
		door.isLocked = true;
		door.openByRotation = true;
		door.openedEulerAngles = new Vector3(0f, 90f, 0f);
		return door;
	}

	static Keypad PracticeKeypad(string name, GameObject corner, int place, Openable door)
	{
		Keypad keypad = Place<Keypad>(name, corner, place, 0.3f);
		keypad.gameObject.tag = "Keypad";
		keypad.assignedDoors.Add(door);
		// The alarm clip is blank but set to loop.
		keypad.alarmSource.clip = new AudioClip { name = "Alarm" };
		keypad.alarmSource.loop = true;
		return keypad;
	}

	/// <summary>A parked car that takes hotwiring to start and sounds its alarm when broken into.</summary>
	static CarController PracticeCar(string name, GameObject corner, int place)
	{
		CarController car = Place<CarController>(name, corner, place, 0f);
		car.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		car.drivetrain = car.gameObject.AddComponent<SCC_Drivetrain>();
		car.roofSensor = Add<RaySensor>("RoofSensor", car.gameObject);
		car.alarmAlertNPCs = Prefab<NetworkObject>("CarAlarmAlert").gameObject;
		// Goes through MinigameTool, so the car drill item is looked up by name before a new asset
		// is made.
		car.requiredItem = MinigameTool("Car Drill");
		car.requiresIgnitionHack = car.hasAlarm = true;
		CarTrigger door = Add<CarTrigger>("Door", car.gameObject);
		door.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		door.carScript = car;
		CarAlarm alarm = Add<CarAlarm>("AlarmPanel", car.gameObject);
		// The alarm panel sits 0.9 below the car's origin.
		alarm.transform.localPosition = new Vector3(0f, -0.9f, 0f);
		alarm.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.1f);
		alarm.carScript = car;
		car.alarmTrigger = alarm.gameObject;
		return car;
	}

	/// <summary>A minigame's tool of this build of the scenes that no minigame manager field holds, made once by name.</summary>
	static Item MinigameTool(string name) => s_Items.TryGetValue(name, out Item item) ? item : ItemAsset(name);

	/// <summary>The minigames' tools on the computer store's main page: the player's minigame manager's and hands' own item assets, so a bought tool starts its minigame;
	/// and the car toolbox, the item that the cars (the hideout's dented one and the locations') take for a repair.</summary>
	static void BuildMinigameStore(Computer pc, ComputerStore store)
	{
		// FindObjectOfType returns null when no WorldManager exists in the loaded scenes, and the
		// next access would then throw.
		FPP_Player player = Object.FindObjectOfType<WorldManager>().PlayerPrefab.GetComponent<FPP_Player>();
		MinigameManager tools = player.minigameManager;
		// If no weapon carries this name, Find returns null and reading assignedItem throws.
		Item hackTool = player.weaponManager.weapons.Find(w => w.name == "Remote Hack Tool").assignedItem;
		// Each tuple is an item, its price and its store stock. For example the car drill is
		// priced 250 with 2 in stock.
		foreach (var (item, price, stock) in new[] { (tools.simpleLockpickItem, 60, 5), (tools.bobbyPinItem, 90, 5), (tools.glassKnifeItem, 150, 3),
			(MinigameTool("Car Drill"), 250, 2), (tools.safeMinigame.GetComponent<SafeMinigame>().stethoItem, 120, 2), (hackTool, 300, 1), (RunItem("Car toolbox"), 150, 2) })
		{
			// The price is written into the item asset itself, so it holds wherever that asset is
			// used.
			item.value = price;
			StoreButton(pc, store, item, stock).reviews.Add(new ItemReview { stars = 5, review = "Does the job" });
		}
	}

	/// <summary>An item lying in or on a thing of the corner (for a new save; afterwards the hideout's saver keeps it).</summary>
	static void Loot(Item item, GameObject holder, Vector3 localPosition)
	{
		// Loot is laid out only when NewHideout is true.
		if (!NewHideout) return;
		GameObject loot = Object.Instantiate(item.itemDropPrefab, holder.transform);
		loot.name = item.itemName;
		loot.transform.localPosition = localPosition;
		// The prefab needs a Rigidbody, or GetComponent returns null and this line throws. Making
		// it kinematic keeps the loot where it was placed.
		loot.GetComponent<Rigidbody>().isKinematic = true;
	}
}
