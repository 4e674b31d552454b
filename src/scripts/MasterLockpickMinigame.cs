/*
 * Runs a left-or-right sequence lock. BeginMinigame draws three or four random answers and clones
 * one MasterLock indicator per answer. Each button press is compared with unlocks[currentUnlock]:
 * a match advances to the next step and turns the lock model to that step's rotation, while a
 * mismatch returns to the first step, damages the tool and may break the pick. After the last
 * match the door unlocks, and the minigame closes after a 0.75 s delay during which input is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class MasterLockpickMinigame : MonoBehaviour
{
	//Local Variables
	public Camera mainCam;
	public Transform lockRotateTransform;
	/// <summary>
	/// Indexed by currentUnlock, so it needs at least as many entries as unlocks.
	/// </summary>
	public List<Vector3> rotationsPerUnlock;
	public int currentUnlock;
	public List<int> unlocks;
	public Animation lockAnim;
	int amountOfToolAtStart;
	public Rigidbody bobbyPinRigid;
	public AudioSource sfx;
	public AudioClip goodLockClip;
	public AudioClip unlockClip;
	public AudioClip failClip;
	Openable assignedDoor;
	public Animation failAnim;
	public Animation winAnim;

	public MasterLock lockUI;
	public List<MasterLock> locksUI;

	bool quitDelay;
	float quitTimer;
	FPP_Player player;
	public void BeginMinigame(FPP_Player playerr, GameObject objOfInterest, int difficulty = 0)
	{
		player = playerr;

		unlocks.Clear();
		amountOfToolAtStart = player.inventory.itemSlots[player.inventory.currentItemIndex].amount;
		assignedDoor = objOfInterest.GetComponent<Openable>();

		// Removes indicators from any earlier run before new ones are built.
		if (locksUI.Count > 0)
		{
			foreach (MasterLock masterLock in locksUI)
			{
				Destroy(masterLock.gameObject);
			}
		}

		locksUI.Clear();

		// Difficulty 1 uses four steps; any other value uses three.
		int lockAmount = 3;
		if (difficulty == 1)
		{
			lockAmount = 4;
		}

		for (int i = 0; i < lockAmount; i++)
		{
			// The integer Random.Range excludes its upper bound, so each answer is 0 for left or 1
			// for right.
			unlocks.Add(UnityEngine.Random.Range(0, 2));

			// Clones the template indicator under the same parent and gives it its step index.
			MasterLock m = Instantiate(lockUI, lockUI.transform.parent);
			m.lockIndex = i;
			locksUI.Add(m);
			m.gameObject.SetActive(true);
			m.Check();
		}

	}

	public void LockpickBroke()
    {
		quitDelay = true;
		quitTimer = 0;
		// Detaches the pin while keeping its world position, hands it to physics, and pushes it
		// from its own position.
		bobbyPinRigid.transform.SetParent(null, true);
		bobbyPinRigid.isKinematic = false;
		bobbyPinRigid.AddExplosionForce(2, bobbyPinRigid.transform.position, 5, 0, ForceMode.Impulse);

	}

	public void QuitMinigame()
	{
		player.BlockPlayerMinigame(false, false, 0.2f);
		Destroy(this.gameObject);
	}
	public void PressedButton(int button)
	{
		// Button 0 must match answer 0 and button 1 must match answer 1; anything else fails.
		if (unlocks[currentUnlock] == 0 && button == 0)
		{
			AdvanceToNextLock();
		}
		else if (unlocks[currentUnlock] == 1 && button == 1)
		{
			AdvanceToNextLock();
		}
		else
		{
			Failure();
		}
	}

	public void Failure()
	{
		// The answers stay the same, so the player retries the same sequence from the start.
		currentUnlock = 0;
		lockAnim.Stop();
		lockAnim.Play();
		if (!assignedDoor.isTutorialLock)
        {
			// Damage is 6 to 11.
			player.inventory.AddDamageToCurrentItem(UnityEngine.Random.Range(6, 12));
		}
		if (player.inventory.itemSlots[player.inventory.currentItemIndex].assignedItem == null || player.inventory.itemSlots[player.inventory.currentItemIndex].amount != amountOfToolAtStart)
		{
            if (!assignedDoor.isTutorialLock)
            {
				LockpickBroke();
			}
		}

		sfx.PlayOneShot(failClip, 0.75f);

		foreach (MasterLock m in locksUI)
		{
			m.Check();
		}
	}

	public void AdvanceToNextLock()
	{
		currentUnlock += 1;

		// Indicators are refreshed before the Victory check, so the final step shows as solved.
		foreach (MasterLock m in locksUI)
		{
			m.Check();
		}

		if (currentUnlock >= unlocks.Count)
		{
			Victory();
			sfx.PlayOneShot(unlockClip);
			return;
		}

		sfx.PlayOneShot(goodLockClip);
	}

	public void Victory()
    {
		assignedDoor.RPC_Unlocked(true, true, false);

		winAnim.Play();
		quitDelay = true;
	}

    void Update()
    {
		mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60, Time.deltaTime * 5);

		if (player.isDead)
		{
			Destroy(this.gameObject);
			return;
		}

        // After the last step there is no rotationsPerUnlock entry, so a fixed open rotation is
        // used.
        if (currentUnlock == unlocks.Count)
        {
			lockRotateTransform.localRotation = Quaternion.Lerp(lockRotateTransform.localRotation, Quaternion.Euler(0, -90, 90), Time.deltaTime * 20);
		}
        else
        {
			lockRotateTransform.localRotation = Quaternion.Lerp(lockRotateTransform.localRotation, Quaternion.Euler(rotationsPerUnlock[currentUnlock].x, rotationsPerUnlock[currentUnlock].y, rotationsPerUnlock[currentUnlock].z), Time.deltaTime * 20);
		}


		if (quitDelay)
		{
			quitTimer += Time.deltaTime;
			if (quitTimer >= 0.75f)
			{
				quitDelay = false;
				quitTimer = 0;
				QuitMinigame();
			}
			// Returning here blocks button input during the closing delay.
			return;
		}

		if (player.rewiredPlayer.GetButtonDown("Minigame left"))
		{
			PressedButton(0);
		}
		if (player.rewiredPlayer.GetButtonDown("Minigame right"))
		{
			PressedButton(1);
		}
		if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
		{
			QuitMinigame();
		}
	}
}
