/*
 * Runs a rotating-lock minigame. LockpickFollow sets the pick angle from horizontal mouse
 * movement. Each frame, maxReach is derived from how far that angle is from a random unlockAngle.
 * Holding "Rotate lock" turns the inner lock toward an angle set by maxReach: reaching the unlock
 * window opens the door, while stopping short counts as a block that damages the tool and may
 * break it. A win and a break both end with a 0.75 s delay before QuitMinigame. Releasing the key
 * frees the pick and eases the inner lock back to rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicLockpickMinigame : MonoBehaviour
{
	//Local Variables
	FPP_Player player;
	public Openable assignedDoor;

	public Camera mainCam;
	
	public Transform innerLock; //inner rotation of lock
	public LockpickFollow lockpick;
	public Animation lockpickAnimation;
	float lerpSpeed;
	/// <summary>
	/// How far the inner lock may turn, from 0 to 100; it is recomputed at the end of every active
	/// frame.
	/// </summary>
	public float maxReach;
	/// <summary>
	/// A maxReach below this value does not turn the lock at all and counts as blocked.
	/// </summary>
	float minRangeToMove = 20;
	/// <summary>
	/// When maxReach falls below substractMaxReachBelow it is divided by substractMaxReachBy, so
	/// poor pick angles lose reach faster.
	/// </summary>
	float substractMaxReachBy = 2;
	float substractMaxReachBelow = 50;
	float rotateSpeedLerp;

	public bool lockInCorrectSpot;
	public float unlockAngle; //the angle that will unlock the lock (can be negative)
	public float maxAngle = 90;
	/// <summary>
	/// Extra reach added to every angle; larger values make the lock more forgiving.
	/// </summary>
	float lockRange = 10f;
	public bool minigameActive = true;
	public bool canQuit = true;
	float keyPressTime;

	public AudioSource sfx;
	public AudioClip lockBlockedClip;
	public AudioClip lockUnlockedClip;
	public AudioClip lockpickBreakClip;

	public List<Transform> brokenPicks;

	//Keeps track of initial toolAmount on start of minigame in order to prematurely end/quit minigame upon breaking the pick
	int amountOfToolAtStart;
	/// <summary>
	/// Makes each blocked stop play its sound and deal damage once, until the lock moves again or
	/// the key is released.
	/// </summary>
	public bool pinLocked;
	public bool quitDelayed;
	float quitDelayTimer;

	public void BeginMinigame(FPP_Player playerr, GameObject door)
	{
		mainCam.fieldOfView = 75;
		player = playerr;
		assignedDoor = door.GetComponent<Openable>();
		amountOfToolAtStart = player.inventory.itemSlots[player.inventory.currentItemIndex].amount;
		if (playerr.skillManager.decreasedLockpickDifficulty)
		{
			// This writes difficulty 0 into the door's own Openable, so the change stays on that
			// door.
			assignedDoor.lockDifficulty = 0;
		}
		NewLock(assignedDoor.lockDifficulty); //0 easy, 1 medium, 2 hard
	}
	public void NewLock(int difficulty)
	{
		// The float Random.Range includes both ends, so unlockAngle lies in −90..90, the same
		// range LockpickFollow clamps rotY to.
		unlockAngle = Random.Range(-maxAngle, maxAngle);
		if (difficulty == 0)
		{
			minRangeToMove = 20;
			substractMaxReachBelow = 75;
			substractMaxReachBy = 1.5f;
			lockRange = 7.5f;
		}
		else if (difficulty == 1)
		{
			minRangeToMove = 30;
			substractMaxReachBelow = 90;
			substractMaxReachBy = 1.5f;
			lockRange = 5f;
		}
		else if (difficulty >= 2)
		{
			minRangeToMove = 40;
			substractMaxReachBelow = 98;
			substractMaxReachBy = 1.5f;
			lockRange = 2f;
		}
	}

	public void QuitMinigame()
    {
		// Both the quit keys and the delayed quit go through this canQuit gate.
		if (canQuit)
		{
			player.BlockPlayerMinigame(false, false, 0.2f);
			Destroy(this.gameObject);
		}
	}

	public void Unlocked()
    {
		//Lock unlocked!
		assignedDoor.RPC_Unlocked(true, true, false);
	}

	public void LockpickBroke()
    {
		quitDelayed = true;
		minigameActive = false;
		sfx.PlayOneShot(lockpickBreakClip);
		// Each broken piece gets its collider enabled and a new Rigidbody, then is pushed away
		// from the inner lock.
		foreach (Transform brokenPick in brokenPicks)
        {
			brokenPick.GetComponent<Collider>().enabled = true;
			brokenPick.gameObject.AddComponent<Rigidbody>();
			brokenPick.gameObject.GetComponent<Rigidbody>().AddExplosionForce(2, innerLock.transform.position, 5, 0, ForceMode.Impulse);
		}
    }

	void Update ()
	{
		mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60, Time.deltaTime * 5);

		if (player.isDead)
		{
			Destroy(this.gameObject);
			return;
		}

		if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
		{
			QuitMinigame();
		}

		// The quit timer runs before the minigameActive check, so it keeps counting after a win or
		// a break.
		if (quitDelayed)
		{
			quitDelayTimer += Time.deltaTime;
			if (quitDelayTimer >= 0.75f)
			{
				quitDelayTimer = 0;
				quitDelayed = false;
				QuitMinigame();
			}
		}

		if (!minigameActive)
        {
			return;
        }
		if (player.rewiredPlayer.GetButton("Rotate lock"))
        {
			lockpick.allowRotation = false;
			lerpSpeed = 1.25f;

			// Turning speed ramps up from 0.25, the value set on release, to about 1.35 while the
			// key is held.
			if (rotateSpeedLerp < 1.35f)
			{
				rotateSpeedLerp += Time.deltaTime * 2.5f; //rotateSpeed*rotateSpeedLerp
			}
			if (maxReach >= minRangeToMove)
			{
				// The rest pose is −90 on X, so the target −90 + maxReach only reaches the 0–5
				// unlock window below when maxReach is about 90 or more.
				innerLock.transform.localRotation = Quaternion.RotateTowards(innerLock.transform.localRotation, Quaternion.Euler(-90 + maxReach, -90, 90), Time.deltaTime * 60 * rotateSpeedLerp);
			}
			if (innerLock.transform.localEulerAngles.x >= 0 && innerLock.transform.localEulerAngles.x <= 5)
            {
				innerLock.transform.localRotation = Quaternion.Euler(0, -90, 90);
				sfx.PlayOneShot(lockUnlockedClip);
				Unlocked();
				quitDelayed = true;
				minigameActive = false;
				return;
			}
			else if (maxReach < minRangeToMove || innerLock.transform.localRotation == Quaternion.Euler(-90 + maxReach, -90, 90))
            {
                if (!pinLocked)
                {
					lockpickAnimation.Play();
					sfx.PlayOneShot(lockBlockedClip);
                    if (!assignedDoor.isTutorialLock)
                    {
						// Damage is 3 or 4 per block.
						player.inventory.AddDamageToCurrentItem(Random.Range(3, 5));
					}
					pinLocked = true;
                    if ((player.inventory.itemSlots[player.inventory.currentItemIndex].assignedItem == null || player.inventory.itemSlots[player.inventory.currentItemIndex].amount != amountOfToolAtStart) && !assignedDoor.isTutorialLock)
                        //exception: do not allow pick to break for the tutorial
					{
						LockpickBroke();
						return;
					}
                }
			}
            else
            {
				// The lock is still moving, so the next stop may count as a new block.
				pinLocked = false;
            }
        }
        else
        {
			pinLocked = false;
			// Releasing resets the turning speed. lerpSpeed then climbs toward 7.5, so the lock
			// springs back faster the longer the key stays released.
			rotateSpeedLerp = 0.25f;

			if (lerpSpeed < 7.5f)
			{
				lerpSpeed += Time.deltaTime * 2;
			}

			lockpick.allowRotation = true;
			innerLock.transform.localRotation = Quaternion.Lerp(innerLock.transform.localRotation, Quaternion.Euler(-90, -90, 90), Time.deltaTime * lerpSpeed);
        }



		// Because this runs after the rotation step, rotation uses the previous frame's value. For
		// example, on medium (lockRange 5, threshold 90), an angle difference of 10 gives 95 and
		// no division. A difference of 30 gives 75, which is divided down to 50: that still
		// exceeds minRangeToMove 30, so the lock moves but stops short.
		maxReach = 100f + lockRange - Mathf.Abs(lockpick.rotY - unlockAngle);
		if (maxReach < substractMaxReachBelow)
		{
			maxReach /= substractMaxReachBy;
		}
		// Values just under 100 snap to 100.
		if (maxReach > 99.5f)
		{
			maxReach = 100;
		}
	}

}
