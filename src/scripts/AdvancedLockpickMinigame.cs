/*
 * Runs a pin-tumbler lockpicking minigame. BeginMinigame shows three or four AdvancedPin objects
 * and activates the first one. Each frame, holding Use and moving the mouse vertically tilts the
 * bobby pin. That tilt is published as changeScaleSpring, from 0 to 1, and the active pin
 * compresses its spring with it. Releasing Use asks the active pin whether it can unlock: success
 * moves to the next pin after a half-second switch delay, and clearing the last pin unlocks the
 * door. Pins call back into ResetMinigame and LockpickBroke on failure, and both a win and a break
 * close the minigame through QuitMinigame after a 0.75 s delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdvancedLockpickMinigame : MonoBehaviour
{
	public Camera mainCam;
	[HideInInspector]
	public FPP_Player player;
	public Openable assignedDoor;
	public Transform bobbyPin;
	/// <summary>
	/// Only the Y component is replaced each frame; X and Z are kept from this starting rotation.
	/// </summary>
	Vector3 oriBobbyPinRot;
	/// <summary>
	/// Tilt range of the bobby pin in degrees; rotY rests at minRotY when Use is not held.
	/// </summary>
	float maxRotY = 157;
	float minRotY = 149;
	float rotY;
	public List<AdvancedPin> pins;
	public int maxPins = 4;
	public int pinIndex;
	public Animation failAnimUI;
	public Animation winAnimUI;
	public AudioSource sfx;
	public AudioSource shakingSource;
	public AudioClip failClip;
	public AudioClip unlockClip;

	public GameObject mainBobby;
	public GameObject brokenBobby;
	/// <summary>
	/// Local X position the pin eases toward; it starts at 0.31 and moves 0.02 closer per cleared
	/// pin.
	/// </summary>
	float bobbyXPos;
	Vector3 oriBobbyPos;

	bool switchingPin;
	float switchPinTimer;
	bool quitDelay;
	float quitTimer;
	bool resetting;
	float resetTimer;

	public float changeScaleSpring;
	/// <summary>
	/// Stack count of the current inventory item at start; pins compare against it to detect that
	/// the pick was used up.
	/// </summary>
	public int amountOfToolAtStart;

	void Start()
	{
		oriBobbyPos = bobbyPin.transform.localPosition;
		oriBobbyPinRot = bobbyPin.transform.localEulerAngles;
		rotY = minRotY;
		// Reads player, so player must be assigned before Start runs.
		amountOfToolAtStart = player.inventory.itemSlots[player.inventory.currentItemIndex].amount;
	}

	public void LockpickBroke()
	{
		quitDelay = true;
		mainBobby.SetActive(false);
		brokenBobby.SetActive(true);
		// Each fragment gets a small upward impulse so the broken pin falls apart.
		foreach (Rigidbody rb in brokenBobby.GetComponentsInChildren<Rigidbody>())
		{
			rb.AddForce(rb.transform.up * 0.1f, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// pinNr must be below pins.Count; every other pin is switched off first, so only one pin is
	/// active.
	/// </summary>
	public void SetPinActive(int pinNr)
	{
		foreach (AdvancedPin pin in pins)
		{
			pin.isActive = false;
		}
		pins[pinNr].isActive = true;
	}

	/// <summary>
	/// pinIndex is not touched here; Update puts it back to 0 and reactivates that pin once
	/// resetting has run for 0.75 s, and Use input is ignored meanwhile.
	/// </summary>
	public void ResetMinigame()
	{
		foreach (AdvancedPin pin in pins)
		{
			pin.ResetPin();
		}
		bobbyXPos = 0.31f;
		resetting = true;
		// Stop before Play restarts the animation if it is still playing from an earlier failure.
		failAnimUI.Stop();
		failAnimUI.Play();
		sfx.PlayOneShot(failClip, 0.5f);
	}
	public void BeginMinigame(FPP_Player playerr, GameObject door)
	{
		bobbyXPos = 0.31f;
		mainCam.fieldOfView = 65;
		player = playerr;
		assignedDoor = door.GetComponent<Openable>();
		// Difficulty 0 uses three pins and any other value uses four, so pins must hold at least
		// four entries.
		if (assignedDoor.lockDifficulty == 0)
		{
			maxPins = 3;
		}
        else
        {
			maxPins = 4;
		}
		foreach (AdvancedPin pin in pins)
		{
			pin.gameObject.SetActive(false);
		}
		for (int i = 0; i < maxPins; i++)
		{
			pins[i].gameObject.SetActive(true);
		}
		SetPinActive(0);
	}

	public void Victory()
	{
		assignedDoor.RPC_Unlocked(true, true, false);
		winAnimUI.Play();
		quitDelay = true;
	}
    private void Update()
    {
		// BeginMinigame sets the field of view to 65, and this eases it back to 60 as a zoom-in
		// effect.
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

		// The shaking sound fades in only while the active pin both shakes and sits inside its
		// unlock window.
		if ((pins[pinIndex].shake) && pins[pinIndex].canUnlock)
		{
			shakingSource.volume = Mathf.Lerp(shakingSource.volume, 0.3f, Time.deltaTime * 10);
		}
        else
        {
			shakingSource.volume = Mathf.Lerp(shakingSource.volume, 0, Time.deltaTime * 10);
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
		}

		if (resetting)
		{
			resetTimer += Time.deltaTime;
			// ResetPin cleared every pin, so only pin 0 becomes active again.
			if (resetTimer > 0.75f)
			{
				pinIndex = 0;
				pins[pinIndex].isActive = true;
				resetTimer = 0;
				resetting = false;
			}
		}

		if (switchingPin)
        {
			switchPinTimer += Time.deltaTime;
			if (switchPinTimer > 0.5f)
            {
				SetPinActive(pinIndex);
				switchPinTimer = 0;
				switchingPin = false;
            }
        }

		if (player.rewiredPlayer.GetButton("Use") && !resetting && !switchingPin)
		{
			float movement = player.rewiredPlayer.GetAxis("Mouse Y");

			// Moving the mouse up lowers rotY; for example, an axis value of 1 at 0.02 s per frame
			// moves the pin 0.6 degrees.
			rotY -= movement * Time.deltaTime * 30f;

			if (rotY > maxRotY)
            {
				rotY = maxRotY;
            }
			if (rotY < minRotY)
            {
				rotY = minRotY;
            }
		}
		else if (!switchingPin)
		{
			// With Use released the pin springs back to rest, and it returns more slowly while the
			// next pin is being selected.
			rotY = Mathf.Lerp(rotY, minRotY, Time.deltaTime * 15f);
		}
        else
        {
			rotY = Mathf.Lerp(rotY, minRotY, Time.deltaTime * 5f);
		}

		if (player.rewiredPlayer.GetButtonUp("Use"))
        {
			// A release during the reset delay is ignored, so the pin that just failed cannot be
			// unlocked.
			if (resetting)
            {
				return;
            }
			pins[pinIndex].CheckIfCanUnlock();
			if (pins[pinIndex].isUnlocked)
            {
				sfx.PlayOneShot(unlockClip);
				// With four pins, clearing pinIndex 3 calls Victory instead of advancing.
				if ((pinIndex + 1) >= maxPins)
				{
					Victory();
				}
				else
				{
					pinIndex += 1;
					switchingPin = true;
					switchPinTimer = 0;
					bobbyXPos -= 0.02f;
				}
			}
        }

		// The tilt is normalised to 0–1; for example, rotY 153 gives (153 − 149) / 8 = 0.5.
		changeScaleSpring = ((rotY - minRotY) / (maxRotY - minRotY));

		bobbyPin.transform.localPosition = Vector3.Lerp(bobbyPin.transform.localPosition, new Vector3(bobbyXPos, oriBobbyPos.y, oriBobbyPos.z), Time.deltaTime * 2.5f);
		bobbyPin.transform.localEulerAngles = new Vector3(oriBobbyPinRot.x, rotY, oriBobbyPinRot.z);
	}


	public void QuitMinigame()
    {
		// Returns control to the player before this minigame object is removed.
		player.BlockPlayerMinigame(false, false, 0.2f);
		Destroy(this.gameObject);
	}
}
