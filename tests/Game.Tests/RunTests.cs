using System.Collections.Generic;
using System.Linq;
using Micosmo.SensorToolkit;
using UnityEngine;
using Xunit;

/// <summary>The run loop: the pinboard, the run's clock and summary, residences and their jobs, quota delivery, requests, challenges, cars, and the location's doors, alarms and loot.</summary>
public class RunTests : GameTest
{
	static WorldManager WM => WorldManager.Instance;

	static FPP_Player Player => WM.localPlayer;

	static bool Ready() => WM != null && Player != null && Player.spawnedAndReady && WM.isReadyToPlay();

	static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	/// <summary>The player is in the hideout and the pinboard has found them.</summary>
	static void Hideout()
	{
		Load(4);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		SkipHideoutIntro();
		Assert.True(Engine.RunUntil(() => Pinboard.Instance.player != null, 60));
	}

	static void Heist()
	{
		Hideout();
		Travel();
	}

	/// <summary>From the hideout, the host picks a location (the suburb unless told) on the pinboard and starts the job; the location loads.</summary>
	static void Travel(string location = GameScenes.Location)
	{
		Pinboard pinboard = Pinboard.Instance;
		Assert.True(Engine.RunUntil(() => pinboard.player != null, 60));
		Engine.Frame(); // the location buttons load once the pinboard has found the player
		pinboard.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == location).Clicked();
		pinboard.BeginJobCooldown();
		Assert.True(Engine.RunUntil(() => ActiveScene == location && Ready(), 3000));
		Engine.RunFrames(60); // the crew gets out of the truck
	}

	/// <summary>The player stands in front of a thing (on the side its forward points to) and looks at it.</summary>
	static void Face(Component target, float distance = 1f)
	{
		Vector3 back = target.transform.forward;
		Engine.RunUntil(() =>
		{
			Player.transform.position = target.transform.position + back * distance - Player.cameraTransform.localPosition;
			Player.transform.rotation = Quaternion.LookRotation(-back);
			Player.cameraTransform.localRotation = Quaternion.identity;
			return Player.currentDetected == target.gameObject;
		}, 60);
		Assert.Same(target.gameObject, Player.currentDetected);
	}

	static Vector3 HideoutSpot(int i) => GameScenes.HideoutSpot(i);

	/// <summary>A thing lying where the player dropped it.</summary>
	static Pickupable Drop(string item, Vector3 at) => WM.Runner.Spawn(GameScenes.RunItem(item).itemDropPrefab, at, Quaternion.identity).GetComponent<Pickupable>();

	/// <summary>A message the player got (queued or on screen).</summary>
	static bool Said(string text) => Player.queuedMessageList.Any(m => m.message.Contains(text)) || Player.messageTxt.text.Contains(text);

	/// <summary>A collider enters a trigger: the physics engine's message to the trigger's components.</summary>
	static void Enter(Component trigger, Collider other) => trigger.GetType().GetMethod("OnTriggerEnter", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).Invoke(trigger, new object[] { other });

	static void Click(UnityEngine.UI.Button button) => button.onClick.Invoke();

	static void Tap(string action) => PressAction(action, 1, 2);

	static void Hold(string action, float seconds) => PressAction(action, Mathf.CeilToInt(seconds * 60f), 2);

	[Fact]
	public void ThePinboardSendsTheCrewToTheChosenLocationAndItsRunInfoBringsThemBack()
	{
		Hideout();
		Pinboard pinboard = Pinboard.Instance;
		Face(pinboard.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		Assert.True(pinboard.pinboardActive);
		Assert.True(pinboard.cameraObj.gameObject.activeSelf);
		Assert.True(pinboard.usedByAnotherPlayer);

		pinboard.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == GameScenes.Location).Clicked();
		Assert.True(pinboard.allPages.Single(p => p.name == "Location Info And Confirm").activeSelf);
		Engine.RunFrames(60);
		Assert.Equal(GameScenes.Location, pinboard.selectedMapNameTxt.text);
		pinboard.BeginJobCooldown();
		Assert.True(Engine.RunUntil(() => ActiveScene == GameScenes.Location && Ready(), 3000));
		Assert.True(WM.difficultyManager.difficultyLocked);

		Pinboard runInfo = Pinboard.Instance;
		Engine.RunFrames(90);
		Assert.True(runInfo.allPages.Single(p => p.name == "Run Info").activeSelf);
		Assert.Contains("$0/1000", runInfo.runQuotaTxt.text);
		Face(runInfo.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		Assert.True(runInfo.pinboardActive);
		Assert.True(runInfo.cameraObj.gameObject.activeSelf);
		runInfo.BeginReturnCooldown();
		Assert.True(Engine.RunUntil(() => SummaryManager.Instance.canvasObj.activeSelf, 700));
		Assert.True(Engine.RunUntil(GameScenes.Reached, 1000));
		Assert.Equal(2, WM.currentDay);
	}

	[Fact]
	public void AtDawnTheCrewMustLeaveAndTheSummaryTakesThemHomeADayLater()
	{
		Random.InitState(5); // the loot stand shows its normal loot
		Heist();
		StreetLamp lamp = Object.FindObjectOfType<StreetLamp>();
		Assert.True(lamp.lightsObj.activeSelf);
		WM.enviro.Time.SetTimeOfDay(5.98f);
		Assert.True(Engine.RunUntil(() => WM.returnHomeInTime, 120));
		Assert.False(WM.enviro.Time.Settings.simulate);
		Assert.Equal(Color.red, Player.timeTxt.color);
		Engine.RunFrames(330);
		Assert.False(lamp.lightsObj.activeSelf);
		Assert.InRange(WM.returnHomeTimer, 50f, 55f);

		WM.returnHomeTimer = 1f; // the rest of the minute passes
		Assert.True(Engine.RunUntil(() => SummaryManager.Instance.canvasObj.activeSelf, 120));
		Assert.Equal("0/3", SummaryManager.Instance.lootTxt.text); // the vase, the loot stand's piece and the baker's cake stand
		Assert.True(Engine.RunUntil(GameScenes.Reached, 1000));
		Assert.Equal(2, WM.currentDay);
		Assert.Equal(2, WM.quotaManager.daysRemaining);
	}

	[Fact]
	public void PlantingThePackageCompletesTheAcceptedJobAndPaysTheQuota()
	{
		Hideout();
		ES3.Save("010_job0_accepted", true, new ES3Settings(ES3.Location.Cache)); // what the job board (not in the game's code) saves
		Travel();
		JobInstance job = Find<JobInstance>("Job: plant the package");
		Assert.True(job.isAccepted);
		PlantPackageTrigger spot = Object.FindObjectOfType<PlantPackageTrigger>();
		Assert.True(Engine.RunUntil(() => spot.marker.activeSelf, 120));

		Pickupable package = Drop("Package", spot.transform.position);
		spot.GetComponent<TriggerSensor>().OnTriggerEnter(package.GetComponent<Collider>());
		Engine.RunFrames(20);
		Assert.True(job.isCompleted);
		Assert.False(job.isAccepted);
		Assert.Equal(300, WM.quotaManager.currentQuota);
		Assert.True(package.blockPickup);
		Assert.True(Said("job completed $300"));
		Engine.RunFrames(70);
		Assert.False(spot.marker.activeSelf);
	}

	[Fact]
	public void TheBeeperGivesATimedJobThatPaysWhenDoneInTime()
	{
		Heist();
		Random.InitState(3);
		Player.skillManager.currentLevel = 3; // the beeper's jobs need level 3
		TimedJobsManager manager = TimedJobsManager.Instance;
		Face(Object.FindObjectOfType<TimedJobsActivator>());
		for (int i = 0; i < 6 && !manager.timedJobActive; i++) Hold("Interact", 1.6f); // a job needing a person finds no one here
		Assert.True(manager.timedJobActive);
		Assert.Equal(2, manager.jobsLeft);
		Assert.NotNull(manager.spawnedMarker);
		Assert.True(Said("timed job accepted"));

		switch (manager.currentJobDesc)
		{
			case "Steal marked item in time":
				Face(manager.currentObjectOfInterest);
				Tap("Interact");
				break;
			case "Unlock marked lock":
				manager.currentObjectOfInterest.GetComponent<Openable>().RPC_Unlocked(true);
				break;
			default:
				manager.currentObjectOfInterest.GetComponent<Destroyable>().RPC_DealDamage(100f, Player.Object.Id);
				break;
		}
		Assert.True(Engine.RunUntil(() => !manager.timedJobActive, 60));
		Engine.Frame();
		Assert.Equal(250, WM.quotaManager.currentQuota);
		Assert.True(manager.spawnedMarker == null);
		Assert.True(Said("job completed $250; 10XP"));
		Assert.True(WM.challengesManager.challenges.Single(c => c.challengeAdvanceID == "timed_job_completed").isCompleted);
	}

	[Fact]
	public void LootSentOverFromTheDeliveryBoxFillsTheQuotaAndFinalizingPaysTheCut()
	{
		Hideout();
		DeliveryBox box = Object.FindObjectOfType<DeliveryBox>();
		Item hot = WM.quotaManager.randomHotItems[WM.quotaManager.currentHotItem];
		Pickupable[] loot = { Drop(hot.itemName, box.transform.position), Drop("Vase", box.transform.position) };
		Face(Object.FindObjectOfType<LootLever>());
		Tap("Interact");
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentQuota > 0, 600));
		Assert.Equal(800 * 2 + 400, WM.quotaManager.currentQuota);
		Assert.All(loot, item => Assert.True(item == null));
		Assert.True(Said("delivered items worth: $2000"));

		int credits = WM.sharedMoney;
		Face(Object.FindObjectOfType<FinalizeButton>());
		Hold("Interact", 1.2f);
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentTier == 2, 120));
		int cut = Mathf.RoundToInt(3 * (1000 / 10) + 2000 * 0.25f) + 1000 / 4; // and the hideout's money printer pays a quarter of the quota
		Engine.RunFrames(2);
		Assert.Equal(credits + cut, WM.sharedMoney);
		Assert.Equal(0, WM.quotaManager.currentQuota);
		Assert.Equal(3, WM.quotaManager.daysRemaining);
		Assert.True(Said("quota reached message"));
	}

	[Fact]
	public void ACompletedRequestListPaysTheQuotaAndIsSaved()
	{
		Hideout();
		ItemRequestUI list = Object.FindObjectOfType<ItemRequestUI>();
		Pickupable[] jewellery = { Drop("Ring", HideoutSpot(6)), Drop("Necklace", HideoutSpot(7)) };
		list.GetComponentInParent<RequestPage>().RefreshActiveCategory();
		Assert.All(list.GetComponentsInChildren<RequestedItemUI>(), row => Assert.True(row.hasItem));
		int xp = Player.skillManager.currentExperience;

		Click(list.GetComponentInChildren<UnityEngine.UI.Button>());
		Engine.RunFrames(2);
		Assert.True(list.isCompleted);
		Assert.Equal(600, WM.quotaManager.currentQuota);
		Assert.Equal(xp + 20, Player.skillManager.currentExperience);
		Assert.All(jewellery, item => Assert.True(item == null));
		Assert.Equal(1, ES3.Load("request_jewellery", 0, new ES3Settings(ES3.Location.Cache)));
		Assert.Equal(1, WM.itemListsCompleted);
		Assert.Equal("1/1", Object.FindObjectOfType<RequestCategoryButton>().completedAmountTxt.text);
	}

	[Fact]
	public void TheChallengeBoardListsTheQuotasChallengesAndACompletedOnePaysWhenClaimed()
	{
		Hideout();
		ChallengeBoard board = WM.challengesManager.challengesBoard;
		Assert.Equal(3, board.spawnedChallenges.Count);
		Assert.All(WM.challengesManager.challenges, c => Assert.True(c.isActive));

		WM.challengesManager.RPC_AdvanceChallenge("lock_unlocked");
		ChallengeUI done = board.spawnedChallenges.Single(ui => ui.assignedChallenge.challengeAdvanceID == "lock_unlocked");
		Engine.RunFrames(20);
		Assert.True(done.claimRewardObj.activeSelf);
		Assert.Contains("lock_unlocked <sprite=0>", done.challengeTxt.text);
		int credits = WM.sharedMoney;
		done.ClaimReward();
		Engine.RunFrames(2);
		Assert.Equal(credits + 250, WM.sharedMoney);
		Assert.Equal(2, Player.skillManager.currentLevel); // 25 XP lift a new player to level 2
		Assert.Equal(2, board.spawnedChallenges.Count);
		Assert.Equal(1, WM.challengesCompleted);
	}

	[Fact]
	public void TheCrewRefuelsTheCarDrivesOffWithTheTrunkLootHeldAndGetsOutAgain()
	{
		Heist();
		CarController car = Object.FindObjectOfType<CarController>();
		Pickupable loot = Drop("Golden statue", car.carTrunk.transform.position);
		car.carTrunk.sensor.OnTriggerEnter(loot.GetComponent<Collider>());
		Player.inventory.AddItem(GameScenes.RunItem("Fuel can"));
		Face(car.GetComponentInChildren<CarTrigger>());
		Tap("Relock");
		Assert.Equal(100f, car.fuelLeft);
		Assert.Equal(60f, Player.inventory.itemSlots[Player.inventory.currentItemIndex].damagesPerItem[0]);
		Engine.RunFrames(20);
		Hold("Interact", 1f);
		Assert.True(Engine.RunUntil(() => WM.carManager.drivingCar, 30));
		Assert.True(Player.drivingCar);
		Assert.True(car.engineOn);
		Assert.Equal(1, car.playersInCar);
		Assert.Equal(Player.nickname, car.playerNickname);
		Assert.True(WM.carManager.carCamera.gameObject.activeSelf);
		Assert.Same(car.carTrunk.transform, loot.transform.parent);
		Assert.True(loot.collisionsDisabled);

		Engine.RunFrames(40);
		Tap("Interact");
		Assert.False(WM.carManager.drivingCar);
		Assert.False(car.engineOn);
		Assert.Equal(0, car.playersInCar);
		Assert.Null(loot.transform.parent);
		Assert.False(loot.collisionsDisabled);
		Engine.RunFrames(5);
		Vector3 exit = car.exitPositions[0].transform.position;
		Assert.True(Vector2.Distance(new Vector2(exit.x, exit.z), new Vector2(Player.transform.position.x, Player.transform.position.z)) < 0.5f);
	}

	[Fact]
	public void ACarSoldAtTheBuyerPaysItsValueAndTheTrunkLootIntoTheQuota()
	{
		Heist();
		CarController car = Object.FindObjectOfType<CarController>();
		Pickupable loot = Drop("Golden statue", car.carTrunk.transform.position);
		car.carTrunk.sensor.OnTriggerEnter(loot.GetComponent<Collider>());
		CarSellPoint sellPoint = Object.FindObjectOfType<CarSellPoint>();
		car.transform.position = sellPoint.carSellTrigger.transform.position; // parked in the buyer's zone
		sellPoint.carSellTrigger.sensor.OnTriggerEnter(car.GetComponentInChildren<CarTrigger>().GetComponent<Collider>());
		Face(sellPoint);
		Hold("Interact", 1.1f);
		Assert.Equal(2000 + 800, WM.quotaManager.currentQuota);
		Assert.True(car == null);
		Assert.True(loot == null);
		Assert.Contains("010_car", WM.pickedItemPrefsToReset);
		Assert.True(Said("car was sold for: $2800"));
	}

	[Fact]
	public void ABoughtDropOffBoxSendsTheLootInsideToTheTruck()
	{
		ES3.Save("dropOffBoxReward", true, new ES3Settings(BackupManager.WORLD_REWARDS_FILE_NAME)); // a world reward won in an earlier game
		Heist();
		DropOffBox box = Object.FindObjectOfType<DropOffBox>();
		Assert.True(Engine.RunUntil(() => box.isLocked, 120));
		int credits = WM.sharedMoney;
		Face(box);
		Hold("Interact", 1.1f);
		Assert.False(box.isLocked);
		Assert.Equal(credits - 250, WM.sharedMoney);

		Pickupable loot = Drop("Golden statue", box.transform.position);
		loot.RPC_SetDamage(20f);
		Assert.True(Engine.RunUntil(() => loot == null, 60 * 16));
		Pickupable sent = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "Golden statue");
		Assert.Equal(GameObject.FindGameObjectWithTag("SpawnLootTruck").transform.position, sent.transform.position);
		Assert.Equal(20f, sent.currentDamage);
		Assert.True(Said("loot sent to truck"));
	}

	[Fact]
	public void DoorsOpenLoudOrQuietAndTheMasterKeyUnlocksALockedOne()
	{
		Heist();
		Openable front = Find<Openable>("Front door");
		Face(front);
		Tap("Interact");
		Assert.True(front.isOpen);
		Assert.Single(Object.FindObjectsOfType<Fusion.NetworkObject>(), o => o.name.StartsWith("Loud bell alert"));
		Engine.RunFrames(60);
		Assert.InRange(front.transform.localEulerAngles.y, 80f, 91f);
		Engine.RunFrames(20);
		Face(front);
		Hold("Interact", 1f);
		Assert.False(front.isOpen);

		Openable back = Find<Openable>("Back door");
		Assert.True(back.isLocked);
		Player.inventory.AddItem(Player.masterKey);
		Face(back);
		Tap("Interact");
		Assert.False(back.isLocked);
		Assert.True(back.unlockedByPlayer);
		Assert.False(back.alarmActive);
		Assert.True(WM.challengesManager.challenges.Single(c => c.challengeAdvanceID == "lock_unlocked").isCompleted);
	}

	[Fact]
	public void TheSecurityCameraSpotsThePlayerMovingInItsResidenceAndRaisesTheAlarm()
	{
		Heist();
		SecurityCamera camera = Object.FindObjectOfType<SecurityCamera>();
		Enter(Object.FindObjectOfType<PosessionTrigger>(), Player.GetComponentInChildren<PlayerPosessionCollider>().GetComponent<Collider>());
		Assert.Equal("010", Player.currentPosessionNumber);
		Vector3 inView = camera.transform.position + new Vector3(-1f, -1.5f, -4f);
		Engine.RunUntil(() =>
		{
			Player.transform.position = inView;
			return false;
		}, 30);
		Assert.True(camera.playerInCameraRange);
		Assert.False(camera.isMarked);

		Input.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => camera.isMarked, 60));
		Input.SetAxis("Horizontal", 0f);
		Assert.True(camera.alarmSource.isPlaying);
		Assert.True(Said("you were spotted by camera"));
		Assert.True(Vector3.Distance(inView, WM.policeManager.lastSeenPosition) < 3f);
		Assert.True(ES3.KeyExists("010_camera", new ES3Settings(ES3.Location.Cache)));
	}

	[Fact]
	public void TheRewardCrateOpensIntoARandomItem()
	{
		Heist();
		RandomItemReward crate = Object.FindObjectOfType<RandomItemReward>();
		Vector3 at = crate.transform.position;
		Face(crate);
		Tap("Interact");
		Assert.True(crate == null);
		Pickupable reward = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "Skill magazine");
		// it comes out a little above where the crate stood, and falls
		Assert.Equal((at.x, at.z), (reward.transform.position.x, reward.transform.position.z));
		Assert.InRange(reward.transform.position.y, at.y, at.y + 0.25f);
	}

	[Fact]
	public void ALockedLocationIsBoughtWithCreditsOnceThereAreEnough()
	{
		Hideout();
		LocationButton mansion = Pinboard.Instance.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == "Mansion");
		Assert.True(mansion.lockedObj.activeSelf);
		mansion.Clicked();
		Assert.True(mansion.isLocked);
		Assert.Equal(500, WM.sharedMoney);
		Assert.True(Said("not enough credits"));

		WM.RPC_AddMoney(600);
		Engine.Frame();
		mansion.Clicked();
		Engine.Frame();
		Assert.False(mansion.isLocked);
		Assert.True(mansion.normalObj.activeSelf);
		Assert.Equal(100, WM.sharedMoney);
		Assert.True(ES3.KeyExists("Mansion_unlocked", new ES3Settings(ES3.Location.Cache)));
		mansion.Clicked();
		Assert.Equal(1, WM.currentLocationIndex);
	}

	[Fact]
	public void FinalizingAShortQuotaWarnsFirstThenFailsTheGame()
	{
		Hideout();
		FinalizeButton finalize = Object.FindObjectOfType<FinalizeButton>();
		Face(finalize);
		Hold("Interact", 1.2f);
		Assert.True(Said("quota finalize warning"));
		Engine.RunFrames(60);
		Assert.False(WM.quotaFailed);

		Hold("Interact", 1.2f);
		Assert.True(Engine.RunUntil(() => WM.quotaFailed, 120));
		Assert.Equal(1, WM.quotaManager.currentTier);
		Assert.True(Said("you have failed"));
	}

	[Fact]
	public void AListIsDeliveredOnlyWhenWholeAndFakeJewelleryCostsCredits()
	{
		Hideout();
		ItemRequestUI list = Object.FindObjectOfType<ItemRequestUI>();
		UnityEngine.UI.Button deliver = list.GetComponentInChildren<UnityEngine.UI.Button>();
		Pickupable ring = Drop("Ring", HideoutSpot(6));
		Click(deliver);
		Assert.False(list.isCompleted);
		Assert.True(ring != null);
		Assert.Equal(0, WM.quotaManager.currentQuota);

		Drop("Necklace", HideoutSpot(7)).RPC_SetCustomProperty("fake");
		Click(deliver);
		Engine.RunFrames(2);
		Assert.True(list.isCompleted);
		Assert.Equal(600, WM.quotaManager.currentQuota);
		Assert.Equal(500 - 150 / 2, WM.sharedMoney);
		Assert.True(Said("fake jewelry penalty"));
	}

	[Fact]
	public void AResidenceRemembersItsRaisedSecurityAndAnOwnerWhoSeesThePlayerFailsTheJob()
	{
		Hideout();
		ES3.Save("010_job0_accepted", true, new ES3Settings(ES3.Location.Cache));
		Posession record = Find<Posession>("Residence 010"); // the hideout's record of the house, saved when the crew leaves
		record.currentSecurityLevel = 1; // the police came last time
		record.quotaTierSecurity = 1;
		Travel();
		Engine.RunFrames(90);
		Openable back = Find<Openable>("Back door");
		Assert.Equal("Bobby Pin", back.requiredLockpickItem.itemName);
		Assert.True(GameObject.Find("Extra locks 010").transform.GetChild(0).gameObject.activeSelf);

		JobInstance job = Find<JobInstance>("Job: plant the package");
		WM.RPC_MessageFromNPC("owner saw player");
		Assert.True(job.isFailed);
		Assert.False(job.isAccepted);
		Assert.True(Said("job failed: plant the package"));
	}

	[Fact]
	public void LightsGarageAndAWindowBrokenForAJobWithTheCrowbarBroughtFromTheHideout()
	{
		Hideout();
		ES3.Save("010_job1_accepted", true, new ES3Settings(ES3.Location.Cache));
		Face(Find<Pickupable>("Crowbar"));
		Tap("Interact");
		Travel();
		LightSwitch lightSwitch = Object.FindObjectOfType<LightSwitch>();
		Face(lightSwitch);
		Tap("Interact");
		Assert.True(lightSwitch.assignedLamps[0].lightObj.activeSelf);
		Tap("Interact");
		Assert.False(lightSwitch.assignedLamps[0].lightObj.activeSelf);

		GarageDoor garage = Object.FindObjectOfType<GarageDoor>();
		Face(Object.FindObjectOfType<GarageSwitch>());
		Tap("Interact");
		Assert.True(garage.isOpen);
		Assert.True(garage.animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));

		Destroyable window = Find<Destroyable>("Window");
		GameObject glass = window.deactivate;
		Assert.Equal("Crowbar", Player.weaponManager.currentWeapon.name);
		Face(window);
		for (int blow = 1; blow <= 2; blow++)
		{
			Tap("Use");
			Engine.RunFrames(45);
		}
		Assert.Equal(10f, window.health);
		Assert.True(glass.activeSelf);
		Assert.Equal(10f, Player.inventory.itemSlots[Player.inventory.currentItemIndex].ReturnCurrentDamage());
		Assert.Equal(2, Object.FindObjectsOfType<Fusion.NetworkObject>().Count(o => o.name.StartsWith("Glass impact")));
		Tap("Use");
		Engine.RunFrames(45);
		Assert.False(glass.activeSelf);
		Assert.Single(Object.FindObjectsOfType<Fusion.NetworkObject>(), o => o.name.StartsWith("Glass shards"));
		Engine.Frame();
		Assert.Equal(150, WM.quotaManager.currentQuota);
	}

	[Fact]
	public void TheKeypadAlarmAnswersALaserTripAndHackingTheKeypadSilencesTheHouse()
	{
		Heist();
		Keypad keypad = Object.FindObjectOfType<Keypad>();
		LaserAlarm laser = Object.FindObjectOfType<LaserAlarm>();
		Assert.True(Engine.RunUntil(() => laser.assignedKeypad == keypad, 120));
		laser.sensor.OnTriggerEnter(Player.GetComponent<Collider>());
		laser.sensor.OnTriggerExit(Player.GetComponent<Collider>());
		Assert.False(laser.beamObj.activeSelf);
		Assert.True(keypad.alarmSource.isPlaying);
		Assert.True(Said("alarm triggered"));
		Assert.Equal(laser.sensor.transform.position, WM.policeManager.lastSeenPosition);
		Engine.RunFrames(310);
		Assert.True(laser.isActive);

		keypad.RPC_Unlocked();
		Assert.True(keypad.isUnlocked);
		Assert.True(Object.FindObjectOfType<SecurityCamera>().isDisabled);
		Assert.False(Object.FindObjectOfType<MotionSensor>().sensorLight.enabled);
		Assert.False(laser.isActive);
		Assert.False(Object.FindObjectOfType<SmokeDetector>().GetComponent<Collider>().enabled);
		Assert.False(Find<Openable>("Back door").alarmActive);
	}

	[Fact]
	public void HardDifficultyPickedOnThePinboardBringsTheGoldenCardsTheVipLootAndAMagazineOrModule()
	{
		Random.InitState(11);
		Hideout();
		Pinboard pinboard = Pinboard.Instance;
		pinboard.ChangeDifficulty(1);
		pinboard.ApplyDifficulty();
		Assert.Equal(2, WM.difficultyManager.currentPreset);
		Travel();
		Assert.Equal(2, WM.difficultyManager.currentPreset);
		Engine.RunFrames(90);
		Assert.Equal(2, Object.FindObjectsOfType<Pickupable>().Count(p => p.assignedItem.isGoldenCard));
		ItemActivator stand = Object.FindObjectOfType<ItemActivator>();
		Assert.True(stand.betterItemActivate.activeSelf);
		Assert.False(stand.normalItemActivate.activeSelf);
		Assert.Single(Object.FindObjectOfType<RandomItemActivate>().randoms, thing => thing.activeSelf);
	}

	[Fact]
	public void ANormalLootStolenOnAnEarlierVisitLeavesItsStandToTheVipLoot()
	{
		Random.InitState(5);
		Heist();
		ItemActivator stand = Object.FindObjectOfType<ItemActivator>();
		Assert.True(Engine.RunUntil(() => stand.normalItemActivate.activeSelf, 120));
		Assert.False(stand.betterItemActivate.activeSelf);
		Face(stand.normalItemActivate.GetComponent<Pickupable>());
		Tap("Interact");
		Assert.Contains("010_loot_silver", WM.pickedItemPrefsToReset);

		Pinboard runInfo = Pinboard.Instance;
		Face(runInfo.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		runInfo.BeginReturnCooldown();
		Assert.True(Engine.RunUntil(GameScenes.Reached, 2000));
		Travel();
		stand = Object.FindObjectOfType<ItemActivator>();
		Assert.True(Engine.RunUntil(() => stand.betterItemActivate.activeSelf, 120));
		Assert.False(stand.normalItemActivate.activeSelf);
	}

	[Fact]
	public void TheResidenceOnThePinboardHasATenantWhoseFrightRaisesItsSecurityAndThePoliceAlertForTheNextRun()
	{
		Hideout();
		LocationButton residence = Pinboard.Instance.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == GameScenes.Residence);
		Assert.True(residence.normalObj.activeSelf);
		Travel(GameScenes.Residence);
		NPC tenant = Object.FindObjectsOfType<NPC>().Single(n => !n.isPolice);
		Posession home = tenant.assignedPosession;
		Assert.Equal(0, home.currentSecurityLevel);
		Player.SetPlayerPosition(GameScenes.TenantHome + new Vector3(0f, 0f, 6f), new Vector3(0f, 180f, 0f));
		Assert.True(Engine.RunUntil(() => tenant.runAway, 600));
		Assert.Equal(1, home.currentSecurityLevel);
		Assert.True(Engine.RunUntil(() => WM.policeManager.currentChaseLevel > 0, 600));

		WM.enviro.Time.SetTimeOfDay(5.98f);
		Assert.True(Engine.RunUntil(() => WM.returnHomeInTime, 120));
		WM.returnHomeTimer = 1f; // the minute to get away passes
		Assert.True(Engine.RunUntil(GameScenes.Reached, 2000));
		Assert.Equal(1, ES3.Load(GameScenes.ResidenceNumber + "_security", 0, new ES3Settings(ES3.Location.Cache)));
		Engine.RunFrames(2);
		residence = Pinboard.Instance.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == GameScenes.Residence);
		Assert.True(residence.policeAlertImg.enabled);
	}

	[Fact]
	public void LootLeftInTheTruckComesHomeInItAndTheMagicLeverPullsItIntoTheDeliveryBox()
	{
		Heist();
		Face(Find<Pickupable>("Vase"));
		Tap("Interact");
		Assert.Equal("Vase", Player.inventory.itemSlots[Player.inventory.currentItemIndex].assignedItem.itemName);
		SaveTruckItems truck = WM.truckItemsSaver;
		Engine.RunUntil(() =>
		{
			Player.transform.position = truck.transform.position + new Vector3(0f, 0.1f, -2.5f); // behind the truck, looking down into it
			Player.transform.rotation = Quaternion.identity;
			Player.cameraTransform.localRotation = Quaternion.Euler(50f, 0f, 0f);
			return false;
		}, 50);
		Tap("Drop");
		Engine.RunFrames(5);
		Assert.Contains(truck.sensor.Detections, g => g.name.StartsWith("Vase"));

		Pinboard runInfo = Pinboard.Instance;
		Face(runInfo.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		runInfo.BeginReturnCooldown();
		Assert.True(Engine.RunUntil(GameScenes.Reached, 2000));
		truck = WM.truckItemsSaver;
		Assert.True(Engine.RunUntil(() => truck.sensor.Detections.Any(g => g.name.StartsWith("Vase")), 120));

		DeliveryBox box = Object.FindObjectOfType<DeliveryBox>();
		Face(Object.FindObjectOfType<MagicLever>());
		Tap("Interact");
		Engine.RunFrames(5);
		Assert.Contains(box.itemsSensor.Detections, g => g.name.StartsWith("Vase"));
		Face(Object.FindObjectOfType<LootLever>());
		Tap("Interact");
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentQuota > 0, 600));
		Assert.Equal(400, WM.quotaManager.currentQuota);
	}
}
