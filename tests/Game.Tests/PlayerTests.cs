/*
 * Drives the first-person player in the hideout through simulated input. Each test loads the
 * hideout and skips its intro, then teleports or turns the player and presses Rewired actions or
 * Unity axes. It runs whole frames before asserting on the player, the inventory, the weapon
 * manager and world objects. Helpers find things by collider name or lying pickups by item name,
 * and LookAt places the player so the interaction detector aims at a target.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>The player's controls in the hideout: moving and getting unstuck, the interaction hub, the inventory, melee, the pistol and the card skimmer.</summary>
public class PlayerTests : GameTest
{
	/// <summary>In the hideout from the start; the intro camera of the first visit is skipped with Esc, as a player does.</summary>
	static FPP_Player Hideout()
	{
		Load(0);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		SkipHideoutIntro();
		return WorldManager.Instance.localPlayer;
	}

	/// <summary>
	/// Returns the first object with a collider of that name, or null; every caller then calls
	/// GetComponent on it, so a wrong name fails with a null reference and not an assert.
	/// </summary>
	static GameObject Thing(string name) => Object.FindObjectsOfType<Collider>().Select(c => c.gameObject).FirstOrDefault(g => g.name == name);

	/// <summary>
	/// A picked-up item no longer shows here, which the tests use as proof that it left the world.
	/// </summary>
	static Pickupable[] Lying(string itemName) => Object.FindObjectsOfType<Pickupable>().Where(p => p.assignedItem.itemName == itemName).ToArray();

	/// <summary>The player steps in front of the thing and looks at its middle.</summary>
	static void LookAt(FPP_Player player, GameObject target, float distance = 1f)
	{
		// Only the horizontal offset counts: the player is moved along it until the given distance
		// is left and turned to face it.
		Vector3 at = target.GetComponent<Collider>().bounds.center, flat = at - player.transform.position;
		flat.y = 0f;
		player.transform.position += flat - flat.normalized * distance;
		player.transform.rotation = Quaternion.LookRotation(flat);
		// Pitch comes from the camera's height above the target's centre: a drop of 1 m at 1 m
		// gives atan2(1, 1) = 45 degrees, and a positive angle tilts the camera down.
		float drop = player.cameraTransform.position.y - at.y;
		player.cameraTransform.localRotation = Quaternion.Euler((float)(System.Math.Atan2(drop, distance) * 180.0 / System.Math.PI), 0f, 0f);
		Engine.RunFrames(3);
	}

	/// <summary>
	/// Seconds become a count at 60 per second, so 1.6 s is 96 and Press's 2/60 s is 2.
	/// </summary>
	static void Hold(string action, float seconds) => PressAction(action, Mathf.RoundToInt(seconds * 60f), 2);

	static void Press(string action) => Hold(action, 2f / 60f);

	static void PickUp(FPP_Player player, string name)
	{
		LookAt(player, Thing(name));
		Press("Interact");
		Engine.RunFrames(50);
	}

	static string Prompts(FPP_Player player) => string.Join(" / ", player.interactUI.spawnedPrompts.Select(p => p.GetComponent<InteractPrompt>().text.text));

	static ItemSlot InHand(FPP_Player player) => player.inventory.itemSlots[player.inventory.currentItemIndex];

	[Fact]
	public void UnstuckPutsAPlayerWhoStaysStillBackOnTheHideoutSpawnAfterFiveSeconds()
	{
		FPP_Player player = Hideout();
		Vector3 spawn = WorldManager.Instance.spawnPoints[0].playerSpawns[0].position;
		player.transform.position = new Vector3(8f, 0.1f, 8f);
		Press("UnstuckPlayer");
		// Four seconds standing still must not yet move the player; 75 more frames (5.25 s in all)
		// must put him on the first spawn's horizontal position, with height ignored.
		Engine.RunFrames(4 * 60);
		Assert.Equal(new Vector3(8f, 0.1f, 8f), player.transform.position);
		Engine.RunFrames(75);
		Assert.True(Vector3.Distance(new Vector3(spawn.x, player.transform.position.y, spawn.z), player.transform.position) < 0.01f);
		Engine.RunUntil(() => player.messageTxt.text == "rescue operation completed", 8 * 60);
		Assert.Equal("rescue operation completed", player.messageTxt.text);
	}

	[Fact]
	public void WalkingOffCancelsUnstuckAndDodgingBackwardsCostsStamina()
	{
		FPP_Player player = Hideout();
		// Half a second of walking backwards right after asking to get unstuck must cancel it, and
		// five more seconds with no teleport confirm it never fires.
		Press("UnstuckPlayer");
		Input.SetAxis("Vertical", -1f);
		Engine.RunFrames(30);
		Input.SetAxis("Vertical", 0f);
		Assert.False(player.unstuckingActive);
		Engine.RunFrames(20);
		Vector3 walkedTo = player.transform.position;
		Engine.RunFrames(5 * 60);
		Assert.Equal(walkedTo, player.transform.position);

		PickUp(player, "Crowbar");
		Input.SetAxis("Vertical", 1f);
		Engine.RunFrames(30);
		// A dodge pressed while walking forward does nothing; backward movement is needed.
		Press("Dodge");
		Assert.False(player.isDodging);
		Input.SetAxis("Vertical", -1f);
		Engine.RunFrames(30);
		// Walked is the normal distance of 15 frames; the dodge, measured over the press plus 11
		// frames, must go beyond 1.5 times that and cost at least 24 stamina.
		Vector3 from = player.transform.position;
		Engine.RunFrames(15);
		float walked = Vector3.Distance(from, player.transform.position), stamina = player.currentStamina;
		from = player.transform.position;
		Press("Dodge");
		Engine.RunFrames(11);
		Input.SetAxis("Vertical", 0f);
		Assert.True(Vector3.Distance(from, player.transform.position) > 1.5f * walked);
		Assert.True(player.currentStamina <= stamina - 24f);
	}

	[Fact]
	public void WalkingIntoTheGardenFenceOrALockedDoorStopsThePlayerAtItAndAslantSlidesAlongIt()
	{
		FPP_Player player = Hideout();
		Bounds fence = Thing("Garden Fence").GetComponent<Collider>().bounds;
		// Starts 1.5 m west of the fence's near face, facing east (yaw 90), just inside its z
		// range.
		player.transform.SetPositionAndRotation(new Vector3(fence.min.x - 1.5f, 0.1f, fence.min.z + 0.1f), Quaternion.Euler(0f, 90f, 0f));
		Input.SetAxis("Vertical", 1f);
		Engine.RunFrames(60);
		Assert.InRange(player.transform.position.x + 0.5f, fence.min.x - 0.05f, fence.min.x); // the capsule's front against the fence, no jump, no vault
		player.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
		Engine.RunFrames(15);
		Input.SetAxis("Vertical", 0f);
		// Turned to 45 degrees, x must stay pinned at the fence while z grows by more than half a
		// metre, sliding along it.
		Assert.InRange(player.transform.position.x + 0.5f, fence.min.x - 0.05f, fence.min.x);
		Assert.True(player.transform.position.z > fence.min.z + 0.5f);

		GameObject door = Thing("SimpleLockDoor");
		Bounds closed = door.GetComponent<Collider>().bounds;
		player.transform.SetPositionAndRotation(new Vector3(closed.center.x, 0.1f, closed.min.z - 2f), Quaternion.identity);
		Input.SetAxis("Vertical", 1f);
		Engine.RunFrames(60);
		Input.SetAxis("Vertical", 0f);
		// The locked door's collider must stop a one-second walk begun 2 m away.
		Assert.True(door.GetComponent<Openable>().isLocked);
		Assert.InRange(player.transform.position.z + 0.5f, closed.min.z - 0.05f, closed.min.z);
	}

	[Fact]
	public void HoldingInteractOnTheMusicBoxFillsTheCrosshairThenPlaysIt()
	{
		FPP_Player player = Hideout();
		GameObject box = Thing("Music Box");
		LookAt(player, box);
		Assert.Equal("[E<sprite=0>] play music", Prompts(player));
		ReInput.SetButton("Interact", true);
		Engine.RunFrames(30);
		// About half full after 30 frames, so the hold takes roughly 60; the music has started by
		// 70 frames.
		Assert.InRange(player.interactUI.interactCrosshairImg.fillAmount, 0.4f, 0.6f);
		Assert.False(box.GetComponent<AudioSource>().isPlaying);
		Engine.RunFrames(40);
		ReInput.SetButton("Interact", false);
		Assert.True(box.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void AnItemLookedAwayFromOrBeingTakenByAnotherPlayerStaysWhereItIs()
	{
		FPP_Player player = Hideout();
		Pickupable watch = Lying("Golden Watch").Single();
		LookAt(player, watch.gameObject);
		Assert.Equal("[E] pick up: Golden Watch", Prompts(player));
		// With the camera level the watch leaves the view and its prompt goes, so the Interact
		// press that follows takes nothing.
		player.cameraTransform.localRotation = Quaternion.identity;
		Engine.RunFrames(2);
		Assert.Empty(player.interactUI.spawnedPrompts);
		Press("Interact");

		// Marked unusable, as if another player were taking it, the watch must stay in the world
		// and out of the hand even when looked at.
		watch.RPC_SetUnusable();
		LookAt(player, watch.gameObject);
		Press("Interact");
		Engine.RunFrames(30);
		Assert.True(watch != null);
		Assert.Null(InHand(player).assignedItem);
	}

	[Fact]
	public void PickingUpAnItemPutsItInTheInventoryAndTakesItOutOfTheWorld()
	{
		FPP_Player player = Hideout();
		Assert.Single(Lying("Golden Watch"));
		PickUp(player, "Golden Watch");
		Assert.Equal("Golden Watch", InHand(player).assignedItem.itemName);
		Assert.Empty(Lying("Golden Watch"));
		Assert.Equal("Golden Watch Held", player.weaponManager.currentLootItem);
		Assert.NotNull(player.weaponManager.fppHandPrefab);
	}

	[Fact]
	public void DroppedLootLandsWhereThePlayerLooks()
	{
		FPP_Player player = Hideout();
		PickUp(player, "Golden Watch");
		player.cameraTransform.localRotation = Quaternion.Euler(60f, 0f, 0f);
		Engine.Frame();
		// The point the placement sensor's ray hits with the camera pitched 60 degrees down, where
		// the drop must land.
		Vector3 lookedAt = player.inventory.itemPlacementSensor.GetObstructionRayHit().Point;
		Press("Drop");
		Pickupable dropped = Lying("Golden Watch").Single();
		Bounds lies = dropped.GetComponent<Collider>().bounds;
		// Compared with the bottom centre of the dropped item's bounds, so the item rests on that
		// point within 1 cm.
		Assert.True(Vector3.Distance(lookedAt, new Vector3(lies.center.x, lies.min.y, lies.center.z)) < 0.01f);
		Assert.Contains("playerDrop", dropped.customProperty);
		Assert.Null(InHand(player).assignedItem);
		Assert.Equal("", player.weaponManager.currentLootItem);
	}

	[Fact]
	public void HeavyLootIsLiftedByHoldingInteractAndCarriedUntilPutDown()
	{
		FPP_Player player = Hideout();
		LookAt(player, Thing("Television"));
		Assert.Equal("[E<sprite=0>] pick up: Television", Prompts(player));
		// A short press on heavy loot must not lift it; holding for 1.6 s (96 frames) does.
		Press("Interact");
		Assert.False(player.weaponManager.isCarrying);
		Hold("Interact", 1.6f);
		Assert.True(player.weaponManager.isCarrying);
		Assert.Equal("Television", player.weaponManager.carriedItem.itemName);
		// Carried loot is neither lying in the world nor in the hand slot.
		Assert.Empty(Lying("Television"));
		Assert.Null(InHand(player).assignedItem);
		Engine.RunFrames(30);
		Press("Interact");
		Assert.False(player.weaponManager.isCarrying);
		Assert.Single(Lying("Television"));
	}

	[Fact]
	public void AFirstAidKitInHandHealsOnlyAWoundedPlayer()
	{
		FPP_Player player = Hideout();
		PickUp(player, "First Aid Kit");
		// Used at full health the kit is kept; only after 40 damage does Use heal fully and
		// consume it.
		Press("Use");
		Assert.Equal("First Aid Kit", InHand(player).assignedItem.itemName);
		player.damage = 40f;
		Press("Use");
		Assert.Equal(0f, player.damage);
		Assert.Null(InHand(player).assignedItem);
	}

	[Fact]
	public void TwoCrowbarBlowsBreakTheCrateAndWearTheCrowbar()
	{
		FPP_Player player = Hideout();
		PickUp(player, "Crowbar");
		Assert.Equal("Crowbar", player.weaponManager.currentWeapon.name);
		GameObject crate = Thing("Wooden Crate");
		LookAt(player, crate);
		Press("Use");
		Engine.RunFrames(45);
		// Each blow takes 20 health (40 to 20, then gone) and adds 5 to the crowbar's
		// ReturnCurrentDamage.
		Assert.Equal(20f, crate.GetComponent<Destroyable>().health);
		Assert.Equal(5f, InHand(player).ReturnCurrentDamage());
		Press("Use");
		Engine.RunFrames(45);
		Assert.False(crate.activeSelf);
		Assert.Equal(10f, InHand(player).ReturnCurrentDamage());
	}

	[Fact]
	public void TheSilencedPistolFiresOnlyWithAmmoAndEachShotHitsWhatItAimsAt()
	{
		FPP_Player player = Hideout();
		PickUp(player, "Silenced Pistol");
		Destroyable crate = Thing("Wooden Crate").GetComponent<Destroyable>();
		// From 4 m with no ammo the shot does nothing and the crate keeps its 40 health.
		LookAt(player, crate.gameObject, 4f);
		Press("Use");
		Assert.Equal(40f, crate.health);
		PickUp(player, "Pistol Ammo");
		AmmoType rounds = player.weaponManager.currentWeapon.ammoTypes[0];
		Assert.Equal(6, rounds.amountInInventory);
		Assert.Empty(Lying("Pistol Ammo"));
		LookAt(player, crate.gameObject, 4f);
		Press("Use");
		// One shot takes 25 health (40 to 15) and one of the 6 picked-up rounds.
		Assert.Equal(15f, crate.health);
		Assert.Equal(5, rounds.amountInInventory);
		Assert.Equal(5f, InHand(player).ReturnCurrentDamage());
	}

	[Fact]
	public void TheSkimmerTakesTheCardLookedAtAndItsMoneyGoesToTheQuota()
	{
		FPP_Player player = Hideout();
		PickUp(player, "Credit Card Skimmer");
		int quota = WorldManager.Instance.quotaManager.currentQuota;
		LookAt(player, Thing("Credit Card"));
		Assert.StartsWith("<sprite=1>insert card", Prompts(player));
		Press("Use");
		Assert.Empty(Lying("Credit Card"));
		Assert.True(player.creditCardStealer.cardInserted);
		// Four seconds of skimming add between 100 and 150 to the quota.
		Engine.RunFrames(4 * 60);
		Assert.InRange(WorldManager.Instance.quotaManager.currentQuota - quota, 100, 150);
		Assert.Equal(5f, InHand(player).ReturnCurrentDamage());
	}
}
