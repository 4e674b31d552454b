/*
 * Shows one lock indicator in the master lockpick UI. Check marks the current step as selected,
 * shows the left or right image for already solved steps, and the locked image for steps not yet
 * solved.
 */
using UnityEngine;
using UnityEngine.UI;

public class MasterLock : MonoBehaviour
{
	public Image lockedImg;
	public Image leftImg;
	public Image rightImg;
	public Image selectedImg;
	public MasterLockpickMinigame minigame;
	public int lockIndex;
	// Start is called before the first frame update
	void Start()
	{

	}

	public void Check()
	{
		selectedImg.enabled = (minigame.currentUnlock == lockIndex);

		// Only steps below currentUnlock are solved; their image reflects that step's answer.
		if (minigame.currentUnlock > lockIndex)
		{
			lockedImg.enabled = false;
			leftImg.enabled = (minigame.unlocks[lockIndex] == 0);
			rightImg.enabled = (minigame.unlocks[lockIndex] == 1);
		}
        else
        {
			leftImg.enabled = false;
			rightImg.enabled = false;
			lockedImg.enabled = true;
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
}
