/*
 * Plays whole gadget scenarios with simulated input, and every fact starts in the hideout. Tools
 * are taken off the floor by looking at them and pressing Interact, and some facts then travel
 * through the pinboard to the Residence or the Suburb before using them. The helpers build on one
 * another: Take and Travel rely on LookAt, which moves and aims the player, while Press and Hold
 * wrap the base PressAction with fixed frame counts. Time is counted in frames, with Second
 * standing for 60 of them, and each outcome is read from game state after enough frames have run.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>Running, crouching and vaulting, throwing and aiming, and the gadgets and break-in tools: each tool is taken where it lies in the hideout
/// and used with the player's own input, at home or at the location that the pinboard sends the crew to.</summary>
public class GadgetTests : GameTest
{
	/// <summary>
	/// Frames that the tests count as one second: Hold("Use", 0.6f) becomes 36 frames, and a
	/// RunUntil limit of 3 * Second allows 180 frames.
	/// </summary>
	const int Second = 60;

	/// <summary>
	/// First takes the first NPC that is not police and throws when the scene has none, so callers
	/// must be in a scene with the tenant.
	/// </summary>
	static NPC Tenant => Object.FindObjectsOfType<NPC>().First(n => !n.isPolice);

	/// <summary>
	/// Reads the currently selected slot, whose assignedItem is null once the hand is empty, as
	/// after a throw.
	/// </summary>
	static ItemSlot InHand => Player.inventory.itemSlots[Player.inventory.currentItemIndex];

	/// <summary>
	/// Loads the scene at build index 4 and waits until GameScenes.Reached reports it. It then
	/// skips the intro and waits up to a second for the pinboard to know the player, which Travel
	/// needs.
	/// </summary>
	static void Hideout()
	{
		Load(4);
		Assert.True(Engine.RunUntil(GameScenes.Reached, Program.MaxFrames));
		SkipHideoutIntro();
		Assert.True(Engine.RunUntil(() => Pinboard.Instance.player != null, Second));
	}

	/// <summary>From the hideout, the player uses the pinboard, clicks the location and starts the job; it loads with the player's inventory.</summary>
	static void Travel(string location)
	{
		Pinboard pinboard = Pinboard.Instance;
		LookAt(pinboard.GetComponentInChildren<PinboardActivator>().GetComponent<Collider>().bounds.center, 1f);
		Press("Interact");
		Assert.True(pinboard.pinboardActive);
		// Single fails the test unless exactly one location button carries that name.
		Click(pinboard.GetComponentsInChildren<LocationButton>().Single(b => b.locationName == location));
		Click(pinboard.summaryButtons.GetComponentInChildren<UnityEngine.UI.Button>());
		// Allows up to 3000 frames for the scene change, the player's spawn and the world
		// manager's readiness, then gives the new scene one more second before the test acts.
		Assert.True(Engine.RunUntil(() => ActiveScene == location && Player != null && Player.spawnedAndReady && WM.isReadyToPlay(), 50 * Second));
		Engine.RunFrames(Second);
	}

	/// <summary>The player stands at the place facing along the heading (degrees around the vertical), the camera level.</summary>
	static void Stand(Vector3 place, float heading)
	{
		Player.transform.position = place;
		Player.transform.rotation = Quaternion.Euler(0f, heading, 0f);
		Player.cameraTransform.localRotation = Quaternion.identity;
		// Two frames pass so that the new pose is in effect when the caller acts.
		Engine.RunFrames(2);
	}

	/// <summary>The player steps to the given distance from the point (coming from where they stand) and looks at it.</summary>
	static void LookAt(Vector3 at, float distance)
	{
		// Only the horizontal offset counts, so the player keeps their height. From (0,y,0) toward
		// (5,?,0) with distance 1, flat is (5,0,0) and the player ends at (4,y,0).
		Vector3 flat = at - Player.transform.position;
		flat.y = 0f;
		Player.transform.position += flat - flat.normalized * distance;
		Player.transform.rotation = Quaternion.LookRotation(flat);
		// The pitch comes from the camera's height above the point: 1.6 above at a distance of 1.6
		// gives atan2(1.6, 1.6) = 45 degrees, and a positive x rotation tilts the view down.
		float drop = Player.cameraTransform.position.y - at.y;
		Player.cameraTransform.localRotation = Quaternion.Euler((float)(System.Math.Atan2(drop, distance) * 180.0 / System.Math.PI), 0f, 0f);
		Engine.RunFrames(3);
	}

	/// <summary>The player takes the thing lying in the scene by name: looks at it and presses Interact.</summary>
	static void Take(string name)
	{
		// When several items share the name, the first one that FindObjectsOfType lists is taken.
		LookAt(Object.FindObjectsOfType<Pickupable>().First(p => p.assignedItem.itemName == name).GetComponent<Collider>().bounds.center, 1f);
		// Interact is held for two frames, then 50 frames let the item reach the hand.
		PressAction("Interact", 2, 50);
	}

	static void Press(string action) => PressAction(action, 2, 2);

	/// <summary>The player's left click on a button, as the event system delivers it.</summary>
	static void Click(Component button) => PointerClick(button.gameObject);

	/// <summary>
	/// Seconds are rounded to frames: 0.6 s gives 36 and 5 s gives 300.
	/// </summary>
	static void Hold(string action, float seconds) => PressAction(action, Mathf.RoundToInt(seconds * Second), 2);

	/// <summary>How far the player walks in half a second, once up to speed.</summary>
	static float Stride()
	{
		// The 15 frames before measuring let the walk reach full speed. The 15 frames after
		// releasing give the player time to slow down before the next call measures.
		Input.SetAxis("Vertical", 1f);
		Engine.RunFrames(15);
		Vector3 from = Player.transform.position;
		Engine.RunFrames(Second / 2);
		Input.SetAxis("Vertical", 0f);
		float stride = Vector3.Distance(from, Player.transform.position);
		Engine.RunFrames(15);
		return stride;
	}

	[Fact]
	public void RunningIsFasterCrouchingSlowerAndAJumpAtTheFenceVaultsIt()
	{
		Hideout();
		Stand(new Vector3(-15f, 0.1f, -10f), 90f);
		float walk = Stride();
		ReInput.SetButton("Run", true);
		float run = Stride();
		ReInput.SetButton("Run", false);
		Press("Crouch");
		Assert.True(Player.characterController.isCrouching);
		float crouch = Stride();
		Press("Crouch");
		Assert.False(Player.characterController.isCrouching);
		// Comparing ratios keeps the walking speed itself unfixed: a run stride 1.9 times a walk
		// stride passes.
		Assert.InRange(run / walk, 1.8f, 2f);
		Assert.InRange(crouch / walk, 0.7f, 0.8f);

		// From here the player faces the fence along +x, so ending beyond x = 14.5 means they got
		// over it.
		Stand(new Vector3(12.5f, 0.1f, -18.5f), 90f);
		float top = 0f, stamina = Player.currentStamina;
		Input.SetAxis("Vertical", 1f);
		ReInput.SetButton("Jump", true);
		// The predicate always returns false, so exactly one Second of frames runs while the
		// highest point and the lowest stamina are sampled each frame.
		Engine.RunUntil(() =>
		{
			top = Mathf.Max(top, Player.transform.position.y);
			stamina = Mathf.Min(stamina, Player.currentStamina);
			return false;
		}, Second);
		ReInput.SetButton("Jump", false);
		Input.SetAxis("Vertical", 0f);
		Engine.RunFrames(Second);
		Assert.True(top > 0.65f);
		Assert.True(stamina <= 76f);
		Assert.True(Player.transform.position.x > 14.5f);
		Assert.True(Player.characterController.isGrounded);
	}

	[Fact]
	public void ZoomInAimsTheSilencedPistolButNotTheCrowbar()
	{
		Hideout();
		Take("Silenced Pistol");
		ReInput.SetButton("ZoomIn", true);
		// A second of holding lets the field of view ease to 50–52; a second after release it must
		// be back at 59–60.
		Engine.RunFrames(Second);
		Assert.True(Player.weaponManager.isAiming);
		Assert.InRange(Player.myCamera.fieldOfView, 50f, 52f);
		ReInput.SetButton("ZoomIn", false);
		Engine.RunFrames(Second);
		Assert.InRange(Player.myCamera.fieldOfView, 59f, 60f);

		Take("Crowbar");
		// After the crowbar's pickup, next item moves the hand onto it.
		Press("next item");
		Assert.Equal("Crowbar", InHand.assignedItem.itemName);
		ReInput.SetButton("ZoomIn", true);
		Engine.RunFrames(Second / 2);
		ReInput.SetButton("ZoomIn", false);
		// Checked right after release: the half second of holding never started aiming.
		Assert.False(Player.weaponManager.isAiming);
	}

	[Fact]
	public void TheScannerScansForTheChosenCategoryAndLocksOntoWhatItFinds()
	{
		Hideout();
		Take("Scanner");
		Scanner scanner = Player.GetComponentInChildren<Scanner>();
		Stand(new Vector3(12f, 0.1f, 3f), 0f);
		// The scan with the starting category shows its scanning panel after a second and a half,
		// but no detected object.
		Press("Use");
		Engine.RunFrames(Second * 3 / 2);
		Assert.True(scanner.scanningObj.activeSelf);
		Assert.False(scanner.objDetectedInfo.activeSelf);

		// Next keypad steps through the categories, and two presses reach "notes".
		Press("Next keypad");
		Press("Next keypad");
		Assert.Equal("notes", scanner.currentTypeTxt.text);
		Press("Use");
		Engine.RunFrames(Second * 3 / 2);
		Assert.Equal("note [12m]", scanner.detectedInfoTxt.text);
		Press("Use");
		Assert.True(scanner.lockedOnImg.activeSelf);

		// While locked on, Next keypad steps through what was found. After two presses the index
		// reads 3 of 3, and Use then goes back to the category page.
		Press("Next keypad");
		Press("Next keypad");
		Assert.Equal("(3/3)", scanner.indexTxt.text);
		Assert.True(scanner.lockedObj.activeSelf);
		Press("Use");
		Assert.True(scanner.selectCategoryPage.activeSelf);
	}

	[Fact]
	public void TheCloakHidesThePlayerForAMinuteAndThenCoolsDown()
	{
		Hideout();
		Take("Invisibility Cloak");
		Travel(GameScenes.Residence);
		InvisibilityTool cloak = Player.GetComponentInChildren<InvisibilityTool>();
		Press("Use");
		Assert.True(Player.isInvisible);
		Assert.True(Told("invisibility activated"));
		Input.SetAxis("Vertical", 1f);
		Engine.RunFrames(Second);
		Input.SetAxis("Vertical", 0f);
		// A second of walking under the cloak makes no noise at all, and the countdown reads 59.
		Assert.Equal(0f, Player.noiseRange);
		Assert.Equal("59", cloak.timeTxt.text);
		Press("Use");
		Assert.True(Told("item on cooldown"));
		// A second Use is refused, with the cooldown already between 230 and 240.
		Assert.InRange(cloak.cooldownTime, 230f, 240f);

		// the tenant, who would see the player in his home, doesn't until the cloak runs out (by then he is in his kitchen)
		NPC dave = Tenant;
		// Six metres along +z from the tenant's home, facing toward -z.
		Stand(GameScenes.TenantHome + new Vector3(0f, 0f, 6f), 180f);
		Engine.RunFrames(Second);
		Assert.False(dave.seesPlayer);
		Assert.True(Engine.RunUntil(() => !Player.isInvisible, 60 * Second));
		// Six metres out along the tenant's forward, turned to face him (his heading plus 180).
		Stand(dave.transform.position + dave.transform.forward * 6f, dave.transform.eulerAngles.y + 180f);
		Assert.True(Engine.RunUntil(() => dave.seesPlayer, Second));
	}

	[Fact]
	public void TheDroneComesBackToTheHandFromNearButIsLeftWhereItIsFromFarAndPlacesMarkers()
	{
		Hideout();
		Take("Drone");
		Stand(new Vector3(7f, 0.1f, -18.5f), 90f);
		Press("Use");
		// The later check drone == null uses Unity's Object equality, which treats a destroyed
		// object as null; Assert.Null would not see the destruction.
		DroneController drone = Object.FindObjectOfType<DroneController>();
		Assert.True(Player.droneManager.droneActive);
		Assert.Equal("Drone Gamepad", Player.weaponManager.currentEquipped);
		// Escape near the launch spot recalls the drone: it is destroyed, and the drone item is
		// the current weapon again.
		Press("Escape");
		Assert.True(drone == null);
		Assert.Equal("Drone", Player.weaponManager.currentWeapon.name);

		Engine.RunFrames(Second / 2);
		Press("Use");
		drone = Object.FindObjectOfType<DroneController>();
		// Flies down for 36 frames, then forward until x passes 12.8 (at most 3 seconds), then a
		// second to stop.
		Hold("fly down drone", 0.6f);
		ReInput.SetAxis("Movement forward", 1f);
		Engine.RunUntil(() => drone.transform.position.x > 12.8f, 3 * Second);
		ReInput.SetAxis("Movement forward", 0f);
		Engine.RunFrames(Second);
		Press("drone place marker");
		DroneMarker marker = Object.FindObjectOfType<DroneMarker>();
		// The marker lies past x = 13.5 and is what the drone detects, so Interact on it removes
		// it.
		Assert.True(marker.transform.position.x > 13.5f);
		Assert.Same(marker.gameObject, drone.currentDetected);
		Press("Interact");
		Assert.True(marker == null);

		Vector3 left = drone.transform.position;
		Press("Escape");
		// Escape from this far leaves the drone behind: the hand is empty and exactly one Drone
		// pickup exists.
		Assert.False(Player.droneManager.droneActive);
		Assert.Null(InHand.assignedItem);
		Pickupable dropped = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "Drone");
		Engine.RunFrames(Second);
		// A second later, the dropped item lies within 1 cm horizontally of the drone's last spot,
		// 0.2 to 0.3 high.
		Assert.True(new Vector2(left.x - dropped.transform.position.x, left.z - dropped.transform.position.z).magnitude < 0.01f);
		Assert.InRange(dropped.transform.position.y, 0.2f, 0.3f);
	}

	[Fact]
	public void AtTheSuburbAHackDartUnlocksTheAlarmKeypadAndTheBlowtorchCutsTheShedOpen()
	{
		Hideout();
		Take("Crossbow");
		Take("Hack Dart");
		Take("Blowtorch");
		Travel(GameScenes.Location);
		Assert.Equal("Crossbow", InHand.assignedItem.itemName);
		// Change ammo moves the crossbow to its second ammo type, and after the shot two of that
		// type remain.
		Press("Change ammo");
		Keypad keypad = Object.FindObjectOfType<Keypad>();
		LookAt(keypad.GetComponent<Collider>().bounds.center, 3f);
		Press("Use");
		Assert.True(keypad.isUnlocked);
		Assert.Equal(2, Player.weaponManager.currentWeapon.ammoTypes[1].amountInInventory);

		Assert.True(Engine.RunUntil(() => !Player.weaponManager.reloading, 3 * Second));
		Press("next item");
		Assert.Equal("Blowtorch", InHand.assignedItem.itemName);
		Openable shed = GameObject.Find("Shed door").GetComponent<Openable>();
		LookAt(shed.GetComponent<Collider>().bounds.center, 1f);
		// Five seconds of torching bring the padlock's damage to 40–50 with the shed still locked;
		// six more seconds destroy it.
		Hold("Use", 5f);
		BlowtorchObject padlock = shed.GetComponent<BlowtorchObject>();
		Assert.InRange(padlock.damage, 40f, 50f);
		Assert.True(shed.isLocked);
		Hold("Use", 6f);
		Assert.True(padlock.destroyed);
		Assert.False(shed.isLocked);
		// The torching also wears the blowtorch past 15.
		Assert.True(InHand.ReturnCurrentDamage() > 15f);
		Engine.RunFrames(Second / 2);
		Press("Interact");
		Assert.True(shed.isOpen);
	}

	/// <summary>At the Residence, the player walks up behind the tenant, who stands facing away, and looks at his back.</summary>
	static NPC SneakUpOnTheTenant(float distance)
	{
		// Callers load the hideout and take their tools first, and Travel carries them along.
		Travel(GameScenes.Residence);
		NPC dave = Tenant;
		// Waits up to 5 seconds for the tenant to be ready, then aims at the middle of his first
		// hitbox.
		Assert.True(Engine.RunUntil(() => dave.isReady, 5 * Second));
		LookAt(dave.hitboxList[0].GetComponent<Collider>().bounds.center, distance);
		return dave;
	}

	[Fact]
	public void TheStunGunTazesTheTenantFromAFewMetresAway()
	{
		Hideout();
		Take("Stun Gun");
		Take("Stun Gun Cartridge");
		NPC dave = SneakUpOnTheTenant(4f);
		Press("Use");
		Assert.True(dave.knockedDown);
		Assert.Equal(2, Player.weaponManager.currentWeapon.ammoTypes[0].amountInInventory);
		Assert.Single(Object.FindObjectsOfType<Fusion.NetworkObject>(), o => o.name.StartsWith("Taze Impact"));
	}

	[Fact]
	public void TheTasersSparksKnockTheTenantDownAtArmsLength()
	{
		Hideout();
		Take("Taser");
		NPC dave = SneakUpOnTheTenant(1f);
		Taser taser = Player.GetComponentInChildren<Taser>();
		// Use is held for 10 frames to show the sparks. After release the tenant must fall within
		// a second, and the sprite is off a second later.
		ReInput.SetButton("Use", true);
		Engine.RunFrames(10);
		Assert.True(taser.sprite.enabled);
		ReInput.SetButton("Use", false);
		Assert.True(Engine.RunUntil(() => dave.knockedDown, Second));
		Assert.Single(Object.FindObjectsOfType<Fusion.NetworkObject>(), o => o.name.StartsWith("Body Impact"));
		Engine.RunFrames(Second);
		Assert.False(taser.sprite.enabled);
	}

	[Fact]
	public void ADiversionDartDrawsTheTenantToWhereItLandsAndASleepDartPutsHimToSleep()
	{
		Hideout();
		Take("Crossbow");
		Take("Sleep Dart");
		Take("Diversion Dart");
		NPC dave = SneakUpOnTheTenant(4f);
		// Two Change ammo presses move from index 0 to the diversion dart; a third press later
		// brings index 0 back.
		Press("Change ammo");
		Press("Change ammo");
		// The target spot is 3 m along +x and 1 m along -z from the tenant's home, shot at from 4
		// m.
		Vector3 spot = GameScenes.TenantHome + new Vector3(3f, 0f, -1f);
		LookAt(spot, 4f);
		Press("Use");
		Assert.Single(Object.FindObjectsOfType<AlertToLocation>());
		Assert.True(Engine.RunUntil(() => dave.checkOut, Second));
		Assert.True(dave.currentAnger > 0f);

		Assert.True(Engine.RunUntil(() => !Player.weaponManager.reloading, 3 * Second));
		Press("Change ammo");
		Assert.Equal(0, Player.weaponManager.currentWeapon.currentAmmoIndex);
		LookAt(dave.hitboxList[0].GetComponent<Collider>().bounds.center, 4f);
		Press("Use");
		Assert.True(dave.knockedDown);
		Assert.Equal(2, Player.weaponManager.currentWeapon.ammoTypes[0].amountInInventory);
	}

	[Fact]
	public void ThermalGogglesOutlineTheTenantWhileUseIsHeld()
	{
		Hideout();
		Take("Thermal Goggles");
		NPC dave = SneakUpOnTheTenant(6f);
		// The heat outline sits on the tenant's ThermalObject child.
		HighlightPlus.HighlightEffect heat = dave.GetComponentInChildren<ThermalObject>().GetComponent<HighlightPlus.HighlightEffect>();
		Assert.False(heat.highlighted);
		ReInput.SetButton("Use", true);
		Engine.RunFrames(Second);
		Assert.True(Player.thermalVision.thermalActive);
		Assert.True(heat.enabled && heat.highlighted);
		Assert.True(Player.thermalVision.thermalEffect.enabled);
		ReInput.SetButton("Use", false);
		Engine.RunFrames(2);
		Assert.False(heat.highlighted);
		Assert.False(Player.thermalVision.thermalEffect.enabled);
	}

	[Fact]
	public void ACrowbarThrownHardAtTheTenantsBackKnocksHimDownButNotWhenSomethingIsInTheWay()
	{
		Hideout();
		Take("Crowbar");
		NPC dave = SneakUpOnTheTenant(4f);
		// The throw empties the hand and leaves 20 to 30 stamina.
		Press("Throw");
		Assert.Null(InHand.assignedItem);
		Assert.InRange(Player.currentStamina, 20f, 30f);
		Pickupable thrown = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "Crowbar");
		// The crowbar spins in flight and stops once it lands, lying 0.2 to 0.3 high a second
		// after the knock-down.
		Assert.True(thrown.GetComponentInChildren<ThrownRotate>().enabled);
		Assert.True(Engine.RunUntil(() => dave.knockedDown, Second));
		Engine.RunFrames(Second);
		Assert.False(thrown.GetComponentInChildren<ThrownRotate>().enabled);
		Assert.InRange(thrown.transform.position.y, 0.2f, 0.3f);

		// Take walks to where the crowbar landed, so the second throw comes from there. It is
		// refused with "cant throw here", and the crowbar stays in hand.
		Take("Crowbar");
		Engine.RunFrames(2 * Second);
		Press("Throw");
		Assert.Equal("Crowbar", InHand.assignedItem.itemName);
		Assert.True(Told("cant throw here"));
	}

	[Fact]
	public void AScannerModuleFoundAtTheSuburbIsInstalledIntoTheDroneByUseAndTheDronesScanMarksTheCamera()
	{
		// The seed is set before the scene loads, so the shelf's random contents come out the same
		// on every run.
		Random.InitState(1); // the shelf shows the scanner module
		Hideout();
		Take("Drone");
		Travel(GameScenes.Location);
		Take("Drone scanner module");
		Press("next item");
		Assert.Equal("Drone scanner module", InHand.assignedItem.itemName);
		Press("Use");
		Assert.True(Told("upgrade installed"));
		Assert.Null(InHand.assignedItem);
		// Waits up to a second until the player can interact again, then prev item goes back to
		// the drone.
		Assert.True(Engine.RunUntil(Player.CheckIfCanInteract, Second));
		Press("prev item");
		Assert.Equal("Drone", InHand.assignedItem.itemName);

		Stand(new Vector3(2f, 0.1f, 0f), 0f);
		Press("Use");
		DroneController drone = Object.FindObjectOfType<DroneController>();
		Assert.True(drone.scannerInstalled);
		Assert.Equal("1. drone scanner\n", drone.upgradesListTxt.text);
		// The beeper key starts no cooldown here. The scanner key starts its cooldown and marks
		// the camera, whose waypoint must reach the camera's position within a second.
		Press("drone beeper");
		Assert.False(Player.droneManager.beeperCooldown);
		Press("drone scanner");
		Assert.True(Player.droneManager.scannerCooldown);
		SecurityCamera camera = Object.FindObjectOfType<SecurityCamera>();
		Assert.True(camera.isMarked);
		Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Waypoint_Indicator>().Any(w => w.textDescription == "Security camera" && w.transform.position == camera.transform.position), Second));
	}

	[Fact]
	public void TheElectronicSafesDoorOpensOnceItsCodeIsEnteredAndNotBeforeAndOnlyThenIsTheCashTaken()
	{
		Hideout();
		ElectronicSafe safe = Object.FindObjectOfType<ElectronicSafe>();
		Openable door = safe.GetComponent<Openable>();
		Pickupable cash = Object.FindObjectsOfType<Pickupable>().Single(p => p.assignedItem.itemName == "Cash");
		Vector3 inside = cash.GetComponent<Collider>().bounds.center;
		// The safe's item trigger turns on within 10 seconds and off within 2 more; the test waits
		// out both before acting.
		Assert.True(Engine.RunUntil(() => safe.itemTrigger.gameObject.activeSelf, 10 * Second));
		Assert.True(Engine.RunUntil(() => !safe.itemTrigger.gameObject.activeSelf, 2 * Second));

		Stand(inside + new Vector3(0f, -1.6f, 1.5f), 180f); // behind the safe, its back wall is in the way
		LookAt(inside, 1.2f);
		Assert.Same(safe.mainObj, Player.currentDetected);
		Stand(inside + new Vector3(0f, -1.6f, -1.5f), 0f);
		LookAt(inside, 1.2f);
		Assert.Same(safe.gameObject, Player.currentDetected);
		// Interact on the locked safe leaves the door shut and the cash in place.
		Press("Interact");
		Assert.False(door.isOpen);
		Assert.True(cash != null);

		Press("Relock");
		ElectronicSafeMinigame game = Object.FindObjectOfType<ElectronicSafeMinigame>();
		// Each digit of the safe's code is clicked through the camera with MouseClick, and then
		// the enter key.
		foreach (char digit in safe.code) MouseClick(game.keypadButtonsInOrder.Find(k => k.key == digit.ToString()));
		MouseClick(game.keypadButtonsInOrder.Find(k => k.enterKey));
		// A correct code destroys the ElectronicSafe component, while the Openable on the same
		// object remains.
		Assert.True(safe == null);
		Engine.RunFrames(Second);
		LookAt(inside, 1.2f);
		Press("Interact");
		Assert.True(door.isOpen);
		Engine.RunFrames(Second);
		// A longer hold (two frames, then 50) takes the cash from the open safe into the
		// inventory.
		PressAction("Interact", 2, 50);
		Assert.True(cash == null);
		Assert.Contains(Player.inventory.itemSlots, s => s.assignedItem?.itemName == "Cash");
	}
}
