/*
 * Plays whole-game scenarios frame by frame through the GameTest harness. Each fact loads a save,
 * moves through the hideout to a location, places the player with StandAt and LookAt or simulated
 * button and axis input, and then waits with Engine.RunUntil under a frame budget for NPC, police,
 * sensor, HUD and item outcomes. The helpers chain together: EnterHideout loads save 0 and waits
 * for the scene. EnterResidence and EnterSuburb skip the intro and travel through
 * HideoutAndProgressTests. All budgets count frames at 60 per simulated second.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerWorldAndNpcTests : GameTest
{
	/// <summary>
	/// Frames per simulated second: 10 * Second is a budget of 600 frames.
	/// </summary>
	const int Second = 60;

	static PoliceManager Police => WM.policeManager;
	/// <summary>
	/// Evaluated again on every access. It picks the first NPC that is neither police nor wandering
	/// police, and First throws if there is none.
	/// </summary>
	static NPC Tenant => Object.FindObjectsOfType<NPC>().First(n => !n.isPolice && !n.isWanderingPolice);

	/// <summary>From the hideout, the host takes the crew to the residence by the pinboard; until the tenant is loaded.</summary>
	static NPC EnterResidence()
	{
		EnterHideout();
		SkipHideoutIntro();
		Travel(GameScenes.Residence);
		// The tenant only counts as loaded once isReady is set, and it gets up to ten seconds to
		// reach it.
		Assert.True(Engine.RunUntil(() => Tenant.isReady, 10 * Second));
		return Tenant;
	}

	static void EnterHideout()
	{
		Load(0);
		// Program.MaxFrames is the widest budget, used for full scene loads.
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
	}

	/// <summary>From the hideout, the host picks the Suburb on the pinboard and starts the job; the crew gets out of the truck.</summary>
	static void EnterSuburb()
	{
		EnterHideout();
		SkipHideoutIntro();
		Travel(GameScenes.Location);
	}

	static void Travel(string location) => HideoutAndProgressTests.Travel(location);

	/// <summary>The host clicks Harder and Apply on the hideout's pinboard: the Hard preset.</summary>
	static void PickHard()
	{
		Pinboard pinboard = HideoutAndProgressTests.OpenPinboard();
		HideoutAndProgressTests.Click(pinboard, "Harder");
		HideoutAndProgressTests.Click(pinboard, "Apply");
	}

	/// <summary>The player steps to a place, facing the given heading (degrees around the vertical).</summary>
	static void StandAt(Vector3 place, float heading)
	{
		// The heading becomes the euler y angle. Two frames let physics and sensors see the new
		// place before the caller reads state.
		Player.SetPlayerPosition(place, new Vector3(0f, heading, 0f));
		Engine.RunFrames(2);
	}

	/// <summary>The player steps to the given distance in front of a thing and looks at its middle.</summary>
	static void LookAt(GameObject target, float distance)
	{
		// Only the horizontal offset decides where to stand: the player moves along it to be
		// distance short of the target's collider centre.
		Vector3 at = target.GetComponent<Collider>().bounds.center, flat = at - Player.transform.position;
		flat.y = 0f;
		StandAt(Player.transform.position + flat - flat.normalized * distance, Quaternion.LookRotation(flat).eulerAngles.y);
		float drop = Player.cameraTransform.position.y - at.y;
		// Pitch is atan2(drop, distance) in degrees. A camera 0.5 above the target at 1 m looks
		// down about 26.6°.
		Player.cameraTransform.localRotation = Quaternion.Euler((float)(System.Math.Atan2(drop, distance) * 180.0 / System.Math.PI), 0f, 0f);
		Engine.RunFrames(3);
	}

	/// <summary>The player walks (or runs, holding Run) forward for some frames and stops.</summary>
	static void Walk(int frames, bool run = false)
	{
		// Holds forward and optionally Run for the given frames, then releases both, so the body
		// keeps sliding only as long as physics carries it.
		ReInput.SetButton("Run", run);
		Input.SetAxis("Vertical", 1f);
		Engine.RunFrames(frames);
		Input.SetAxis("Vertical", 0f);
		ReInput.SetButton("Run", false);
	}

	[Fact]
	public void ATenantWhoSeesThePlayerInHisHomeRunsAwayAndCallsThePoliceWhoseCarBringsAPolicemanToSearchWhereHeWasSeen()
	{
		// The tenant starts calm, and after a second with nobody in sight his anger is still zero.
		NPC dave = EnterResidence();
		Engine.RunFrames(Second);
		Assert.Equal(0f, dave.currentAnger);

		// Six metres along z from the tenant's home, facing 180° back toward it, puts the player
		// in full view.
		StandAt(GameScenes.TenantHome + new Vector3(0f, 0f, 6f), 180f);
		Assert.True(Engine.RunUntil(() => dave.runAway, 10 * Second));
		// Being seen inside the home sends anger straight to the maximum, and the call raises the
		// chase to level 1.
		Assert.Equal(dave.maxAnger, dave.currentAnger);
		Assert.True(Engine.RunUntil(() => Police.currentChaseLevel > 0, 10 * Second));
		Assert.Equal(1, Police.currentChaseLevel);
		// More than 2 m from home shows he has actually fled.
		Assert.True(Vector3.Distance(dave.transform.position, GameScenes.TenantHome) > 2f);
		Vector3 seen = Police.lastSeenPosition;

		Assert.True(Engine.RunUntil(() => Police.spawnedPolice.Count > 0, 5 * Second));
		PoliceCar car = Police.spawnedPolice[0];
		// The police car must appear at the spawn point, within 1 m.
		Assert.True(Vector3.Distance(car.transform.position, GameScenes.PoliceSpawn) < 1f);
		Assert.True(Engine.RunUntil(() => car.spawnedPoliceman != null, 5 * Second));
		// By the time the policeman is out, the car must have closed at least 10 m of the gap to
		// where the player was seen.
		Assert.True(Vector3.Distance(car.transform.position, seen) < Vector3.Distance(GameScenes.PoliceSpawn, seen) - 10f);
		NPC cop = car.spawnedPoliceman.GetComponent<NPC>();
		Assert.True(cop.isPolice);
		float away = Vector3.Distance(cop.transform.position, seen);
		Engine.RunFrames(2 * Second);
		Assert.True(cop.checkOut || cop.runAtPlayer);
		// Within two seconds the policeman must be 3 m closer to the sighting, while investigating
		// or chasing.
		Assert.True(Vector3.Distance(cop.transform.position, seen) < away - 3f);
		// Staying in sight after the call must not bring a second car.
		Assert.Single(Police.spawnedPolice);
	}

	[Fact]
	public void AtTheHourOfAnotherRoutineTheTenantWalksToItsPlace()
	{
		NPC dave = EnterResidence();
		Assert.Equal("living room", dave.currentBehaviour.locationName);
		// Setting the clock just before KitchenHour makes the routine switch within two seconds.
		WM.enviro.Time.SetTimeOfDay(GameScenes.KitchenHour - 0.01f);
		Assert.True(Engine.RunUntil(() => dave.currentBehaviour.locationName == "kitchen", 2 * Second));
		Assert.True(dave.moveToDestination);
		// Arrival is checked twice: the atDestination flag, then a distance under 1 m from the
		// kitchen spot.
		Assert.True(Engine.RunUntil(() => dave.atDestination, 6 * Second));
		Assert.True(Vector3.Distance(dave.transform.position, GameScenes.TenantKitchen) < 1f);
	}

	static ItemSlot InHand => Player.inventory.itemSlots[Player.inventory.currentItemIndex];

	/// <summary>The player turns to the next item of the inventory until the named one is in hand.</summary>
	static void TakeOut(string itemName) => Assert.True(Engine.RunUntil(() =>
	{
		// Stops as soon as the named item is in hand. Otherwise it presses next item and tries
		// again, up to a budget of 100.
		if (InHand.assignedItem?.itemName == itemName) return true;
		PressAction("next item", 1, 10);
		return false;
	}, 100));

	[Fact]
	public void OneCrowbarSwingKnocksDownATenantWhoHasNotNoticedThePlayer()
	{
		HideoutAndProgressTests.ReachHideout();
		HideoutAndProgressTests.PickUp("Crowbar");
		Travel(GameScenes.Residence);
		NPC dave = Tenant;
		Assert.True(Engine.RunUntil(() => dave.isReady, 5 * Second));
		TakeOut("Crowbar");
		// A hitbox with a multiplier of 1 or less is a plain body part, so the knockdown comes
		// from surprise alone, from 0.9 m away.
		HideoutAndProgressTests.Face(dave.hitboxList.First(h => h.dmgMultiplier <= 1f).GetComponent<Collider>().bounds.center, 0.9f);
		Assert.False(dave.seesPlayer);
		PressAction("Use", 1, 45);
		Assert.True(dave.knockedDown);
	}

	[Fact]
	public void ATenantKnockedDownIsZipTiedWithTiesInHandAndOnceAwakeInterrogatedWithTheSkillAndAClickMinigame()
	{
		HideoutAndProgressTests.ReachHideout();
		// The book needs skill points, which the 30 XP provides. Using the book in hand learns the
		// skill before the trip.
		HideoutAndProgressTests.Order("interrogatorSkill book", "Zip Ties");
		WM.RPC_AddXP(30);
		HideoutAndProgressTests.PickUp("interrogatorSkill book");
		PressAction("Use", 1, 2);
		Assert.True(Player.skillManager.CheckIfSkillLearned("interrogatorSkill"));
		HideoutAndProgressTests.PickUp("Crowbar");
		HideoutAndProgressTests.PickUp("Zip Ties");
		Travel(GameScenes.Residence);
		NPC dave = Tenant;
		Assert.True(Player.skillManager.CheckIfSkillLearned("interrogatorSkill"));

		TakeOut("Crowbar");
		// This time the hitbox with the higher multiplier is aimed at, and the swing is repeated
		// until he drops, up to ten tries of about 46 frames each.
		HideoutAndProgressTests.Face(dave.hitboxList.First(h => h.dmgMultiplier > 1f).GetComponent<Collider>().bounds.center, 0.9f);
		Assert.True(Engine.RunUntil(() =>
		{
			PressAction("Use", 1, 45);
			return dave.knockedDown;
		}, 10 * 46));
		// Standing 1.2 m on the −z side and looking 45° down puts the knocked-down body under the
		// crosshair.
		Player.SetPlayerPosition(dave.transform.position + new Vector3(0f, 0f, -1.2f), Vector3.zero);
		Player.cameraTransform.localRotation = Quaternion.Euler(45f, 0f, 0f);
		// Holding Interact for two seconds without ties in hand must not tie him.
		ReInput.SetButton("Interact", true);
		Engine.RunFrames(2 * Second);
		ReInput.SetButton("Interact", false);
		Assert.False(dave.isTiedUp);

		TakeOut("Zip Ties");
		ReInput.SetButton("Interact", true);
		Assert.True(Engine.RunUntil(() => dave.isTiedUp, 3 * Second));
		ReInput.SetButton("Interact", false);
		// Tying starts a break-free timer between 90 and 120, and the ties in hand take 50 damage
		// from one use.
		Assert.InRange(dave.breakTiesTimer, 90f, 120f);
		Assert.Equal(50f, InHand.ReturnCurrentDamage());

		// He may wake within 90 seconds and must still be bound.
		Assert.True(Engine.RunUntil(() => !dave.knockedDown, 90 * Second));
		Assert.True(dave.isTiedUp);
		// The camera is first tipped up, then Face turns it onto a plain hitbox of the seated
		// tenant, 1 m away.
		Player.cameraTransform.localRotation = Quaternion.Euler(-60f, 0f, 0f);
		Engine.RunFrames(5);
		HideoutAndProgressTests.Face(dave.hitboxList.First(h => h.dmgMultiplier <= 1f).GetComponent<Collider>().bounds.center, 1f);
		ReInput.SetButton("Interact", true);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<ClickMinigame>() != null, 3 * Second));
		ReInput.SetButton("Interact", false);
		HideoutAndProgressTests.ClickInTime(Object.FindObjectOfType<ClickMinigame>());
		Assert.True(dave.wasInterrogated);
		// Which message is expected depends on whether the interrogation left a marker reading key
		// anywhere.
		bool marked = Object.FindObjectsOfType<ExclamationMarker>().Any(m => m.display == "key");
		Assert.True(Said(marked ? "points of interest nearby have been marked" : "you didnt find out anything worthwhile"));
	}

	[Fact]
	public void APlayerKilledAloneOnAJobFallsAsARagdollThenPaysTheHospitalAndWakesInTheHideoutNextDay()
	{
		EnterResidence();
		// Money and day are taken before death, so the hospital charge and the skipped day can be
		// measured exactly.
		int money = (int)WM.sharedMoneySecured, day = WM.currentDay;
		StandAt(GameScenes.TenantHome + new Vector3(0f, 0f, 6f), 180f); // seen by the tenant, who calls the police
		Assert.True(Engine.RunUntil(() => Player.damage > 0f, 40 * Second));
		Assert.InRange(Player.damage, 15f, 20f); // a blow of the policeman, who holds no weapon item
		Assert.False(Player.isDead);

		// A second blow or more follows, and the player must die within twenty more seconds.
		Assert.True(Engine.RunUntil(() => Player.isDead, 20 * Second));
		RagdollBody body = Object.FindObjectOfType<RagdollBody>();
		Assert.Same(body, body.GetComponentInChildren<RessurectTrigger>().body); // where a teammate would hold Interact to revive
		// The dead player's own camera is off, as DisablePlayer leaves it.
		Assert.False(Player.cameraObject.activeSelf);
		// With nobody left alive the run fails within six seconds. The hospital bill is taken from
		// the shared money and the day moves on by one.
		Assert.True(Engine.RunUntil(() => WM.allDeadFailure, 6 * Second));
		int bill = WM.hospitalBill;
		Assert.True(bill > 0);
		Assert.Equal(money - bill, (int)WM.sharedMoneySecured);
		Assert.Equal(day + 1, WM.currentDay);

		// After the return the values must stay the same, showing the charge was applied once.
		Assert.True(Engine.RunUntil(() => ActiveScene == "PlayerHideout" && Player != null && Player.spawnedAndReady, 20 * Second));
		Assert.False(Player.isDead);
		Assert.Equal(money - bill, (int)WM.sharedMoneySecured);
		Assert.Equal(day + 1, WM.currentDay);
	}

	[Fact]
	public void OnceTheQuotaIsFailedTheHideoutSnipersShootThePlayerInSight()
	{
		EnterHideout();
		SkipHideoutIntro();
		NPC_Sniper sniper = Object.FindObjectOfType<NPC_Sniper>();
		// Eight quiet seconds first, so the later death is caused by the failed quota and not by
		// the snipers alone.
		Engine.RunFrames(8 * Second);
		Assert.Equal(0f, Player.damage);

		HideoutAndProgressTests.FailQuota();
		Assert.True(Engine.RunUntil(() => Player.isDead, 15 * Second));
		// The sniper's nearest player must be this player, and the failure raises the victory
		// screen.
		Assert.Same(Player, sniper.nearestPlayer);
		Assert.True(Engine.RunUntil(() => WM.allDeadFailure, 6 * Second));
		Assert.True(WM.victoryManager.isActive);
	}

	[Fact]
	public void APlayerWhoStaysPastTheMapEdgeIsWarnedThenShotByTheBoundsSniper()
	{
		EnterResidence();
		StandAt(GameScenes.MapEdge, 180f);
		// Crossing the edge raises the warning at once. After two seconds the countdown reads 7s,
		// and a subtitle follows.
		Assert.True(Player.showMapExitWarning);
		Engine.RunFrames(2 * Second);
		Assert.Equal("7s", Player.mapWarningTimerTxt.text);
		Assert.True(Engine.RunUntil(() => Player.subtitles.subtitlesTxt.text == "map bounds warning", 2 * Second));

		// The shot comes within twelve seconds and is credited to the bounds sniper.
		Assert.True(Engine.RunUntil(() => Player.isDead, 12 * Second));
		Assert.True(Object.FindObjectOfType<BoundsSniper>().killedPlayer);
	}

	[Fact]
	public void InteractOnALadderClimbsItWithMovementForwardOntoTheRoofAndBackDown()
	{
		EnterResidence();
		StandAt(GameScenes.LadderFoot + new Vector3(0f, 0f, -1.5f), 0f);
		// Interact is held for a single frame, which is enough to start climbing.
		ReInput.SetButton("Interact", true);
		Engine.Frame();
		ReInput.SetButton("Interact", false);
		Assert.True(Player.isClimbing);

		ReInput.SetAxis("Movement forward", 1f);
		Engine.RunFrames(Second);
		// After a second of forward input the player is between 1 and 3 m up, and climbing ends at
		// the top within four seconds.
		Assert.InRange(Player.transform.position.y, 1f, 3f);
		Assert.True(Engine.RunUntil(() => !Player.isClimbing, 4 * Second));
		ReInput.SetAxis("Movement forward", 0f);
		Engine.RunFrames(Second);
		// A second of settling must leave the player within 0.5 m of the roof point.
		Assert.True(Vector3.Distance(Player.transform.position, GameScenes.RoofTop) < 0.5f);

		// Turning round and taking six steps of walking, then looking 30° down, brings the ladder
		// top into detection.
		Player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		Walk(6);
		Player.cameraTransform.localRotation = Quaternion.Euler(30f, 0f, 0f);
		Engine.RunFrames(Second / 2);
		Assert.Equal("GarageLadder", Player.currentDetected.name);
		PressAction("Interact");
		Assert.True(Player.isClimbing);
		// Backward input climbs down, and the player ends 0.5 m in front of the ladder's foot,
		// within 0.1 m.
		ReInput.SetAxis("Movement forward", -1f);
		Assert.True(Engine.RunUntil(() => !Player.isClimbing, 4 * Second));
		ReInput.SetAxis("Movement forward", 0f);
		Engine.RunFrames(Second);
		Assert.True(Vector3.Distance(Player.transform.position, GameScenes.LadderFoot + new Vector3(0f, 0f, -0.5f)) < 0.1f);
	}

	[Fact]
	public void APlayerStandingStillBehindTheTenantIsSilentButPacingThereIsHeardAndCheckedOut()
	{
		NPC dave = EnterResidence();
		// Behind and to the side of the tenant, standing still, the noise range is zero because
		// the body moves slower than 1 m/s.
		StandAt(GameScenes.TenantHome + new Vector3(-2f, 0f, -3f), 0f);
		Engine.RunFrames(2 * Second);
		Assert.Equal(0f, Player.noiseRange);
		Assert.Equal(0f, dave.currentAnger);

		bool heard = false;
		for (int i = 0; i < 10 && !heard; i++)
		{
			// Strafing left and right in turns, up to ten bursts of 48 frames, stops as soon as
			// the tenant goes to check out.
			Input.SetAxis("Horizontal", i % 2 == 0 ? 1f : -1f);
			heard = Engine.RunUntil(() => dave.checkOut, Second * 4 / 5);
		}
		Input.SetAxis("Horizontal", 0f);
		Assert.True(heard);
		Assert.True(dave.hearsPlayer);
		// He must turn to within 30° of the player and the HUD reports the player was heard.
		Assert.True(Engine.RunUntil(() => Vector3.Angle(dave.transform.forward, Player.transform.position - dave.transform.position) < 30f, 2 * Second));
		Assert.True(Engine.RunUntil(() => Player.messageTxt.text == "you were heard", Second));
	}

	[Fact]
	public void InsideAResidenceTheHudShowsItsPanelWithTheTenantsAndSecurityAndHidesItOutside()
	{
		NPC dave = EnterResidence();
		PosessionUI panel = Player.posessionUI;
		// The panel title is the residence number followed by the tenant label. It lists exactly
		// one person, this tenant, and one security hint mentioning normal.
		Assert.Equal(GameScenes.ResidenceNumber + " - Dave's", panel.posessionNameTxt.text);
		Assert.Same(dave, Assert.Single(panel.spawnedPersonInfos).assignedNPC);
		Assert.Contains("normal", Assert.Single(panel.posessionHints).GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
		Engine.RunFrames(Second / 2);
		// The panel fades in over half a second to full opacity.
		Assert.Equal(1f, panel.mainInfoObj.alpha);

		// A point far off the grounds clears the current residence and fades the panel out.
		StandAt(new Vector3(40f, 0.1f, 40f), 0f);
		Engine.RunFrames(Second / 2);
		Assert.Null(Player.currentPosessionInfo);
		Assert.Equal(0f, panel.mainInfoObj.alpha);
		Assert.Equal("", Player.currentPosessionNumber);
	}

	[Fact]
	public void TheHardPresetChosenInTheHideoutWidensTheTenantsSightAtTheLocation()
	{
		EnterHideout();
		SkipHideoutIntro();
		PickHard();
		Travel(GameScenes.Residence);
		NPC dave = Tenant;
		Assert.True(Engine.RunUntil(() => dave.isReady, 10 * Second));
		// Preset index 2 is the one PickHard selects.
		Assert.Equal(2, WM.difficultyManager.currentPreset);

		// Six metres to the side, facing 270°, the player is far off the tenant's line of sight.
		// He still sees the player within a second, and the angle to the player must be 75–85°.
		StandAt(GameScenes.TenantHome + new Vector3(6f, 0f, 1f), 270f);
		Assert.True(Engine.RunUntil(() => dave.seesPlayer, Second));
		Assert.InRange(dave.angleToPlayer, 75f, 85f);
	}

	[Fact]
	public void OnHardACallBringsTheDroneThenTheHelicopterThatShootsAPlayerOnTheMoveAndTheHudShowsTheStars()
	{
		EnterHideout();
		SkipHideoutIntro();
		PickHard();
		Travel(GameScenes.Residence);
		Assert.Equal("Hard", WM.difficultyManager.GetCurrentPreset().difName);
		PoliceUI stars = Player.GetComponentInChildren<PoliceUI>();
		Engine.RunFrames(2 * Second);
		Assert.True(Police.wanderingPoliceman.gameObject.activeInHierarchy);
		// The beat officer is already walking, and no star is lit before any call.
		Assert.Equal(0, stars.starsFilled.Count(s => s.activeSelf));

		StandAt(GameScenes.TenantHome + new Vector3(6f, 0f, 4f), 236f); // in the tenant's sight, out of the beat officer's
		Assert.True(Engine.RunUntil(() => Police.currentChaseLevel > 0, 10 * Second));
		// On Hard a single call starts at chase level 2, where the normal-difficulty test gets
		// level 1.
		Assert.Equal(2, Police.currentChaseLevel);
		StandAt(Player.transform.position, 180f); // the player runs off the grounds, the officer the call brings after him
		ReInput.SetButton("Run", true);
		Input.SetAxis("Vertical", 1f);
		Assert.True(Engine.RunUntil(() => Police.spawnedDrone != null, 5 * Second));
		// The drone brings two stars and appears within 5 m of its spawn.
		Assert.Equal(2, stars.starsFilled.Count(s => s.activeSelf));
		Assert.True(Vector3.Distance(Police.spawnedDrone.transform.position, Police.droneSpawn.position) < 5f);

		StandAt(Player.transform.position, 270f); // down the street, outrunning him
		Assert.True(Engine.RunUntil(() => Police.spawnedHelicopter != null, 20 * Second)); // the officer called backup
		Assert.Equal(3, Police.currentChaseLevel);
		Assert.True(Engine.RunUntil(() => Player.transform.position.x < -85f, 5 * Second));
		StandAt(Player.transform.position, 0f); // up the far side of the ground
		Assert.True(Engine.RunUntil(() => Player.transform.position.z > 55f, 8 * Second));
		StandAt(Player.transform.position, 90f); // and back along its top, far from the street, till the drone is gone or a shot stops him
		Assert.True(Engine.RunUntil(() => Police.spawnedDrone == null || Player.damage > 0f, 10 * Second));
		Input.SetAxis("Vertical", 0f);
		ReInput.SetButton("Run", false);
		Assert.True(Engine.RunUntil(() => Police.spawnedDrone == null, 10 * Second));
		Assert.Equal(3, stars.starsFilled.Count(s => s.activeSelf));
		PoliceHelicopter heli = Police.spawnedHelicopter.GetComponent<PoliceHelicopter>();
		// The helicopter must build its sight meter past 30 before the player is exposed to it.
		Assert.True(Engine.RunUntil(() => heli.sightMeter > 30f, 20 * Second));
		for (int i = 0; i < 20 && Player.damage == 0f; i++) // a player who stands still it does not shoot
		{
			Input.SetAxis("Horizontal", i % 2 == 0 ? 1f : -1f);
			Engine.RunUntil(() => Player.damage > 0f, Second);
		}
		Input.SetAxis("Horizontal", 0f);
		Assert.InRange(Player.damage, 75f, 90f); // the helicopter's shot, no baton's blow
	}

	[Fact]
	public void TheTenantIgnoresAPlayerHeSeesInTheStreetButNotOnceThePlayerIsOnHisGrounds()
	{
		NPC dave = EnterResidence();
		// The far edge of the grounds along z. One metre outside it, the tenant sees the player
		// for two seconds without any anger.
		float edge = GameScenes.ResidenceCenter.z + GameScenes.ResidenceSize.z / 2f;
		StandAt(new Vector3(0f, 0.1f, edge + 1f), 180f);
		Assert.True(Engine.RunUntil(() => dave.seesPlayer, Second));
		Engine.RunFrames(2 * Second);
		Assert.True(dave.seesPlayer);
		Assert.Equal(0f, dave.currentAnger);

		StandAt(new Vector3(0f, 0.1f, edge - 1f), 180f);
		// One metre inside, the same sight raises anger above 10 within two seconds.
		Assert.True(Engine.RunUntil(() => dave.currentAnger > 10f, 2 * Second));
	}

	[Fact]
	public void AStepBackFromPastTheMapEdgeBeforeTheWarningRunsOutCallsOffTheSniper()
	{
		EnterResidence();
		StandAt(GameScenes.MapEdge, 180f);
		Assert.True(Player.showMapExitWarning);
		Engine.RunFrames(3 * Second);
		// Back near the origin after three seconds, the warning is off.
		StandAt(Vector3.up * 0.1f, 0f);
		Assert.False(Player.showMapExitWarning);
		// Nine more seconds, twelve in all, are survived, and no bounds sniper is spawned.
		Engine.RunFrames(9 * Second);
		Assert.False(Player.isDead);
		Assert.Null(Object.FindObjectOfType<BoundsSniper>());
	}

	[Fact]
	public void TheNoiseOfTheGarageSwitchAlertsTheTenantOfTheResidence()
	{
		NPC dave = EnterResidence();
		Engine.RunFrames(Second);
		// Standing 1.4 m below and 1 m short of the switch, LookAt then aims the camera at it from
		// 1 m.
		StandAt(GameScenes.GarageSwitchSpot + new Vector3(0f, -1.4f, -1f), 0f);
		LookAt(GameObject.Find("Garage switch"), 1f);
		Assert.Equal(0f, dave.currentAnger);

		PressAction("Interact");
		// The switch noise alone must raise anger to between 25 and 50 within half a second and
		// send the tenant to check out.
		Assert.True(Engine.RunUntil(() => dave.currentAnger > 0f, Second / 2));
		Assert.InRange(dave.currentAnger, 25f, 50f);
		Assert.True(dave.checkOut);
		Assert.True(Engine.RunUntil(() => Player.messageTxt.text == "you were heard", Second));
		// The temporary alert object is removed again within two seconds.
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<AlertToLocation>() == null, 2 * Second));
	}

	[Fact]
	public void TheMinimapTurnsWithThePlayerAndShowsTheTenantOnceSpottedNearby()
	{
		NPC dave = EnterResidence();
		MinimapRadar.MinimapRadar radar = Player.mainCanvas.GetComponentInChildren<MinimapRadar.MinimapRadar>();
		MinimapRadar.MinimapItem icon = dave.GetComponentInChildren<MinimapRadar.MinimapItem>();
		Engine.RunFrames(Second);
		// The player's own icon stays at the radar's centre, and the tenant has no icon until
		// spotted.
		Assert.Equal(Vector2.zero, Player.GetComponent<MinimapRadar.MRPlayer>().mDisplayItem.rectTrans.anchoredPosition);
		Assert.Null(icon.mDisplayItem);

		StandAt(GameScenes.TenantHome + new Vector3(-1f, 0f, -1f), 90f);
		Assert.True(Engine.RunUntil(() => icon.mDisplayItem != null, 2 * Second));
		Assert.True(dave.isHighlighted);
		// The tenant is 1 m off on both axes, expected at 100/30 radar units per metre, about 3.33
		// each. The item container turns with the 90° heading.
		Assert.True(Vector2.Distance(new Vector2(1f, 1f) * 100f / 30f, icon.mDisplayItem.rectTrans.anchoredPosition) < 0.01f);
		Assert.InRange(radar.mItemContainer.localRotation.eulerAngles.z, 89.9f, 90.1f);
	}

	[Fact]
	public void MarkersFaceThePlayerAndGrowWithTheDistance()
	{
		NPC dave = EnterResidence();
		GameObject marker = GameObject.Find("Garage marker");
		foreach (float away in new[] { 2f, 6f })
		{
			// The same marker is checked from 2 m and 6 m away.
			StandAt(new Vector3(GameScenes.GarageMarkerSpot.x, 0.1f, GameScenes.GarageMarkerSpot.z - away), 0f);
			LookAt(marker, away);
			Assert.True(Engine.RunUntil(() => Player.markerTxt.text == "garage", Second));
			Engine.RunFrames(5);
			// Scale must be about 1 plus a tenth of the camera distance, within 0.05: roughly 1.2
			// at 2 m and a little over 1.6 at 6 m.
			Assert.InRange(marker.transform.localScale.x - Vector3.Distance(marker.transform.position, Player.cameraTransform.position) * 0.1f, 0.95f, 1.05f);
			// The marker's forward points along −z, back toward the player standing on that side.
			Assert.True(Vector3.Dot(marker.transform.forward, Vector3.forward) < -0.99f);
		}

		StandAt(GameScenes.TenantHome + new Vector3(0f, 0f, 6f), 180f);
		Assert.True(Engine.RunUntil(() => dave.currentAnger > 10f, 2 * Second));
		NPC_Canvas canvas = dave.GetComponentInChildren<NPC_Canvas>();
		Engine.RunFrames(Second); // the bar eases from the size it had when last shown
		Assert.True(canvas.angerUI.activeInHierarchy);
		// The anger bar faces +z, and its width after easing is 1.2–1.4.
		Assert.True(Vector3.Dot(canvas.canvasObj.transform.forward, Vector3.forward) > 0.9f);
		Assert.InRange(((RectTransform)canvas.angerUI.transform).sizeDelta.x, 1.2f, 1.4f);
	}

	[Fact]
	public void TheStalkerBookInTheHideoutTeachesMarkingAnNPCWhoseRoutinesAGhostWalksLeavingTimedMarkers()
	{
		EnterHideout();
		SkipHideoutIntro();
		// The 30 XP gives the skill point that learning the book spends, leaving zero points
		// afterwards.
		WM.RPC_AddXP(30);
		Engine.Frame();
		GameObject book = GameObject.Find(GameScenes.RoutinesSkill + " book");
		StandAt(GameScenes.RoutinesBookSpot + new Vector3(0f, -0.15f, 1.5f), 180f);
		LookAt(book, 1f);
		// The first action picks up the book and the second, Use, learns from it.
		PressAction("Interact", 2, Second);
		PressAction("Use", 2, 5);
		Assert.True(Player.skillManager.canViewNPCRoutines);
		Assert.Equal(0, Player.skillManager.skillPoints);

		Travel(GameScenes.Residence);
		NPC dave = Tenant;
		Assert.True(Player.skillManager.canViewNPCRoutines);
		// Standing close beside the tenant gets him highlighted. Looking at his first hitbox from
		// 1.2 m shows the mark prompt through ExclamationSensor.
		StandAt(GameScenes.TenantHome + new Vector3(-1f, 0f, -1.5f), 0f);
		Assert.True(Engine.RunUntil(() => dave.isHighlighted, 2 * Second));
		LookAt(dave.hitboxList[0].gameObject, 1.2f);
		Assert.True(dave.canViewRoutines);
		Assert.True(Player.displayingMarkNPC);

		// Setting the clock 0.5 before KitchenHour lets the ghost's walk reach two routines.
		WM.enviro.Time.SetTimeOfDay(GameScenes.KitchenHour - 0.5f);
		Engine.Frame();
		PressAction("MarkNPC", 1, 2);
		Assert.True(Said("displaying routines: <color=#"));
		RoutineAI ghost = Object.FindObjectOfType<RoutineAI>();
		// The ghost starts on the tenant and leaves two timed markers within five seconds.
		Assert.True(Vector3.Distance(ghost.transform.position, dave.transform.position) < 0.1f);
		Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<RoutineMarker>().Length == 2, 5 * Second));
		// Sorted by their number text so the order does not depend on how FindObjectsOfType
		// returns them.
		RoutineMarker[] markers = Object.FindObjectsOfType<RoutineMarker>().OrderBy(m => m.nrTxt.text).ToArray();
		Assert.Equal(new[] { "12:00 - 13:00", "13:00 - 14:00" }, markers.Select(m => m.timeTxt.text));
		Assert.True(Vector3.Distance(markers[1].transform.position, GameScenes.TenantKitchen) < 2.5f);
		// The real tenant stays home while the ghost walks. Once the ghost is gone, its markers
		// are removed too.
		Assert.True(Vector3.Distance(dave.transform.position, GameScenes.TenantHome) < 0.5f);
		Assert.True(Engine.RunUntil(() => ghost == null, 35 * Second));
		Assert.Empty(Object.FindObjectsOfType<RoutineMarker>());
	}

	[Fact]
	public void ABushOnTheTerrainHidesThePlayerWhoRustlesItWalkingIn()
	{
		EnterSuburb();
		Assert.Equal(2, Object.FindObjectsOfType<BushHide>().Length);
		StandAt(GameScenes.BushTerrainCorner + new Vector3(2f, 0.1f, 1.5f), 0f);
		Engine.RunFrames(Second / 2);
		// Detection speed is captured before entering the bush, standing still and silent.
		float seenSpeed = Player.detectionSpeed;
		Assert.Equal(0f, Player.noiseRange);

		Walk(40);
		// After 40 frames of walking the player is in exactly one bush, the one 5 m along z from
		// the terrain corner.
		BushHide bush = Assert.Single(Player.bushesInfo);
		Assert.True(Vector3.Distance(bush.transform.position, GameScenes.BushTerrainCorner + new Vector3(2f, 0f, 5f)) < 0.01f);
		Engine.RunFrames(Second / 2);
		// Once stopped, walking noise is zero, so the range is exactly the 10 m floor from
		// bushNoise. Detection speed is three quarters of the earlier value, to two decimals.
		Assert.Equal(10f, Player.noiseRange);
		Assert.Equal(seenSpeed * 0.75f, Player.detectionSpeed, 2);
		Engine.RunFrames(Second);
		// A second later the bush pulse has expired, since it lasts just over a second, and
		// silence returns.
		Assert.Equal(0f, Player.noiseRange);
	}

	[Fact]
	public void ARunningPlayerSlipsOnTheBananaToDeathButAWalkingOneStepsOverIt()
	{
		EnterSuburb();
		StandAt(GameScenes.BananaSpot + new Vector3(0f, -0.15f, -2f), 0f);
		// Walking over the banana for a second is harmless, and it stays in place.
		Walk(Second);
		Assert.False(Player.isDead);
		Assert.NotNull(GameObject.Find("Banana"));

		Player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		// Turning round and running half a second back over it kills the player and removes the
		// banana.
		Walk(Second / 2, run: true);
		Assert.True(Player.isDead);
		Assert.Null(GameObject.Find("Banana"));
		Assert.True(Engine.RunUntil(() => WM.allDeadFailure, 6 * Second));
	}

	[Fact]
	public void ALadderTooShortForTheBarnIsCarriedToTheShedAndClimbedOntoItsRoof()
	{
		EnterSuburb();
		StandAt(GameScenes.LadderSpot + new Vector3(0f, 0f, -1.5f), 0f);
		Engine.RunFrames(Second / 4);
		Assert.Equal("Ladder", Player.currentDetected.name);
		// Relock on the ladder lying where it was found does not start a climb and shows the
		// placement message.
		PressAction("Relock");
		Assert.False(Player.isClimbing);
		Assert.True(Engine.RunUntil(() => Player.messageTxt.text == "place ladder correctly", Second));

		// Holding Interact for a second picks the ladder up, so it no longer exists in the scene.
		PressAction("Interact", 2, Second);
		Assert.Null(GameObject.Find("Ladder"));
		StandAt(new Vector3(GameScenes.Shed.x, 0.1f, 43f), 0f);
		// Looking 55° down at z 43 beside the shed makes Drop stand the ladder against it.
		Player.cameraTransform.localRotation = Quaternion.Euler(55f, 0f, 0f);
		Engine.RunFrames(3);
		PressAction("Drop");
		Player.cameraTransform.localRotation = Quaternion.identity;
		Engine.RunFrames(Second / 2);
		Ladder placed = Player.currentDetected.GetComponent<Ladder>();
		// The placed ladder must stand between 43.8 and 44.8 along z.
		Assert.InRange(placed.transform.position.z, 43.8f, 44.8f);
		PressAction("Relock");
		Assert.True(Player.isClimbing);
		ReInput.SetAxis("Movement forward", 1f);
		Assert.True(Engine.RunUntil(() => !Player.isClimbing, 4 * Second));
		ReInput.SetAxis("Movement forward", 0f);
		Engine.RunFrames(Second);
		// The climb ends on the shed roof: the height must equal Shed.y × 2 − 0.1 to two decimals,
		// and the player must be past z 45.
		Assert.Equal(GameScenes.Shed.y * 2f - 0.1f, Player.transform.position.y, 2);
		Assert.True(Player.transform.position.z > 45f);
	}

	[Fact]
	public void WhoFallsIntoThePitIsPutBackAtTheSpawnAndLootDroppedInItAtTheTruck()
	{
		EnterSuburb();
		Vector3 spawn = WM.spawnPoints[0].playerSpawns[0].position;
		LookAt(GameObject.Find("Vase"), 1f);
		// The vase is picked up with a held Interact, then dropped into the pit from 5.1 m above
		// its edge.
		PressAction("Interact", 2, Second);
		StandAt(GameScenes.FallPit + new Vector3(4f, 5.1f, 0f), 270f);
		Player.cameraTransform.localRotation = Quaternion.Euler(55f, 0f, 0f);
		Engine.RunFrames(3);
		PressAction("Drop", 2, 5);
		Pickupable vase = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "Vase");
		Vector3 truckSpot = GameObject.FindGameObjectWithTag("SpawnLootTruck").transform.position;
		// Only x and z are compared, because the vase lands by the truck at its own resting
		// height.
		Assert.Equal(new Vector2(truckSpot.x, truckSpot.z), new Vector2(vase.transform.position.x, vase.transform.position.z)); // where it lands by the truck

		Input.SetAxis("Vertical", 1f);
		// Walking forward into the pit must return the player to the first spawn point within half
		// a second, alive.
		Assert.True(Engine.RunUntil(() => Vector3.Distance(Player.transform.position, spawn) < 0.1f, Second / 2));
		Input.SetAxis("Vertical", 0f);
		Assert.False(Player.isDead);
	}

	[Fact]
	public void APlayerWhoWalksPastTheMapsEdgeIsWarnedThenShot()
	{
		EnterSuburb();
		StandAt(GameScenes.DeadlyZone + new Vector3(-4f, -0.9f, 0f), 90f);
		// Half a second of walking east carries the player over the deadly line, and the spoken
		// warning follows within a second.
		Walk(Second / 2);
		Assert.True(Engine.RunUntil(() => Player.subtitles.subtitlesTxt.text == "turn back or be shot", Second));
		// Three seconds of grace pass alive, and the shot comes within the next two.
		Engine.RunFrames(3 * Second);
		Assert.False(Player.isDead);
		Assert.True(Engine.RunUntil(() => Player.isDead, 2 * Second));
		Assert.True(Engine.RunUntil(() => WM.allDeadFailure, 6 * Second));
	}

	/// <summary>
	/// Item objects currently lying in the world with the given name.
	/// </summary>
	static Pickupable[] Lying(string itemName) => Object.FindObjectsOfType<Pickupable>().Where(p => p.assignedItem.itemName == itemName).ToArray();

	[Fact]
	public void WhatIsTakenFromTheHideoutIsNotBackAfterARunAndWhatIsDroppedThereLiesWhereItWasDropped()
	{
		HideoutAndProgressTests.ReachHideout();
		HideoutAndProgressTests.PickUp("Golden Watch");
		// The watch is dropped at a fixed hideout spot whose position is recorded. The crowbar is
		// picked up and carried along on the run.
		StandAt(new Vector3(2f, 0.1f, 6f), 90f);
		PressAction("Drop", 1, Second);
		Vector3 dropped = Lying("Golden Watch").Single().transform.position;
		HideoutAndProgressTests.PickUp("Crowbar");

		Travel(GameScenes.Location);
		HideoutAndProgressTests.GoHome();
		// After returning, the watch lies within 1 cm of where it was dropped. The crowbar stays
		// in the inventory and is not back in the hideout, and exactly one television is present.
		Assert.True(Engine.RunUntil(() => Lying("Golden Watch").Length > 0, 2 * Second));
		Engine.RunFrames(Second);
		Assert.True(Vector3.Distance(dropped, Lying("Golden Watch").Single().transform.position) < 0.01f);
		Assert.Empty(Lying("Crowbar"));
		Assert.Single(Lying("Television"));
		Assert.Contains(Player.inventory.itemSlots, s => s.assignedItem?.itemName == "Crowbar");
	}

	[Fact]
	public void ARequestsBeaconOrderedOnTheFurnitureSiteIsPlacedInTheTruckAndRidesAlongToTheLocationWhereItMarksTheRequestedItems()
	{
		HideoutAndProgressTests.ReachHideout();
		Computer pc = Computer.Instance;
		LookAt(pc.gameObject, 1.2f);
		PressAction("Interact", 1, 2);
		HideoutAndProgressTests.Click(pc, "Furniture");
		FurnitureWebsite site = pc.GetComponentInChildren<FurnitureWebsite>();
		HideoutAndProgressTests.Click(site, "Requests beacon");
		HideoutAndProgressTests.Click(site, "Order");
		Assert.True(site.thankYouPage.activeSelf);
		PressAction("Escape", 1, 2);
		// The order is delivered: the beacon exists once its drop box is gone, within twenty
		// seconds.
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<RequestsBeacon>() != null && Object.FindObjectOfType<DropBox>() == null, 20 * Second));
		Engine.RunFrames(Second);

		LookAt(Object.FindObjectOfType<RequestsBeacon>().gameObject, 1.2f);
		// A long Interact hold of 90 frames picks the beacon up into furniture mode, and a short
		// one places it.
		PressAction("Interact", 90, 2);
		Assert.True(Player.weaponManager.furnitureMode);
		StandAt(new Vector3(-17f, 0.1f, -19.5f), 0f); // at the back of the truck, looking ahead into it
		Player.cameraTransform.localRotation = Quaternion.identity;
		Engine.RunFrames(5);
		PressAction("Interact", 1, 2);
		Assert.False(Player.weaponManager.furnitureMode);
		Engine.RunFrames(Second);
		// The truck's item sensor must see the beacon so that it travels with the truck.
		Assert.Contains(Object.FindObjectOfType<RequestsBeacon>().gameObject, WM.truckItemsSaver.sensor.GetDetections());

		Travel(GameScenes.Location);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<RequestsBeacon>() != null, 2 * Second));
		Transform ring = Lying("Ring").Single().transform; // the collector's jewellery request asks for it
		// At the location a request marker appears as a child of the ring, at exactly the ring's
		// position.
		Assert.True(Engine.RunUntil(() => ring.Find("Request marker(Clone)") != null, 5 * Second));
		Assert.Equal(ring.position, ring.Find("Request marker(Clone)").position);
	}

	[Fact]
	public void ACarToolboxBoughtAtTheStoreRepairsTheDentedCarOnRelockAndWearsByTheRepair()
	{
		HideoutAndProgressTests.ReachHideout();
		HideoutAndProgressTests.Order("Car toolbox");
		Assert.Equal("Car toolbox", HideoutAndProgressTests.PickUp("Car toolbox").assignedItem.itemName);
		CarController car = GameObject.Find("DentedCar").GetComponent<CarController>();
		// The car starts at 40 damage. One Relock with its toolbox in hand repairs it fully, and
		// the toolbox takes the same 40 as wear.
		Assert.Equal(40f, car.carDamage);
		LookAt(car.GetComponentInChildren<CarTrigger>().gameObject, 1.2f);
		PressAction("Relock", 1, 2);
		Assert.Equal(0f, car.carDamage);
		Assert.Equal(40f, InHand.ReturnCurrentDamage());
	}

	[Fact]
	public void AVictoryAfterTheExtraSlotRewardOffersTheDropOffBoxWhichThenStandsForSaleAtTheSuburb()
	{
		// Save slot 1 is loaded for this scenario.
		Load(1);
		Engine.Frame();
		HideoutAndProgressTests.ReachHideout();
		foreach (string pick in new[] { "extraSlotReward", "dropOffBoxReward" })
		{
			WM.gainedWorldXP = 40f; // doubled by a victory: a world level up, which offers the rewards
			WM.RPC_AddMoney(2000 - WM.sharedMoney); // the debt paid
			VictoryManager victory = WM.victoryManager;
			Engine.Frame();
			victory.RPC_ActivateVictory();
			Assert.True(Engine.RunUntil(() => victory.spawnedUIs.Count > 0, 10 * Second));
			// The drop-off box reward must be offered only in the second round, after the extra
			// slot was taken in the first.
			Assert.Equal(pick == "dropOffBoxReward", victory.spawnedUIs.Exists(ui => ui.assignedReward.rewardPref == "dropOffBoxReward"));
			PointerClick(victory.spawnedUIs.Find(ui => ui.assignedReward.rewardPref == pick).gameObject);
			Assert.True(Engine.RunUntil(() => victory.continueButton.activeSelf, 10 * Second));
			WorldManager before = WM;
			PointerClick(victory.continueButton);
			// Continuing replaces the world manager, so the loop waits for a new instance and a
			// reached scene.
			Assert.True(Engine.RunUntil(() => WM != before && GameScenes.Reached(), Program.MaxFrames));
		}
		SkipHideoutIntro();
		Travel(GameScenes.Location);
		DropOffBox box = Object.FindObjectOfType<DropOffBox>();
		// At the suburb the bought box must exist, be active and lock itself within two seconds.
		Assert.True(Engine.RunUntil(() => box.isLocked, 2 * Second));
		Assert.True(box.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AtTheSuburbTheMotionSensorDetectsThePlayerMovingInFrontOfItAndTheSmokeDetectorSetsOffTheKeypadsAlarm()
	{
		EnterSuburb();
		MotionSensor motion = Object.FindObjectOfType<MotionSensor>();
		SmokeDetector smoke = Object.FindObjectOfType<SmokeDetector>();
		Keypad keypad = Object.FindObjectOfType<Keypad>();
		// The smoke detector links itself to the keypad within two seconds.
		Assert.True(Engine.RunUntil(() => smoke.assignedKeypad == keypad, 2 * Second));
		// Standing 1.4 m to the side and 2 m in front of the motion sensor, walking half a second
		// past it triggers its alarm.
		StandAt(motion.transform.position + new Vector3(-1.4f, -1.5f, -2f), 90f);
		Assert.False(motion.alarmSource.isPlaying);
		Walk(Second / 2);
		Assert.True(Engine.RunUntil(() => motion.alarmSource.isPlaying, Second));
		Assert.True(Said("you were detected by motion sensor"));
		// Being detected also marks the sensor.
		Assert.True(motion.isMarked);

		Assert.False(keypad.alarmSource.isPlaying);
		StandAt(smoke.transform.position + new Vector3(0f, -1.5f, -2f), 0f);
		// Stepping under the smoke detector trips it at once, and the keypad alarm follows within
		// a second.
		Assert.True(smoke.alarmTriggered);
		Assert.True(Engine.RunUntil(() => keypad.alarmSource.isPlaying, Second));
		Assert.True(Said("alarm triggered"));
	}

	[Fact]
	public void OnHardThePolicemanOnTheSuburbsBeatComesToCheckOutWhereTheMotionSensorRaisedTheAlarm()
	{
		EnterHideout();
		SkipHideoutIntro();
		PickHard();
		Travel(GameScenes.Location);
		NPC cop = Police.wanderingPoliceman;
		Assert.True(Engine.RunUntil(() => cop.gameObject.activeInHierarchy, 5 * Second));
		MotionSensor motion = Object.FindObjectOfType<MotionSensor>();
		StandAt(motion.transform.position + new Vector3(-1.4f, -1.5f, -2f), 90f);
		Walk(Second / 2);
		Assert.True(Engine.RunUntil(() => motion.alarmSource.isPlaying, Second));
		Vector3 alarm = Police.lastSeenPosition;
		// The beat officer starts checking out the alarm position. Within three seconds he is 3 m
		// closer to it.
		Assert.True(Engine.RunUntil(() => cop.checkOut, 2 * Second));
		float away = Vector3.Distance(cop.transform.position, alarm);
		Engine.RunFrames(3 * Second);
		Assert.True(Vector3.Distance(cop.transform.position, alarm) < away - 3f);

		Assert.True(Engine.RunUntil(() => cop.weaponActive, 10 * Second)); // he sees the player there and draws his baton
		// He updates the last seen position to the player, within 0.5 m, without starting a chase
		// yet.
		Assert.True(Vector3.Distance(Police.lastSeenPosition, Player.transform.position) < 0.5f);
		Assert.Equal(0, Police.currentChaseLevel);
		StandAt(Player.transform.position, 90f); // the player walks off down the street, the policeman running after him
		Input.SetAxis("Vertical", 1f);
		// Walking away makes him call backup, which raises the chase level, while he runs after
		// the player.
		Assert.True(Engine.RunUntil(() => Police.currentChaseLevel > 0, 15 * Second));
		Input.SetAxis("Vertical", 0f);
		Assert.True(Said("policeman called backup"));
		Assert.True(cop.runAtPlayer);
		Assert.False(Player.isDead);

		CarController car = Object.FindObjectOfType<CarController>();
		Face(car.GetComponentInChildren<CarTrigger>());
		PressAction("Interact", Second, 2);
		// A second of held Interact at the car enters it, within 30 frames.
		Assert.True(Engine.RunUntil(() => WM.carManager.drivingCar, 30));
		Input.SetAxis("Vertical", 1f); // the throttle, up the street to the buyer's lot
		Assert.True(Engine.RunUntil(() => car.transform.position.z > 10.5f, 5 * Second));
		Input.SetAxis("Vertical", -1f); // the brake
		// The car brakes to under 1 inside the sell trigger, which must detect the car's trigger.
		Assert.True(Engine.RunUntil(() => car.currentSpeed < 1f, 2 * Second));
		Input.SetAxis("Vertical", 0f);
		Engine.RunFrames(Second / 2);
		Assert.Contains(car.GetComponentInChildren<CarTrigger>().gameObject, Object.FindObjectOfType<CarSellTrigger>().sensor.Detections);
		PressAction("Interact", 1, 2); // gets out
		Assert.False(WM.carManager.drivingCar);
		Face(Object.FindObjectOfType<CarSellPoint>());
		// Trying to sell while the chase is on fails with a message, and the car is kept.
		PressAction("Interact", 66, 2);
		Assert.True(Police.currentChaseLevel > 0);
		Assert.True(Said("cant sell car during police chase"));
		Assert.True(car != null);
	}
}
