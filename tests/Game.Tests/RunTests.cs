/*
 * Drives the game's run loop end to end with simulated input. Each fact loads the hideout,
 * sometimes travels to a location through the pinboard, and acts as the player by facing objects
 * and tapping or holding actions. It then asserts on the world manager, the quota and the UI. The
 * helpers build on one another: Hideout loads the hideout and waits for the pinboard to find the
 * player, Heist adds Travel, and GoHome returns through the run's pinboard and waits for the
 * hideout. Item moves come in three steps: PickUp puts a named Pickupable in hand, DropAt places
 * the held item at a spot, and Dropped finds the resulting "(Clone)" copy. Each wait is capped by
 * a frame count, and some facts seed Unity's Random so random picks come out the same.
 */
using System.Collections.Generic;
using System.Linq;
using Micosmo.SensorToolkit;
using UnityEngine;
using Xunit;

/// <summary>The run loop: the pinboard, the run's clock and summary, residences and their jobs, quota delivery, requests, challenges, cars, and the location's doors, alarms and loot.</summary>
public class RunTests : GameTest
{
	/// <summary>
	/// Used as the arrival condition together with the scene name. It is true only when both the
	/// world manager and the local player exist, the player has spawned and the world manager
	/// reports it is ready to play.
	/// </summary>
	static bool Ready() => WM != null && Player != null && Player.spawnedAndReady && WM.isReadyToPlay();

	/// <summary>
	/// When several objects match, the one returned is whichever FindObjectsOfType lists first.
	/// When none match, First throws and the test fails.
	/// </summary>
	static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(t => t.name == name); // a computer's request rows bear the items' names too

	/// <summary>The player is in the hideout and the pinboard has found them.</summary>
	static void Hideout()
	{
		// The two waits cap the scene load at Program.MaxFrames frames and the pinboard's player
		// lookup at 60 frames.
		Load(4);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		SkipHideoutIntro();
		// Later helpers such as OpenPinboard read Pinboard.Instance.player, so they depend on this
		// wait having passed.
		Assert.True(Engine.RunUntil(() => Pinboard.Instance.player != null, 60));
	}

	/// <summary>
	/// The usual start for a location test: the hideout is loaded, then Travel runs with its
	/// default location, the suburb.
	/// </summary>
	static void Heist()
	{
		Hideout();
		Travel();
	}

	/// <summary>From the hideout, the host picks a location (the suburb unless told) on the pinboard and starts the job; the location loads.</summary>
	static void Travel(string location = GameScenes.Location)
	{
		Pinboard pinboard = OpenPinboard();
		// Clicking a location button opens the "Location Info And Confirm" page. The first button
		// under summaryButtons then starts the job.
		Click(Named(location));
		Click(pinboard.summaryButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		// Needs both the scene name and Ready, so the helper returns only after the player has
		// spawned in the new scene. The wait is capped at 3000 frames.
		Assert.True(Engine.RunUntil(() => ActiveScene == location && Ready(), 3000));
		Engine.RunFrames(60); // the crew gets out of the truck
	}

	/// <summary>The player uses the hideout's pinboard (once it has found the player and loaded its location buttons), unless it is open already.</summary>
	static Pinboard OpenPinboard()
	{
		Pinboard pinboard = Pinboard.Instance;
		// Repeats the wait so that callers who skipped Hideout still meet a pinboard that knows
		// its player.
		Assert.True(Engine.RunUntil(() => pinboard.player != null, 60));
		// One more frame lets the pinboard finish loading its location buttons before the open
		// state is read.
		Engine.Frame();
		// Skipping a second Interact when the board is already open lets callers use this helper
		// whatever the board's state.
		if (pinboard.pinboardActive) return pinboard;
		Face(pinboard.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		return pinboard;
	}

	/// <summary>A location's button on the hideout's pinboard.</summary>
	static LocationButton Named(string location) => Pinboard.Instance.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == location);

	/// <summary>The host opens the run's pinboard and clicks to go home; the summary takes the crew back to the hideout.</summary>
	static void GoHome()
	{
		// During a run, Pinboard.Instance is the location's own board. Its runInfoButtons hold the
		// return button.
		Pinboard runInfo = Pinboard.Instance;
		Face(runInfo.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		Click(runInfo.runInfoButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		// The cap of 2000 frames, about 33 s at 60 frames a second, also covers the residence's 10
		// s return countdown tested below.
		Assert.True(Engine.RunUntil(GameScenes.Reached, 2000));
	}

	/// <summary>The hideout's floor under one of its spots.</summary>
	static Vector3 Floor(int spot) => new Vector3(GameScenes.HideoutSpot(spot).x, 0.1f, GameScenes.HideoutSpot(spot).z);

	/// <summary>The player picks up the named thing lying in the scene; it comes into the hand.</summary>
	static void PickUp(string name) => PickUp(Find<Pickupable>(name));

	static void PickUp(Pickupable thing)
	{
		// Reads the name before interacting, because picking the object up takes it out of the
		// scene.
		string name = thing.assignedItem.itemName;
		Face(thing);
		Tap("Interact");
		// Waits up to 120 frames for the player to be able to interact again before the slot is
		// checked.
		Assert.True(Engine.RunUntil(() => Player.CheckIfCanInteract(), 120)); // the hands have taken it
		// Compares only by item name, so any copy of the same item in the current slot passes.
		Assert.Equal(name, Player.inventory.itemSlots[Player.inventory.currentItemIndex].assignedItem.itemName);
	}

	/// <summary>The player stands a step from a spot (on the side <paramref name="from"/> points to), looks down at it and drops what is in hand there.</summary>
	static void DropAt(Vector3 spot, Vector3 from)
	{
		// The stand point is 1.2 units from the spot along from's x and z. For example, from = (0,
		// 0, -1) puts the player 1.2 units toward -z, facing +z.
		Vector3 stand = new Vector3(spot.x + from.x * 1.2f, 0.1f, spot.z + from.z * 1.2f);
		// The condition always returns false, so this runs all 10 frames and forces the pose every
		// frame in case movement shifts it. The result is ignored.
		Engine.RunUntil(() =>
		{
			Player.transform.position = stand;
			Player.transform.rotation = Quaternion.LookRotation(-from);
			// Pitches the camera down by atan2(height above the spot, 1.2) in degrees. For a
			// camera 1.7 units above the spot that is about 54.8°, so the view centre lands on the
			// spot.
			Player.cameraTransform.localRotation = Quaternion.Euler((float)(System.Math.Atan2(Player.cameraTransform.position.y - spot.y, 1.2) * 180.0 / System.Math.PI), 0f, 0f);
			return false;
		}, 10);
		Tap("Drop");
		// Thirty frames let the dropped copy fall and settle before callers look for it.
		Engine.RunFrames(30);
	}

	/// <summary>The player's left click on a button, as the event system delivers it.</summary>
	static void Click(Component button) => PointerClick(button.gameObject);

	/// <summary>
	/// Tap and Hold differ only in PressAction's second argument: Tap passes 1, Hold passes the
	/// seconds times 60, rounded up.
	/// </summary>
	static void Tap(string action) => PressAction(action, 1, 2);

	/// <summary>The copy of an item that the player dropped.</summary>
	static Pickupable Dropped(string item) => Object.FindObjectsOfType<Pickupable>().Single(p => p.name == item + "(Clone)");

	/// <summary>
	/// For example, 1 second gives 60.
	/// </summary>
	static void Hold(string action, float seconds) => PressAction(action, Mathf.CeilToInt(seconds * 60f), 2);

	/// <summary>The player uses the hideout's computer and opens a residence's page on its tips website.</summary>
	static TipsRoutines TipsPage(string residence)
	{
		Face(Computer.Instance);
		Tap("Interact");
		// includeInactive is true, so the "Tips" button is found even while its page is hidden.
		Click(Computer.Instance.GetComponentsInChildren<UnityEngine.UI.Button>(true).Single(b => b.name == "Tips"));
		TipsRoutines tips = Computer.Instance.GetComponentInChildren<TipsRoutines>();
		// Each residence's button is matched by its object name, which is why callers pass names
		// such as "Dave's".
		Click(tips.GetComponentsInChildren<PosessionButtonUI>(true).Single(b => b.name == residence));
		return tips;
	}

	/// <summary>The row of a residence's job on the tips website's page.</summary>
	static JobInfoUI JobRow(TipsRoutines tips, string job) => tips.spawnedJobInfos.Single(row => row.assignedJob.jobDesc == job);

	/// <summary>The player leaves the computer.</summary>
	static void LeaveComputer()
	{
		Tap("Escape");
		// Sixty frames let control return to the player before the next action.
		Engine.RunFrames(60);
	}

	/// <summary>The player takes a residence's job with its row's button on the computer's tips website, then leaves the computer.</summary>
	static void TakeJob(string residence, string job)
	{
		TipsRoutines tips = TipsPage(residence);
		Click(JobRow(tips, job).acceptButton.transform);
		// Looks the row up again after the click and checks the job is now accepted before leaving
		// the computer.
		Assert.True(JobRow(tips, job).assignedJob.isAccepted);
		LeaveComputer();
	}

	[Fact]
	public void ThePinboardSendsTheCrewToTheChosenLocationAndItsRunInfoBringsThemBack()
	{
		Hideout();
		Pinboard pinboard = Pinboard.Instance;
		Face(pinboard.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		Assert.True(pinboard.pinboardActive);
		Assert.True(pinboard.cameraObj.gameObject.activeSelf);
		// Opening the board from this player already sets the usedByAnotherPlayer flag.
		Assert.True(pinboard.usedByAnotherPlayer);

		Click(Named(GameScenes.Location));
		Assert.True(pinboard.allPages.Single(p => p.name == "Location Info And Confirm").activeSelf);
		// The page opens at once, but the selected map name is checked only after 60 frames.
		Engine.RunFrames(60);
		Assert.Equal(GameScenes.Location, pinboard.selectedMapNameTxt.text);
		Click(pinboard.summaryButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		Assert.True(Engine.RunUntil(() => ActiveScene == GameScenes.Location && Ready(), 3000));
		// Difficulty is locked once the run has started.
		Assert.True(WM.difficultyManager.difficultyLocked);

		Pinboard runInfo = Pinboard.Instance;
		// The run board's "Run Info" page is checked after 90 frames. Its quota text shows $0
		// delivered against 1000.
		Engine.RunFrames(90);
		Assert.True(runInfo.allPages.Single(p => p.name == "Run Info").activeSelf);
		Assert.Contains("$0/1000", runInfo.runQuotaTxt.text);
		Face(runInfo.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		Assert.True(runInfo.pinboardActive);
		Assert.True(runInfo.cameraObj.gameObject.activeSelf);
		Click(runInfo.runInfoButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		// The summary canvas appears within 700 frames, then the hideout loads and the day has
		// moved on to 2.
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
		// Sets the clock just short of 6, so dawn arrives within the next 120 frames.
		WM.enviro.Time.SetTimeOfDay(5.98f);
		Assert.True(Engine.RunUntil(() => WM.returnHomeInTime, 120));
		// Once the crew must return, the time simulation stops and the player's clock text turns
		// red.
		Assert.False(WM.enviro.Time.Settings.simulate);
		Assert.Equal(Color.red, Player.timeTxt.color);
		Engine.RunFrames(330);
		Assert.False(lamp.lightsObj.activeSelf);
		// The timer counts down a minute. 330 frames are 5.5 s, so about 54.5 is left, within 50
		// to 55.
		Assert.InRange(WM.returnHomeTimer, 50f, 55f);

		WM.returnHomeTimer = 1f; // the rest of the minute passes
		Assert.True(Engine.RunUntil(() => SummaryManager.Instance.canvasObj.activeSelf, 120));
		Assert.Equal("0/7", SummaryManager.Instance.lootTxt.text); // the vase, the loot stand's piece, the back room's statue, ring and two necklaces, and the baker's cake stand
		Assert.True(Engine.RunUntil(GameScenes.Reached, 1000));
		Assert.Equal(2, WM.currentDay);
		// One day has passed, so two days remain for the quota.
		Assert.Equal(2, WM.quotaManager.daysRemaining);
	}

	[Fact]
	public void PlantingThePackageCompletesTheJobTakenOnTheTipsSitePaysTheQuotaAndCountsThere()
	{
		Hideout();
		TakeJob("Dave's", "plant the package");
		Travel();
		// The accepted job exists in the scene as an object named "Job: plant the package".
		JobInstance job = Find<JobInstance>("Job: plant the package");
		Assert.True(job.isAccepted);
		PlantPackageTrigger spot = Object.FindObjectOfType<PlantPackageTrigger>();
		// The planting spot's marker appears within 120 frames once the job is accepted.
		Assert.True(Engine.RunUntil(() => spot.marker.activeSelf, 120));

		PickUp("Package"); // it lies in the back room once the job is accepted
		// Drops from the spot's -z side, 1.2 units away, looking toward +z.
		DropAt(new Vector3(spot.transform.position.x, 0.1f, spot.transform.position.z), new Vector3(0f, 0f, -1f));
		Pickupable package = Dropped("Package");
		Assert.True(job.isCompleted);
		Assert.False(job.isAccepted);
		// The job pays 300 into the quota, and the planted package can no longer be picked up.
		Assert.Equal(300, WM.quotaManager.currentQuota);
		Assert.True(package.blockPickup);
		Assert.True(Said("job completed $300"));
		Engine.RunFrames(70);
		// The marker is gone 70 frames after completion.
		Assert.False(spot.marker.activeSelf);

		GoHome(); // the tips website counts the job as done
		TipsRoutines tips = TipsPage("Dave's");
		// Dave's page lists two jobs, and one of them is now done.
		Assert.Equal("completed jobs: 1/2", tips.completedJobsTxt.text);
		JobInfoUI row = JobRow(tips, "plant the package");
		Assert.True(row.completedTxt.gameObject.activeSelf);
		// A completed job's row shows the completed text and hides its accept button.
		Assert.False(row.acceptButton.activeSelf);
	}

	[Fact]
	public void TheBeeperGivesATimedJobThatPaysWhenDoneInTime()
	{
		Heist();
		WM.RPC_AddXP(25 + 75); // the beeper's jobs need level 3
		Assert.True(Engine.RunUntil(() => Player.skillManager.currentLevel == 3, 10));
		Random.InitState(3);
		TimedJobsManager manager = TimedJobsManager.Instance;
		Face(Object.FindObjectOfType<TimedJobsActivator>());
		// Each attempt holds Interact for 1.6 s, with at most six attempts.
		for (int i = 0; i < 6 && !manager.timedJobActive; i++) Hold("Interact", 1.6f); // a job needing a person finds no one here
		Assert.True(manager.timedJobActive);
		// Taking a job leaves two on the beeper and spawns a marker.
		Assert.Equal(2, manager.jobsLeft);
		Assert.NotNull(manager.spawnedMarker);
		Assert.True(Said("timed job accepted"));

		Assert.Equal("Steal marked item in time", manager.currentJobDesc); // the beeper's pick after the seed above
		Face(manager.currentObjectOfInterest);
		Tap("Interact");
		Assert.True(Engine.RunUntil(() => !manager.timedJobActive, 60));
		Engine.Frame();
		// One extra frame lets the quota and the marker's removal settle before they are read.
		Assert.Equal(250, WM.quotaManager.currentQuota);
		Assert.True(manager.spawnedMarker == null);
		Assert.True(Said("job completed $250; 10XP"));
		// Completing a timed job also completes the matching challenge.
		Assert.True(WM.challengesManager.challenges.Single(c => c.challengeAdvanceID == "timed_job_completed").isCompleted);
	}

	[Fact]
	public void LootSentOverFromTheDeliveryBoxFillsTheQuotaAndFinalizingPaysTheCut()
	{
		Heist();
		PickUp("Golden statue"); // the hot item
		Tap("next item");
		PickUp("Vase");
		GoHome();
		// Confirms that the statue is the quota's current hot item, which doubles its value below.
		Assert.Equal("Golden statue", WM.quotaManager.randomHotItems[WM.quotaManager.currentHotItem].itemName);
		DeliveryBox box = Object.FindObjectOfType<DeliveryBox>();
		Vector3 bottom = new Vector3(box.transform.position.x, 0.1f, box.transform.position.z);
		// Both items go to the box's floor from its +z side. "next item" switches the hand to the
		// vase between drops.
		DropAt(bottom, new Vector3(0f, 0f, 1f));
		Tap("next item");
		DropAt(bottom, new Vector3(0f, 0f, 1f));
		Pickupable[] loot = { Dropped("Golden statue"), Dropped("Vase") };
		Face(Object.FindObjectOfType<LootLever>());
		Tap("Interact");
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentQuota > 0, 600));
		// 800 doubled for the hot statue plus 400 for the vase gives 2000, which matches the
		// message.
		Assert.Equal(800 * 2 + 400, WM.quotaManager.currentQuota);
		// Delivered items are destroyed.
		Assert.All(loot, item => Assert.True(item == null));
		Assert.True(Said("delivered items worth: $2000"));

		int credits = WM.sharedMoney, days = WM.quotaManager.daysRemaining;
		Face(Object.FindObjectOfType<FinalizeButton>());
		Hold("Interact", 1.2f);
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentTier == 2, 120));
		// An integer days × 100, plus a quarter of the 2000 delivered, plus 250. With two days
		// left that is 200 + 500 + 250 = 950.
		int cut = Mathf.RoundToInt(days * (1000 / 10) + 2000 * 0.25f) + 1000 / 4; // and the hideout's money printer pays a quarter of the quota
		Engine.RunFrames(2);
		Assert.Equal(credits + cut, WM.sharedMoney);
		// Finalizing resets the quota, moves to tier 2 and sets the days back to three.
		Assert.Equal(0, WM.quotaManager.currentQuota);
		Assert.Equal(3, WM.quotaManager.daysRemaining);
		Assert.True(Said("quota reached message"));
	}

	[Fact]
	public void ACompletedRequestListPaysTheQuotaAndIsSaved()
	{
		Heist();
		PickUp("Ring");
		Tap("next item");
		PickUp("Necklace");
		GoHome();
		// The ring and the necklace go to two different floor spots near the computer's lists.
		DropAt(Floor(6), new Vector3(0f, 0f, 1f));
		Tap("next item");
		DropAt(Floor(7), new Vector3(0f, 0f, 1f));
		Pickupable[] jewellery = { Dropped("Ring"), Dropped("Necklace") };
		ItemRequestUI list = Object.FindObjectOfType<ItemRequestUI>();
		Face(Computer.Instance);
		Tap("Interact"); // the computer shows the lists with what is here
		// Every row of the list sees its item before the list's button is clicked.
		Assert.All(list.GetComponentsInChildren<RequestedItemUI>(), row => Assert.True(row.hasItem));
		int xp = Player.skillManager.currentExperience;

		Click(list.GetComponentInChildren<UnityEngine.UI.Button>());
		Engine.RunFrames(2);
		Assert.True(list.isCompleted);
		Assert.Equal(600, WM.quotaManager.currentQuota);
		// The list pays 600 into the quota and 20 XP.
		Assert.Equal(xp + 20, Player.skillManager.currentExperience);
		Assert.All(jewellery, item => Assert.True(item == null));
		// Read from ES3's cache with a default of 0, so 1 means the completed list was saved.
		Assert.Equal(1, ES3.Load("request_jewellery", 0, new ES3Settings(ES3.Location.Cache)));
		Assert.Equal(1, WM.itemListsCompleted);
		Assert.Equal("1/1", Object.FindObjectOfType<RequestCategoryButton>().completedAmountTxt.text);
	}

	[Fact]
	public void TheChallengeBoardListsTheQuotasChallengesAndACompletedOnePaysWhenClaimed()
	{
		Hideout();
		ChallengeBoard board = WM.challengesManager.challengesBoard;
		// Three challenges are listed, and all of them start active.
		Assert.Equal(3, board.spawnedChallenges.Count);
		Assert.All(WM.challengesManager.challenges, c => Assert.True(c.isActive));

		// A lock has to be unlocked during a job to complete the "lock_unlocked" challenge.
		Travel(); // a lock is unlocked on the next job: the Suburb's back door, with the master key found there
		PickUp("Master Key");
		Face(Find<Openable>("Back door"));
		Tap("Interact");
		GoHome();
		board = WM.challengesManager.challengesBoard;
		ChallengeUI done = board.spawnedChallenges.Single(ui => ui.assignedChallenge.challengeAdvanceID == "lock_unlocked");
		Engine.RunFrames(20);
		// After 20 frames the completed challenge shows its claim button, and its text carries a
		// sprite tag.
		Assert.True(done.claimRewardObj.activeSelf);
		Assert.Contains("lock_unlocked <sprite=0>", done.challengeTxt.text);
		int credits = WM.sharedMoney;
		Click(done.claimRewardObj.GetComponent<UnityEngine.UI.Button>());
		Engine.RunFrames(2);
		// Claiming pays 250 credits. The board then drops to two challenges, and the completed
		// count is 1.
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
		PickUp("Golden statue");
		Vector3 trunk = car.carTrunk.transform.position;
		DropAt(new Vector3(trunk.x, 0.1f, trunk.z), new Vector3(0f, 0f, 1f)); // into the open trunk, from behind the car
		Pickupable loot = Dropped("Golden statue");
		PickUp("Fuel can");
		Face(car.GetComponentInChildren<CarTrigger>());
		// With the fuel can in hand, "Relock" at the car's trigger fills the tank to 100.
		Tap("Relock");
		Assert.Equal(100f, car.fuelLeft);
		// After refuelling, the can's first damagesPerItem entry reads 60.
		Assert.Equal(60f, Player.inventory.itemSlots[Player.inventory.currentItemIndex].damagesPerItem[0]);
		Engine.RunFrames(20);
		// Holding Interact for one second at the trigger puts the player in the driver's seat.
		Hold("Interact", 1f);
		Assert.True(Engine.RunUntil(() => WM.carManager.drivingCar, 30));
		Assert.True(Player.drivingCar);
		Assert.True(car.engineOn);
		Assert.Equal(1, car.playersInCar);
		Assert.Equal(Player.nickname, car.playerNickname);
		Assert.True(WM.carManager.carCamera.gameObject.activeSelf);
		// While the car is driven, loot in the trunk is parented to the trunk and its collisions
		// are off.
		Assert.Same(car.carTrunk.transform, loot.transform.parent);
		Assert.True(loot.collisionsDisabled);

		Engine.RunFrames(40);
		Tap("Interact");
		Assert.False(WM.carManager.drivingCar);
		Assert.False(car.engineOn);
		Assert.Equal(0, car.playersInCar);
		// Getting out unparents the loot and turns its collisions back on.
		Assert.Null(loot.transform.parent);
		Assert.False(loot.collisionsDisabled);
		Engine.RunFrames(5);
		Vector3 exit = car.exitPositions[0].transform.position;
		// Compares only x and z, so the player stands within 0.5 units of the first exit point
		// whatever the height.
		Assert.True(Vector2.Distance(new Vector2(exit.x, exit.z), new Vector2(Player.transform.position.x, Player.transform.position.z)) < 0.5f);
	}

	[Fact]
	public void ACarDrivenIntoTheBarnAtSpeedIsDentedAndTheBuyerPaysLessForIt()
	{
		Heist();
		CarController car = Object.FindObjectOfType<CarController>();
		CarTrigger door = car.GetComponentInChildren<CarTrigger>();
		Face(door);
		Hold("Interact", 1f);
		Assert.True(Engine.RunUntil(() => WM.carManager.drivingCar, 30));
		Input.SetAxis("Vertical", 1f); // full throttle at the barn's east wall
		Assert.True(Engine.RunUntil(() =>
		{
			// Aims the car at the barn's east wall until any damage registers. The wait is capped
			// at 20 s.
			Steer(car, new Vector3(-29f, 0f, 47f));
			return car.carDamage > 0f;
		}, 20 * 60));
		// The impact spawns an effect object named "Car impact(Clone)".
		Assert.NotNull(GameObject.Find("Car impact(Clone)"));
		float damage = car.carDamage;
		Input.SetAxis("Horizontal", 0f);
		Input.SetAxis("Vertical", -1f); // backs off the wall
		Engine.RunFrames(2 * 60);
		TriggerSensor lot = Object.FindObjectOfType<CarSellTrigger>().sensor;
		Assert.True(Engine.RunUntil(() => // slowly east past the far strip, then down the street into the buyer's lot
		{
			// Keeps the car slow by applying throttle only while its speed is under 15.
			Input.SetAxis("Vertical", car.currentSpeed < 15f ? 1f : 0f);
			Vector3 at = car.transform.position;
			// Aims at (12, 44) while x is under 12, then at a point 10 units toward -z of the car,
			// which heads down the street.
			Steer(car, at.x < 12f ? new Vector3(12f, 0f, 44f) : new Vector3(18f, 0f, at.z - 10f));
			// Done once the buyer lot's sensor detects the driver's door trigger object.
			return lot.Detections.Contains(door.gameObject);
		}, 60 * 60));
		Input.SetAxis("Horizontal", 0f);
		Input.SetAxis("Vertical", -1f); // the brake
		Assert.True(Engine.RunUntil(() => car.currentSpeed < 1f, 2 * 60));
		Input.SetAxis("Vertical", 0f);
		Tap("Interact"); // gets out
		Face(Object.FindObjectOfType<CarSellPoint>());
		Hold("Interact", 1.1f);
		// Each point of damage takes 0.5% off the 2000 price. For example, damage 20 gives 2000 ×
		// 0.9 = 1800.
		int price = Mathf.RoundToInt(2000 * (1f - damage * 0.005f));
		Assert.True(price < 2000);
		Assert.Equal(price, WM.quotaManager.currentQuota);
		Assert.True(Said("car was sold for: $" + price));
	}

	/// <summary>The driver turns the wheel toward a point, as far as it turns.</summary>
	static void Steer(CarController car, Vector3 to) => Input.SetAxis("Horizontal", Mathf.Clamp(Vector3.SignedAngle(car.transform.forward, to - car.transform.position, Vector3.up) / 10f, -1f, 1f));

	[Fact]
	public void ACarDrivenByTheThrottleToTheBuyersLotSellsForItsValueAndTheTrunkLootIntoTheQuota()
	{
		Heist();
		CarController car = Object.FindObjectOfType<CarController>();
		PickUp("Golden statue");
		Vector3 trunk = car.carTrunk.transform.position;
		DropAt(new Vector3(trunk.x, 0.1f, trunk.z), new Vector3(0f, 0f, 1f)); // into the open trunk, from behind the car
		Pickupable loot = Dropped("Golden statue");
		Face(car.GetComponentInChildren<CarTrigger>());
		Hold("Interact", 1f);
		Assert.True(Engine.RunUntil(() => WM.carManager.drivingCar, 30));
		TriggerSensor lot = Object.FindObjectOfType<CarSellTrigger>().sensor;
		// The car starts outside the buyer's lot.
		Assert.DoesNotContain(car.GetComponentInChildren<CarTrigger>().gameObject, lot.Detections);
		Input.SetAxis("Vertical", 1f); // the throttle, up the street
		// Drives up the street until z passes 10.5, with a cap of 5 s, then brakes to a stop
		// inside the lot.
		Assert.True(Engine.RunUntil(() => car.transform.position.z > 10.5f, 5 * 60));
		Assert.True(car.currentSpeed > 7.5f);
		Input.SetAxis("Vertical", -1f); // the brake
		Assert.True(Engine.RunUntil(() => car.currentSpeed < 1f, 2 * 60));
		Input.SetAxis("Vertical", 0f);
		Engine.RunFrames(30);
		Assert.Contains(car.GetComponentInChildren<CarTrigger>().gameObject, lot.Detections);
		Tap("Interact"); // gets out
		Assert.False(WM.carManager.drivingCar);
		Face(Object.FindObjectOfType<CarSellPoint>());
		Hold("Interact", 1.1f);
		// The car's 2000 plus the 800 statue in its trunk.
		Assert.Equal(2000 + 800, WM.quotaManager.currentQuota);
		// Selling destroys both the car and the loot in its trunk. Unity's == null is true for
		// destroyed objects.
		Assert.True(car == null);
		Assert.True(loot == null);
		// "010_car" is added to the picked-item prefs to reset.
		Assert.Contains("010_car", WM.pickedItemPrefsToReset);
		Assert.True(Said("car was sold for: $2800"));
	}

	[Fact]
	public void ABoughtDropOffBoxSendsTheLootInsideToTheTruck()
	{
		ES3.Save("dropOffBoxReward", true, new ES3Settings(BackupManager.WORLD_REWARDS_FILE_NAME)); // a world reward won in an earlier game
		Heist();
		DropOffBox box = Object.FindObjectOfType<DropOffBox>();
		// The box is locked within 120 frames. Unlocking it costs 250 credits.
		Assert.True(Engine.RunUntil(() => box.isLocked, 120));
		int credits = WM.sharedMoney;
		Face(box);
		Hold("Interact", 1.1f);
		Assert.False(box.isLocked);
		Assert.Equal(credits - 250, WM.sharedMoney);

		PickUp("Golden statue");
		Player.SetPlayerPosition(new Vector3(-8f, 0.1f, -38f), Vector3.zero); // in the back room, facing its empty middle
		Engine.RunFrames(2);
		Tap("Drop"); // let fall from the hand, it gets chipped
		Engine.RunFrames(60);
		// Dropping from the hand damages the statue. The damage is kept to check that sending
		// preserves it.
		float damage = Dropped("Golden statue").currentDamage;
		Assert.True(damage > 0f);
		PickUp(Dropped("Golden statue"));
		// Aims 0.35 units below the box's position, at its floor.
		DropAt(box.transform.position - new Vector3(0f, 0.35f, 0f), new Vector3(0f, 0f, 1f)); // onto the box's floor
		Pickupable loot = Dropped("Golden statue");
		// The box may take up to 16 s to send the loot.
		Assert.True(Engine.RunUntil(() => loot == null, 60 * 16));
		Pickupable sent = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "Golden statue");
		// The sent copy appears exactly at the object tagged "SpawnLootTruck" and keeps its
		// damage.
		Assert.Equal(GameObject.FindGameObjectWithTag("SpawnLootTruck").transform.position, sent.transform.position);
		Assert.Equal(damage, sent.currentDamage);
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
		// Opening with a tap spawns exactly one loud bell alert.
		Assert.Single(Object.FindObjectsOfType<Fusion.NetworkObject>(), o => o.name.StartsWith("Loud bell alert"));
		Engine.RunFrames(60);
		// After 60 frames the door has swung to between 80° and 91°.
		Assert.InRange(front.transform.localEulerAngles.y, 80f, 91f);
		Engine.RunFrames(20);
		Face(front);
		// Holding Interact for one second closes the door.
		Hold("Interact", 1f);
		Assert.False(front.isOpen);

		Openable back = Find<Openable>("Back door");
		Assert.True(back.isLocked);
		PickUp("Master Key"); // it lies in the back room
		Face(back);
		Tap("Interact");
		Assert.False(back.isLocked);
		// The master key unlocks the back door without setting off its alarm and completes the
		// "lock_unlocked" challenge.
		Assert.True(back.unlockedByPlayer);
		Assert.False(back.alarmActive);
		Assert.True(WM.challengesManager.challenges.Single(c => c.challengeAdvanceID == "lock_unlocked").isCompleted);
	}

	[Fact]
	public void TheSecurityCameraSpotsThePlayerMovingInItsResidenceAndRaisesTheAlarm()
	{
		Heist();
		SecurityCamera camera = Object.FindObjectOfType<SecurityCamera>();
		// A point 1.5 units below the camera and 4 units toward -z, inside its view.
		Vector3 inView = camera.transform.position + new Vector3(-1f, -1.5f, -4f);
		// Forces the position for 30 frames, because the condition is always false.
		Engine.RunUntil(() =>
		{
			Player.transform.position = inView;
			return false;
		}, 30);
		Assert.Equal(GameScenes.ResidenceNumber, Player.currentPosessionNumber); // the residence's grounds took the player in
		Assert.True(camera.playerInCameraRange);
		// Being in range alone does not mark the player. Moving sideways does.
		Assert.False(camera.isMarked);

		Input.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => camera.isMarked, 60));
		Input.SetAxis("Horizontal", 0f);
		Assert.True(camera.alarmSource.isPlaying);
		Assert.True(Said("you were spotted by camera"));
		// The police's last seen position lies within 3 units of where the player stood.
		Assert.True(Vector3.Distance(inView, WM.policeManager.lastSeenPosition) < 3f);
		// The camera's spotting is stored in ES3's cache under "010_camera".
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
		// Opening destroys the crate and leaves exactly one "Skill magazine".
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
		OpenPinboard();
		LocationButton mansion = Named("Mansion");
		Assert.True(mansion.lockedObj.activeSelf);
		Click(mansion);
		Assert.True(mansion.isLocked);
		// Clicking with 500 credits leaves the location locked and the credits unchanged.
		Assert.Equal(500, WM.sharedMoney);
		Assert.True(Said("not enough credits"));

		// Raises the credits to 1100. Buying leaves 100, so the mansion costs 1000.
		WM.RPC_AddMoney(600);
		Engine.Frame();
		Click(mansion);
		Engine.Frame();
		Assert.False(mansion.isLocked);
		Assert.True(mansion.normalObj.activeSelf);
		Assert.Equal(100, WM.sharedMoney);
		// The unlock is saved in ES3's cache under "Mansion_unlocked".
		Assert.True(ES3.KeyExists("Mansion_unlocked", new ES3Settings(ES3.Location.Cache)));
		Click(mansion);
		// A click once the mansion is unlocked selects it as location index 1.
		Assert.Equal(1, WM.currentLocationIndex);
	}

	[Fact]
	public void FinalizingAShortQuotaWarnsFirstThenFailsTheGame()
	{
		Hideout();
		FinalizeButton finalize = Object.FindObjectOfType<FinalizeButton>();
		Face(finalize);
		Hold("Interact", 1.2f);
		// The first hold with a short quota only warns, and 60 frames later the game has not
		// failed.
		Assert.True(Said("quota finalize warning"));
		Engine.RunFrames(60);
		Assert.False(WM.quotaFailed);

		Hold("Interact", 1.2f);
		// The second hold fails the game within 120 frames and leaves the tier at 1.
		Assert.True(Engine.RunUntil(() => WM.quotaFailed, 120));
		Assert.Equal(1, WM.quotaManager.currentTier);
		Assert.True(Said("you have failed"));
	}

	[Fact]
	public void AListIsDeliveredOnlyWhenWholeAndFakeJewelleryCostsCredits()
	{
		Heist();
		PickUp("Ring");
		GoHome();
		DropAt(Floor(6), new Vector3(0f, 0f, 1f));
		Pickupable ring = Dropped("Ring");
		ItemRequestUI list = Object.FindObjectOfType<ItemRequestUI>();
		// With only the ring present, the list is not delivered: the ring stays and the quota
		// stays 0.
		Click(list.GetComponentInChildren<UnityEngine.UI.Button>());
		Assert.False(list.isCompleted);
		Assert.True(ring != null);
		Assert.Equal(0, WM.quotaManager.currentQuota);

		PickUp(ring); // and takes it along on the next job, where a fake necklace lies
		Travel();
		Tap("next item");
		PickUp(Find<Pickupable>("Fake necklace"));
		GoHome();
		list = Object.FindObjectOfType<ItemRequestUI>();
		Click(list.GetComponentInChildren<UnityEngine.UI.Button>());
		Engine.RunFrames(2);
		Assert.True(list.isCompleted);
		Assert.Equal(600, WM.quotaManager.currentQuota);
		// Credits drop from 500 by 150 / 2 = 75, to 425.
		Assert.Equal(500 - 150 / 2, WM.sharedMoney);
		Assert.True(Said("fake jewelry penalty"));
	}

	[Fact]
	public void LightsGarageAndAWindowBrokenForAJobWithTheCrowbarBroughtFromTheHideout()
	{
		Hideout();
		Player.skillManager.ReceiveXP(30); // the job is for level 2
		TakeJob("Dave's", "break the window");
		// The crowbar is picked up in the hideout and carried into the run.
		Face(Find<Pickupable>("Crowbar"));
		Tap("Interact");
		Travel();
		LightSwitch lightSwitch = Object.FindObjectOfType<LightSwitch>();
		Face(lightSwitch);
		Tap("Interact");
		// Each tap on the switch toggles its first assigned lamp.
		Assert.True(lightSwitch.assignedLamps[0].lightObj.activeSelf);
		Tap("Interact");
		Assert.False(lightSwitch.assignedLamps[0].lightObj.activeSelf);

		GarageDoor garage = Object.FindObjectOfType<GarageDoor>();
		Face(Object.FindObjectOfType<GarageSwitch>());
		Tap("Interact");
		Assert.True(garage.isOpen);
		// Checks the animator's state name on layer 0 as well as the door's open flag.
		Assert.True(garage.animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));

		Destroyable window = Find<Destroyable>("Window");
		GameObject glass = window.deactivate;
		// The crowbar becomes the current weapon.
		Assert.Equal("Crowbar", Player.weaponManager.currentWeapon.name);
		Face(window);
		// Two blows, each followed by 45 frames for its swing to land.
		for (int blow = 1; blow <= 2; blow++)
		{
			Tap("Use");
			Engine.RunFrames(45);
		}
		// Two blows leave the window at 10 health with its glass still up, and each blow spawns a
		// "Glass impact".
		Assert.Equal(10f, window.health);
		Assert.True(glass.activeSelf);
		// The crowbar's own damage reads 10 after the two blows.
		Assert.Equal(10f, Player.inventory.itemSlots[Player.inventory.currentItemIndex].ReturnCurrentDamage());
		Assert.Equal(2, Object.FindObjectsOfType<Fusion.NetworkObject>().Count(o => o.name.StartsWith("Glass impact")));
		// The third blow breaks the glass and spawns one "Glass shards".
		Tap("Use");
		Engine.RunFrames(45);
		Assert.False(glass.activeSelf);
		Assert.Single(Object.FindObjectsOfType<Fusion.NetworkObject>(), o => o.name.StartsWith("Glass shards"));
		Engine.Frame();
		// One frame later the broken window has paid the job's 150 into the quota.
		Assert.Equal(150, WM.quotaManager.currentQuota);
	}

	[Fact]
	public void TheKeypadAlarmAnswersALaserTripAndHackingTheKeypadSilencesTheHouse()
	{
		Heist();
		Keypad keypad = Object.FindObjectOfType<Keypad>();
		LaserAlarm laser = Object.FindObjectOfType<LaserAlarm>();
		// The laser is linked to its keypad within 120 frames.
		Assert.True(Engine.RunUntil(() => laser.assignedKeypad == keypad, 120));
		Player.SetPlayerPosition(laser.transform.position + new Vector3(0f, -1.5f, -1.5f), Vector3.zero); // in front of the beam, facing it
		Engine.RunFrames(2);
		Input.SetAxis("Vertical", 1f);
		Assert.True(Engine.RunUntil(() => Player.transform.position.z > laser.transform.position.z + 1f, 180)); // walks through it
		Input.SetAxis("Vertical", 0f);
		// Crossing the beam hides it, sounds the keypad's alarm and sets the police's last seen
		// position to the laser's sensor.
		Assert.False(laser.beamObj.activeSelf);
		Assert.True(keypad.alarmSource.isPlaying);
		Assert.True(Said("alarm triggered"));
		Assert.Equal(laser.sensor.transform.position, WM.policeManager.lastSeenPosition);
		Engine.RunFrames(310);
		// The laser is active again 310 frames later.
		Assert.True(laser.isActive);

		Face(keypad);
		Tap("Relock"); // the player types the house's code into the keypad
		KeypadMinigame pad = Object.FindObjectOfType<KeypadMinigame>();
		// Clicks the minigame's key for each character of the keypad's code, in order.
		foreach (char digit in keypad.code) MouseClick(pad.keypadButtonsInOrder.Find(b => b.key == digit.ToString()));
		// Unlocking the keypad disables the camera, the motion sensor's light, the laser, the
		// smoke detector's collider and the back door's alarm.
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
		Pinboard pinboard = OpenPinboard();
		Click(pinboard.nextDifButton.transform);
		Click(pinboard.confirmDifButton.transform);
		// Moving to the next difficulty and confirming selects preset 2, which still holds after
		// travelling.
		Assert.Equal(2, WM.difficultyManager.currentPreset);
		Travel();
		Assert.Equal(2, WM.difficultyManager.currentPreset);
		Engine.RunFrames(90);
		// After 90 frames, two golden cards lie in the location.
		Assert.Equal(2, Object.FindObjectsOfType<Pickupable>().Count(p => p.assignedItem.isGoldenCard));
		ItemActivator stand = Object.FindObjectOfType<ItemActivator>();
		Assert.True(stand.betterItemActivate.activeSelf);
		Assert.False(stand.normalItemActivate.activeSelf);
		// Exactly one of the random item slots is active.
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
		// Taking the stand's normal loot records "010_loot_silver" in the prefs to reset.
		Assert.Contains("010_loot_silver", WM.pickedItemPrefsToReset);

		GoHome();
		Travel();
		stand = Object.FindObjectOfType<ItemActivator>();
		// On the next visit the stand shows its better item instead.
		Assert.True(Engine.RunUntil(() => stand.betterItemActivate.activeSelf, 120));
		Assert.False(stand.normalItemActivate.activeSelf);
	}

	[Fact]
	public void TheResidencesTenantWhoSeesThePlayerFailsTheJobAndHisFrightRaisesTheHousesSecurityAndThePoliceAlertForTheNextRuns()
	{
		Hideout();
		TakeJob("Dave's", "plant the package");
		LocationButton residence = Named(GameScenes.Residence);
		Assert.True(residence.normalObj.activeSelf);
		Travel(GameScenes.Residence);
		NPC tenant = Object.FindObjectsOfType<NPC>().Single(n => !n.isPolice);
		Posession home = tenant.assignedPosession;
		JobInstance job = Assert.Single(home.jobs);
		Assert.True(job.isAccepted);
		Assert.Equal(0, home.currentSecurityLevel);
		// Places the player 6 units toward +z of the tenant's home, turned 180° to face back
		// toward it.
		Player.SetPlayerPosition(GameScenes.TenantHome + new Vector3(0f, 0f, 6f), new Vector3(0f, 180f, 0f));
		Assert.True(Engine.RunUntil(() => tenant.runAway, 600));
		Assert.True(job.isFailed);
		Assert.False(job.isAccepted);
		Assert.True(Said("job failed: plant the package"));
		// The tenant's fright fails the accepted job, raises the home's security from 0 to 1 and
		// starts a police chase.
		Assert.Equal(1, home.currentSecurityLevel);
		Assert.True(Engine.RunUntil(() => WM.policeManager.currentChaseLevel > 0, 600));

		// Dawn ends the run, as in the dawn test.
		WM.enviro.Time.SetTimeOfDay(5.98f);
		Assert.True(Engine.RunUntil(() => WM.returnHomeInTime, 120));
		WM.returnHomeTimer = 1f; // the minute to get away passes
		Assert.True(Engine.RunUntil(GameScenes.Reached, 2000));
		// The raised security level is saved in ES3's cache under the residence number plus
		// "_security".
		Assert.Equal(1, ES3.Load(GameScenes.ResidenceNumber + "_security", 0, new ES3Settings(ES3.Location.Cache)));
		Engine.RunFrames(2);
		residence = Named(GameScenes.Residence);
		Assert.True(residence.policeAlertImg.enabled);

		TipsRoutines tips = TipsPage("Dave's"); // the failed job is taken again on the tips website for its retry cost
		JobInfoUI row = JobRow(tips, "plant the package");
		Assert.True(row.failedTxt.gameObject.activeSelf);
		Assert.Equal(" [failed]", row.failedTxt.text);
		Assert.Equal("₡50", row.retryCostTxt.text);
		// Adds the difference needed to leave exactly 40 credits, which is under the 50 retry
		// cost.
		WM.RPC_AddMoney(40 - WM.sharedMoney);
		Engine.Frame();
		Click(row.acceptButton.transform);
		Assert.True(Told("not enough credits"));
		Assert.True(row.assignedJob.isFailed);
		// 40 + 60 = 100 credits. The retry then leaves 50.
		WM.RPC_AddMoney(60);
		Engine.Frame();
		Click(row.acceptButton.transform);
		Assert.True(row.assignedJob.isAccepted);
		Assert.False(row.assignedJob.isFailed);
		Assert.Equal(50, WM.sharedMoney);
		LeaveComputer();

		Travel(); // the same house in the Suburb is locked tighter
		Engine.RunFrames(90);
		Openable back = Find<Openable>("Back door");
		Assert.Equal("Bobby Pin", back.requiredLockpickItem.itemName);
		// The house's back door now needs a bobby pin, and its first extra lock is active.
		Assert.True(GameObject.Find("Extra locks 010").transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void LootLeftInTheTruckComesHomeInItAndTheMagicLeverPullsItIntoTheDeliveryBox()
	{
		Heist();
		Face(Find<Pickupable>("Vase"));
		Tap("Interact");
		Assert.Equal("Vase", Player.inventory.itemSlots[Player.inventory.currentItemIndex].assignedItem.itemName);
		SaveTruckItems truck = WM.truckItemsSaver;
		// Forces the pose for 50 frames behind the truck, with the camera pitched 50° down.
		Engine.RunUntil(() =>
		{
			Player.transform.position = truck.transform.position + new Vector3(0f, 0.1f, -2.5f); // behind the truck, looking down into it
			Player.transform.rotation = Quaternion.identity;
			Player.cameraTransform.localRotation = Quaternion.Euler(50f, 0f, 0f);
			return false;
		}, 50);
		Tap("Drop");
		Engine.RunFrames(5);
		// The truck's sensor sees the dropped vase.
		Assert.Contains(truck.sensor.Detections, g => g.name.StartsWith("Vase"));

		GoHome();
		truck = WM.truckItemsSaver;
		// Back home, the vase is in the truck within 120 frames.
		Assert.True(Engine.RunUntil(() => truck.sensor.Detections.Any(g => g.name.StartsWith("Vase")), 120));

		DeliveryBox box = Object.FindObjectOfType<DeliveryBox>();
		Face(Object.FindObjectOfType<MagicLever>());
		// The magic lever moves the vase into the delivery box, where its sensor detects it.
		Tap("Interact");
		Engine.RunFrames(5);
		Assert.Contains(box.itemsSensor.Detections, g => g.name.StartsWith("Vase"));
		Face(Object.FindObjectOfType<LootLever>());
		Tap("Interact");
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentQuota > 0, 600));
		// The vase alone delivers 400.
		Assert.Equal(400, WM.quotaManager.currentQuota);
	}

	[Fact]
	public void TheHostPicksTheSuburbsBackStreetToArriveByAndTheRunPinboardsMapShowsTheHousesFinds()
	{
		Hideout();
		Pinboard pinboard = OpenPinboard();
		Click(Named(GameScenes.Location));
		Engine.RunFrames(60);
		Assert.Equal("arrival point: front street", pinboard.arrivalPointTxt.text);
		// The second start point button selects the back street.
		Click(pinboard.startPointButtons[1].GetComponentInChildren<UnityEngine.UI.Button>());
		Assert.Equal("arrival point: back street", pinboard.arrivalPointTxt.text);
		Assert.True(pinboard.startPointButtons[1].enabled);
		Assert.False(pinboard.startPointButtons[0].enabled);
		Click(Named(GameScenes.Residence)); // a location with one way in hides the choice
		Assert.False(pinboard.arrivalPointTxt.gameObject.activeSelf);
		Assert.False(pinboard.startPointButtons[1].gameObject.activeSelf);
		// Selecting a location with one way in resets the start point to 0.
		Assert.Equal(0, pinboard.currentStartPoint);
		Click(Named(GameScenes.Location));
		Assert.Equal("arrival point: front street", pinboard.arrivalPointTxt.text);
		Click(pinboard.startPointButtons[1].GetComponentInChildren<UnityEngine.UI.Button>());
		Click(pinboard.summaryButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		Assert.True(Engine.RunUntil(() => ActiveScene == GameScenes.Location && Ready(), 3000));
		Engine.RunFrames(60);
		// The crew arrives at spawn point 1: the truck stands at the back street, and the player
		// is within 1.5 units of a point 10 units toward -z of it.
		Assert.Equal(1, WM.spawnPointIndex);
		Assert.Equal(GameScenes.BackStreet, WM.truckObj.position);
		Assert.InRange(Vector3.Distance(Player.transform.position, GameScenes.BackStreet + new Vector3(0f, 0f, -10f)), 0f, 1.5f);

		PickUp("Vase");
		Pinboard runInfo = Pinboard.Instance;
		Face(runInfo.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		// The main summary's button opens the map page.
		Click(runInfo.mainSummaryObj.GetComponentInChildren<UnityEngine.UI.Button>());
		Assert.True(runInfo.mapObj.activeSelf);
		Assert.False(runInfo.mainSummaryObj.activeSelf);
		Assert.True(runInfo.maps.allMaps.Single(m => m.name == GameScenes.Location).activeSelf);
		Assert.False(runInfo.maps.allMaps.Single(m => m.name == GameScenes.Residence).activeSelf);
		Click(runInfo.maps.GetComponentInChildren<MapLocationClick>());
		Assert.Equal(GameScenes.ResidenceNumber, runInfo.maps.hoverLocationNameTxt.text);
		// The hover text shows the residence's counts, with the vase taken counted as 1 of 1 loot.
		Assert.Equal("loot: 1/1\nstolen cars: 0/1\ncompleted jobs: 0/2", runInfo.maps.hoverLocationInfoTxt.text);
	}

	[Fact]
	public void AtTheResidenceTheRunPinboardsReturnCanBeCancelledAndThenTakesTheCrewHome()
	{
		Hideout();
		Travel(GameScenes.Residence);
		Pinboard runInfo = Pinboard.Instance;
		Face(runInfo.GetComponentInChildren<PinboardActivator>());
		Tap("Interact");
		Click(runInfo.runInfoButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		// At the residence, the return starts a 10 s countdown that can be cancelled.
		Assert.True(runInfo.cooldownToReturn);
		Assert.True(Said("return home in 10 sec"));
		Click(runInfo.returnCancelButton.GetComponent<UnityEngine.UI.Button>());
		Assert.False(runInfo.cooldownToReturn);
		Assert.False(runInfo.returnCountdownButtons.activeSelf);
		Assert.True(runInfo.runInfoButtons.activeSelf);
		Assert.True(Said("return to hideout cancelled"));
		Engine.RunFrames(700); // past the countdown's 10 s
		Assert.Equal(GameScenes.Residence, ActiveScene);

		// Without a cancel the countdown runs out, the crew comes home and the day moves on to 2.
		Click(runInfo.runInfoButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		Assert.True(Engine.RunUntil(GameScenes.Reached, 2000));
		Assert.Equal(2, WM.currentDay);
	}
}
