using System.Collections.Generic;
using System.IO;
using System.Linq;
using Micosmo.SensorToolkit;
using Rewired;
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
		Assert.True(Engine.RunUntil(() => GameScenes.Reached() && Pinboard.Instance.player != null, Program.MaxFrames));
	}

	static void Heist()
	{
		Hideout();
		Travel();
	}

	/// <summary>From the hideout, the host picks the residence on the pinboard and starts the job; the location loads.</summary>
	static void Travel()
	{
		Pinboard pinboard = Pinboard.Instance;
		pinboard.SelectLocation(GameScenes.Location);
		pinboard.BeginJobCooldown();
		Assert.True(Engine.RunUntil(() => ActiveScene == GameScenes.Location && Ready(), 3000));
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

	static void Click(UnityEngine.UI.Button button) => button.onClick.Invoke();

	static void Tap(string action)
	{
		ReInput.SetButton(action, true);
		Engine.Frame();
		ReInput.SetButton(action, false);
		Engine.RunFrames(2);
	}

	static void Hold(string action, float seconds)
	{
		ReInput.SetButton(action, true);
		Engine.RunFrames(Mathf.CeilToInt(seconds * 60f));
		ReInput.SetButton(action, false);
		Engine.RunFrames(2);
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
		runInfo.BeginReturnCooldown();
		Assert.True(Engine.RunUntil(() => SummaryManager.Instance.canvasObj.activeSelf, 700));
		Assert.True(Engine.RunUntil(GameScenes.Reached, 1000));
		Assert.Equal(2, WM.currentDay);
	}

	[Fact]
	public void AtDawnTheCrewMustLeaveAndTheSummaryTakesThemHomeADayLater()
	{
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
		Assert.Equal("0/1", SummaryManager.Instance.lootTxt.text);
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
		foreach (Pickupable loot in new[] { Drop(hot.itemName, box.transform.position), Drop("Vase", box.transform.position) }) box.itemsSensor.OnTriggerEnter(loot.GetComponent<Collider>());
		Face(Object.FindObjectOfType<LootLever>());
		Tap("Interact");
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentQuota > 0, 600));
		Assert.Equal(800 * 2 + 400, WM.quotaManager.currentQuota);
		Assert.Empty(Object.FindObjectsOfType<Pickupable>());
		Assert.True(Said("delivered items worth: $2000"));

		int credits = WM.sharedMoney;
		Face(Object.FindObjectOfType<FinalizeButton>());
		Hold("Interact", 1.2f);
		Assert.True(Engine.RunUntil(() => WM.quotaManager.currentTier == 2, 120));
		int cut = Mathf.RoundToInt(3 * (1000 / 10) + 2000 * 0.25f);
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
		Drop("Ring", HideoutSpot(6));
		Drop("Necklace", HideoutSpot(7));
		list.GetComponentInParent<RequestPage>().RefreshActiveCategory();
		Assert.All(list.GetComponentsInChildren<RequestedItemUI>(), row => Assert.True(row.hasItem));
		int xp = Player.skillManager.currentExperience;

		Click(list.GetComponentInChildren<UnityEngine.UI.Button>());
		Engine.RunFrames(2);
		Assert.True(list.isCompleted);
		Assert.Equal(600, WM.quotaManager.currentQuota);
		Assert.Equal(xp + 20, Player.skillManager.currentExperience);
		Assert.Empty(Object.FindObjectsOfType<Pickupable>());
		Assert.Equal(1, ES3.Load("request_jewellery", 0, new ES3Settings(ES3.Location.Cache)));
		Assert.Equal(1, WM.itemListsCompleted);
		Assert.Equal("1/1", Object.FindObjectOfType<RequestCategoryButton>().completedAmountTxt.text);
	}
}
