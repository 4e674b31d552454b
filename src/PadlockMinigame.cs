/*
 * Runs the close-up padlock puzzle: the player sets each wheel, and the lock opens when the
 * combined digits match the padlock's code. BeginMinigame stores the player and the padlock and
 * activates the selected wheel. W and S move the selection with wrap-around. Wheels report every
 * change through RecheckIfCorrect. Half a second after the last change, Update joins every wheel's
 * number in list order and compares the result with Padlock.code. Winning unlocks the padlock over
 * the network and closes the minigame 0.75 s later.
 */
using System.Collections.Generic;
using UnityEngine;

public class PadlockMinigame : MonoBehaviour
{
    public List<PadlockNumber> padlockNrs;

    private int currentPadlockNr;

    public AudioSource sfx;

    public AudioClip clickClip;

    public AudioClip unlockClip;

    public Camera mainCam;

    private FPP_Player player;

    private Padlock padlock;

    public Animation lockAnim;

    private bool minigameActive;

    private float quitTimer;

    private bool checkIfCorrect;

    private float correctTimer;

    private void Start()
    {
        foreach (PadlockNumber padlockNr in padlockNrs)
        {
            // Each wheel needs this back-reference before it can play sounds or request a check.
            padlockNr.minigame = this;
        }
    }

    public void QuitMinigame()
    {
        player.BlockPlayerMinigame(truee: false, blockCursor: false);
        Object.Destroy(base.gameObject);
    }

    public void RecheckIfCorrect()
    {
        checkIfCorrect = true;
        correctTimer = 0f;
    }

    public void BeginMinigame(FPP_Player playerr, GameObject padlockk)
    {
        // The camera starts wide, and Update eases it back towards 60 every frame, which gives a
        // zoom-in on open.
        mainCam.fieldOfView = 75f;
        player = playerr;
        padlock = padlockk.GetComponent<Padlock>();
        ActivatePadlock();
        minigameActive = true;
    }

    public void ActivatePadlock()
    {
        foreach (PadlockNumber padlockNr in padlockNrs)
        {
            padlockNr.isActive = false;
        }
        // Only one wheel is active at a time, so A and D turn just the selected wheel.
        padlockNrs[currentPadlockNr].isActive = true;
    }

    public void Win()
    {
        minigameActive = false;
        lockAnim.Play();
        padlock.RPC_Unlocked();
        sfx.PlayOneShot(unlockClip);
    }

    public void NextLock()
    {
        currentPadlockNr++;
        if (currentPadlockNr >= padlockNrs.Count)
        {
            currentPadlockNr = 0;
        }
        ActivatePadlock();
    }

    public void PrevLock()
    {
        currentPadlockNr--;
        if (currentPadlockNr < 0)
        {
            currentPadlockNr = padlockNrs.Count - 1;
        }
        ActivatePadlock();
    }

    private void Update()
    {
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60f, Time.deltaTime * 5f);
        if (minigameActive)
        {
            if (player.isDead)
            {
                Object.Destroy(base.gameObject);
                return;
            }
            if (player.rewiredPlayer.GetButtonDown("Escape") || Input.GetKeyDown(KeyCode.Tab))
            {
                QuitMinigame();
            }
            if (padlock == null)
            {
                QuitMinigame();
                return;
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                NextLock();
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                PrevLock();
            }
        }
        else
        {
            quitTimer += Time.deltaTime;
            if (quitTimer > 0.75f)
            {
                quitTimer = 0f;
                QuitMinigame();
            }
        }
        if (!checkIfCorrect)
        {
            return;
        }
        correctTimer += Time.deltaTime;
        if (!(correctTimer >= 0.5f))
        {
            return;
        }
        correctTimer = 0f;
        checkIfCorrect = false;
        // For wheels showing 3, 1, 4, 1 the string is "3141", and it must equal the padlock's code
        // exactly, including its length.
        string text = "";
        foreach (PadlockNumber padlockNr in padlockNrs)
        {
            text += padlockNr.actualNumber.ToString();
        }
        if (text == padlock.code)
        {
            Win();
        }
    }
}
