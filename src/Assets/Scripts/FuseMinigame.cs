/*
 * Runs a fuse-pulling puzzle that unlocks or disables the object it was opened on; the player must
 * pull every fuse in the order held by the shuffled fuses list. BeginMinigame must run first,
 * because it stores the player and the target object that TakeOffFuse, Win, RefreshAlarmText and
 * Update all read. A correct pull advances currentFuseIndex, and the last one calls Win. A wrong
 * pull spends one of the target's attempts and sets a reset that Update carries out 0.65 seconds
 * later. Update also drives the timed quit through quitDelay, gamepad selection over fusesByOrder
 * and the exit buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class FuseMinigame : MonoBehaviour
{
    /// <summary>
    /// Set by BeginMinigame; Update reads its isDead and input every frame, so BeginMinigame has to
    /// run before the first Update.
    /// </summary>
    [HideInInspector]public FPP_Player player;
    /// <summary>
    /// Which of Keypad, ElectronicSafe or EmergencyPowerUnit this object carries decides the
    /// attempt counting, the alarm text and what Win triggers.
    /// </summary>
    private GameObject assignedObject;
    public Camera mainCam;

    /// <summary>
    /// Required pulling order; currentFuseIndex points at the fuse that must come out next.
    /// </summary>
    public List<Fuse> fuses;
    public int currentFuseIndex;

    /// <summary>
    /// Stays unshuffled, so d-pad stepping does not depend on the required order.
    /// </summary>
    public List<Fuse> fusesByOrder;
    private int selectedFuse;

    public GameObject alarmUI;
    public TextMeshProUGUI triesUntilAlarmTxt;

    public AudioSource sfx;
    public AudioClip pullFuseClip;
    public AudioClip badFuseClip;

    public Animation failAnim;
    public Animation winAnim;

    /// <summary>
    /// While true, TakeOffFuse ignores pulls and Update closes the minigame once quitTimer reaches
    /// 0.75 s.
    /// </summary>
    bool quitDelay;
    float quitTimer;

    /// <summary>
    /// While true, pulls are ignored until Update restores every fuse 0.65 s after a wrong pull.
    /// </summary>
    bool resetting;
    float resetTimer;

    public void TakeOffFuse(Fuse fuse)
    {
        // A fuse already out is skipped, so it counts only once per round.
        if(resetting || quitDelay || fuse.isTakenOff)
            return;

        fuse.isTakenOff = true;
        sfx.PlayOneShot(pullFuseClip);

        // With four fuses, the fourth correct pull raises currentFuseIndex from 3 to 4, which
        // equals Count and calls Win.
        if (fuse == fuses[currentFuseIndex])
        {
            currentFuseIndex++;
            if(currentFuseIndex >= fuses.Count)
            {
                Win();
            }
        }
        else
        {
            fuse.fuseLight.ActivateBlink();
            sfx.PlayOneShot(badFuseClip, 0.75f);
            resetting = true;
            resetTimer = 0f;

            // tries ends up as the attempts left after this miss; the count is read before
            // RPC_AttemptsLowerFuse lowers it, hence the minus one, so 1 left gives 0 and ends the
            // game.
            int tries = 0;

            if (assignedObject.GetComponent<Keypad>())
            {
                tries = assignedObject.GetComponent<Keypad>().attemptsLeftForFuse-1;
                assignedObject.GetComponent<Keypad>().RPC_AttemptsLowerFuse();
            }
            else if (assignedObject.GetComponent<ElectronicSafe>())
            {
                tries = assignedObject.GetComponent<ElectronicSafe>().attemptsLeftForFuse - 1;
                assignedObject.GetComponent<ElectronicSafe>().RPC_AttemptsLowerFuse();
            }
            else if (assignedObject.GetComponent<EmergencyPowerUnit>())
            {
                // Fixed at 1, so a miss here only resets the round; a target with none of the
                // three components keeps 0 and quits.
                tries = 1;
            }

            if(tries <= 0)
            {
                // Out of attempts: the pending reset is cancelled, pulled fuses stay out, and
                // Update closes the minigame 0.75 s later.
                quitDelay = true;
                resetting = false;
                quitTimer = 0f;
            }
        }
    }
    /// <summary>
    /// Every matching component is triggered, not only the first; quitDelay then blocks pulls and
    /// gives winAnim 0.75 s before Update quits.
    /// </summary>
    public void Win()
    {
        //trigger open
        if (assignedObject.GetComponent<Keypad>())
        {
            assignedObject.GetComponent<Keypad>().RPC_Unlocked(false);
        }
        if (assignedObject.GetComponent<ElectronicSafe>())
        {
            assignedObject.GetComponent<ElectronicSafe>().RPC_Unlocked();
        }
        if (assignedObject.GetComponent<EmergencyPowerUnit>())
        {
            assignedObject.GetComponent<EmergencyPowerUnit>().RPC_Disabled();
        }

        quitDelay = true;
        winAnim.Play();
    }

    public void BeginMinigame(FPP_Player playerr, GameObject obj)
    {
        // Ordering by a fresh Random.value per element shuffles the required order each time the
        // minigame opens.
        fuses = fuses.OrderBy(x => Random.value).ToList(); //randomize
        // Starts at 65 so that Update can ease the field of view back to 60.
        mainCam.fieldOfView = 65f;
        player = playerr;
        assignedObject = obj;

        RefreshAlarmText();
        selectedFuse = 0;

        if (player.WM.gameSettings.usingController)
            CheckSelectedFuse();
    }
    /// <summary>
    /// Called at start and after each reset, so the count lowered by the RPC is shown; alarmUI is
    /// hidden for any target other than Keypad or ElectronicSafe.
    /// </summary>
    public void RefreshAlarmText()
    {
        if (assignedObject.GetComponent<Keypad>())
        {
            alarmUI.SetActive(true);
            triesUntilAlarmTxt.text = "" + assignedObject.GetComponent<Keypad>().attemptsLeftForFuse;
            return;
        }
        else if (assignedObject.GetComponent<ElectronicSafe>())
        {
            alarmUI.SetActive(true);
            triesUntilAlarmTxt.text = "" + assignedObject.GetComponent<ElectronicSafe>().attemptsLeftForFuse;
            return;
        }
        alarmUI.SetActive(false);
    }


    public void QuitMinigame()
    {
        player.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(this.gameObject);
    }

    //GAMEPAD
    public void CheckSelectedFuse()
    {
        // Clearing all highlights first leaves at most one lit; a selected fuse that is already
        // pulled stays unlit.
        foreach(Fuse fs in fusesByOrder)
        {
            fs.highlight.highlighted = false;
        }

        if (!fusesByOrder[selectedFuse].isTakenOff)
            fusesByOrder[selectedFuse].highlight.highlighted = true;
    }

    public void GamePadControls()
    {
        if(!player.WM.gameSettings.usingController)
            return;
        if (quitDelay)
            return;

        if (player.rewiredPlayer.GetButtonDown("dpad right"))
        {
            // Selection wraps: right from the last index goes to 0, and left from 0 goes to Count
            // - 1.
            selectedFuse++;
            if(selectedFuse >= fusesByOrder.Count)
                selectedFuse = 0;
            CheckSelectedFuse();
        }
        if(player.rewiredPlayer.GetButtonDown("dpad left"))
        {
            selectedFuse--;
            if (selectedFuse < 0)
                selectedFuse = fusesByOrder.Count - 1;
            CheckSelectedFuse();
        }


        //use
        if (player.rewiredPlayer.GetButtonDown("Use") || player.rewiredPlayer.GetButtonDown("A Button"))//if valid, click
        {
            if (!fusesByOrder[selectedFuse].isTakenOff)
                TakeOffFuse(fusesByOrder[selectedFuse]);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Closes 5 × deltaTime of the gap each frame, roughly 8% per frame at 60 fps.
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60f, Time.deltaTime * 5f);

        if(quitDelay)
        {
            quitTimer += Time.deltaTime;
            if(quitTimer >= 0.75f)
            {
                quitDelay = false;
                quitTimer = 0f;
                QuitMinigame();
            }
        }
        if (resetting)
        {
            resetTimer += Time.deltaTime;
            if (resetTimer >= 0.65f)
            {
                // Only the reset path restores fuses; the out-of-attempts path leaves resetting
                // false, so this never runs before quitting.
                foreach (Fuse fs in fuses)
                {
                    fs.isTakenOff = false;
                }
                currentFuseIndex = 0;
                resetting = false;
                resetTimer = 0f;//reset

                RefreshAlarmText();
            }
        }


        // Death destroys the minigame without calling BlockPlayerMinigame, unlike QuitMinigame.
        if (player.isDead)
        {
            Destroy(this.gameObject);
            return;
        }

        GamePadControls();
        //esc to exit
        if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
    }
}
