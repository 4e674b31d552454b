/*
 * Runs the hotwire puzzle, where three holes must be clicked in a hidden random order.
 * BeginMinigame stores the player and target object and draws the sequence. Each click from a
 * HotwireHole plugs the next cable in and labels the hole. After the third click, Update waits
 * 0.75 seconds and then calls Victory, which hacks the car ignition and later drives it, or
 * Failure, which resets the board. The checkVictory, resetting and quitDelay flags act as
 * exclusive phases that block input; the holes read them too.
 */
using System.Collections.Generic;
using UnityEngine;

public class HotwireMinigame : MonoBehaviour
{
    public Canvas canvas;
    FPP_Player player;
    GameObject objOfInterest;
    public Transform objHolder;
    public float rotationSpeed = 2f;
    Quaternion targetRotation;

    public List<HotwireHole> holes;
    /// <summary>
    /// Holes clicked in this attempt, in click order; its count is also the index of the next cable
    /// to use.
    /// </summary>
    public List<HotwireHole> clickedHoles;
    /// <summary>
    /// The hidden sequence of three distinct holes drawn by RandomizeHoles.
    /// </summary>
    public List<HotwireHole> randomHoles;
    public List<HotwireCable> cables;
    public AudioSource sfx;

    public AudioClip goodClick;
    public AudioClip badClick;
    public AudioClip winClip;
    public AudioClip failClip;

    public Animation failAnimUI;
    public Animation winAnimUI;

    public bool checkVictory;
    float checkVictoryTimer;

    public bool resetting;
    float resetTimer;

    public bool quitDelay;
    float quitTimer;

    GameSettings gameSettings;

    public void BeginMinigame(FPP_Player playerr, GameObject objOfInterestt)
    {
        targetRotation = objHolder.rotation;
        player = playerr;
        objOfInterest = objOfInterestt;
        gameSettings = GameSettings.Instance;
        // gameSettings must be assigned first, because SelectHoleGamepad reads it. With mouse
        // input this call does nothing.
        SelectHoleGamepad(holes[0]);

        RandomizeHoles();
    }

    public void QuitMinigame(float interactDelay = 0.2f)
    {
        player.BlockPlayerMinigame(false, false, interactDelay);
        Destroy(gameObject);
    }

    HotwireHole currentHole;
    /// <summary>
    /// Gamepad only: clears hover on every hole and marks one, so exactly one highlights;
    /// currentHole is what GamepadControls navigates from and clicks.
    /// </summary>
    public void SelectHoleGamepad(HotwireHole hole)
    {
        if (gameSettings.usingController == true)
        {
            foreach (var value in holes)
            {
                value.mouseOver = false;
            }

            hole.mouseOver = true;
            currentHole = hole;
        }
    }

    public void RandomizeHoles()
    {
        randomHoles.Clear();

        if (holes.Count < 3)
        {
            Debug.LogWarning("Not enough holes to randomize.");
            return;
        }

        List<HotwireHole> availableHoles = new List<HotwireHole>(holes);

        // Drawing without replacement from a copy keeps the picks distinct. With 8 holes, the
        // first pick comes from 8, the next from 7 and the last from 6.
        for (int i = 0; i < 3; i++)
        {
            int randomIndex = Random.Range(0, availableHoles.Count);
            HotwireHole selectedHole = availableHoles[randomIndex];
            randomHoles.Add(selectedHole);
            availableHoles.RemoveAt(randomIndex);
        }
    }

    /// <summary>
    /// Clears the attempt but keeps the same hidden sequence and any index text already shown, so
    /// revealed numbers carry into the next try; the reset pause then runs in Update.
    /// </summary>
    public void ResetMinigame()
    {
        clickedHoles.Clear();

        foreach (var value in holes)
        {
            value.usedUp = false;
        }

        foreach (var cable in cables)
        {
            cable.UnassignHole();
        }

        resetting = true;
        resetTimer = 0f;
    }

    public void ClickOnHole(HotwireHole hole)
    {
        // Assign the cable to the clicked hole
        cables[clickedHoles.Count].AssignHole(hole);
        // The cable was chosen by the click count before this click, so the first click uses
        // cables[0]. Marking the hole used stops it being clicked again this attempt.
        hole.usedUp = true;

        // Add the hole to the clicked list
        clickedHoles.Add(hole);

        // Check if it matches the correct sequence
        if (clickedHoles[clickedHoles.Count - 1] == randomHoles[clickedHoles.Count - 1])
        {
            // Correct click
            sfx.PlayOneShot(goodClick);

            // Show the hole's index revealing the correct pattern
            clickedHoles[clickedHoles.Count - 1].indexTxt.text = clickedHoles.Count.ToString();
            clickedHoles[clickedHoles.Count - 1].indexTxt.color = Color.white; // Correct style
            // This flag stops a confirmed number being overwritten with X or ? on a later
            // wrong-position click after a reset.
            clickedHoles[clickedHoles.Count - 1].shownCorrectNumber = true;
        }
        else
        {
            // Incorrect click
            sfx.PlayOneShot(badClick);

            if (clickedHoles[clickedHoles.Count - 1].shownCorrectNumber == false)
            {
                // A hole absent from the sequence gets a red X, and one in the sequence at another
                // position gets a cyan question mark. Example: with sequence A, B, C, a first
                // click on B shows ?.
                if (randomHoles.Contains(clickedHoles[clickedHoles.Count - 1]) == false)
                {
                    clickedHoles[clickedHoles.Count - 1].indexTxt.text = "X";
                    clickedHoles[clickedHoles.Count - 1].indexTxt.color = Color.red; // Incorrect style
                }
                else
                {
                    clickedHoles[clickedHoles.Count - 1].indexTxt.text = "?";
                    clickedHoles[clickedHoles.Count - 1].indexTxt.color = Color.cyan;
                }
            }
        }

        // Victory or reset conditions
        if (clickedHoles.Count >= 3)
        {
            // Three clicks end the attempt whether or not they were right; checkVictory blocks
            // further clicks through canUse and starts the delayed check in Update.
            checkVictory = true;
            checkVictoryTimer = 0f;
        }
    }

    public void Failure()
    {
        sfx.PlayOneShot(failClip, 0.35f);
        failAnimUI.Stop();
        failAnimUI.Play();
        ResetMinigame();
    }

    public void Victory()
    {
        winAnimUI.Stop();
        winAnimUI.Play();

        // The target object must carry a CarTrigger, whose car script receives the ignition RPC.
        objOfInterest.GetComponent<CarTrigger>().carScript.RPC_HackIgnition();
        sfx.PlayOneShot(winClip, 0.5f);
        quitDelay = true;
    }

    public void DriveCarAfterVictory()
    {
        objOfInterest.GetComponent<CarTrigger>().RequestToDrive();
    }

    public void GamepadControls()
    {
        if (gameSettings.usingController == true)
        {
            if (player.rewiredPlayer.GetButtonDown("dpad up"))
            {
                if (currentHole.holeUp != null)
                    SelectHoleGamepad(currentHole.holeUp);
            }

            if (player.rewiredPlayer.GetButtonDown("dpad down"))
            {
                if (currentHole.holeDown != null)
                    SelectHoleGamepad(currentHole.holeDown);
            }

            if (player.rewiredPlayer.GetButtonDown("dpad left"))
            {
                if (currentHole.holeToLeft != null)
                    SelectHoleGamepad(currentHole.holeToLeft);
            }

            if (player.rewiredPlayer.GetButtonDown("dpad right"))
            {
                if (currentHole.holeToRight != null)
                    SelectHoleGamepad(currentHole.holeToRight);
            }

            if (player.rewiredPlayer.GetButtonDown("A Button"))
            {
                currentHole.ClickOnHole();
            }
        }
    }

    void Update()
    {
        // Phases are checked in order and each returns, so only one runs per frame, and navigation
        // and quit input are read only when no phase is active.
        if (player.isDead == true)
        {
            Destroy(gameObject);
            return;
        }

        if (player.rewiredPlayer.GetButtonDown("Reset hotwire") && resetting == false && checkVictory == false && quitDelay == false)
        {
            ResetMinigame();
            return;
        }

        if (quitDelay == true)
        {
            quitTimer += Time.deltaTime;

            if (quitTimer >= 0.75f)
            {
                quitDelay = false;
                quitTimer = 0f;
                QuitMinigame(0f);
                DriveCarAfterVictory();
            }
            return;
        }

        if (resetting == true)
        {
            resetTimer += Time.deltaTime;
            if (resetTimer >= 0.75f)
            {
                resetTimer =0f;
                resetting = false;
                SelectHoleGamepad(holes[0]);
            }
            return;
        }

        if (checkVictory == true)
        {
            checkVictoryTimer += Time.deltaTime;

            if (checkVictoryTimer >= 0.75f)
            {
                checkVictoryTimer = 0f;
                checkVictory = false;

                bool goodToGo = true;

                // Compares click i with sequence entry i; there are three clicks here because the
                // check only starts after the third.
                for (int i = 0; i < clickedHoles.Count; i++)
                {
                    if (clickedHoles[i] != randomHoles[i])
                    {
                        goodToGo = false;
                    }
                }

                if (goodToGo == true)
                {
                    Victory();
                }
                else
                {
                    Failure();
                }
            }
            return;
        }

        GamepadControls();

        // Quitting from idle uses a 0.2-second interaction delay, while quitting after a win uses
        // none.
        if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame(0.2f);
        }
    }
}
