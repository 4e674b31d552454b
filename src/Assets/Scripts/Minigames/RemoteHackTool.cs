/*
 * Handheld tool that finds keypads and hacks one through a sequence of calibration bars. OnEnable
 * reads the held item's property string to set the range and whether advanced keypads count, then
 * FindKeypads collects tagged keypads. While idle, Update rescans once a second through
 * CheckNearbyKeypads, which shows page 1 when any are in range; the Use input then starts
 * ActivateHacking on the selected one and shows page 2. NextBar moves through the bars, and after
 * the last one Win unlocks the keypad and shows page 3; ResetBars restarts from the first bar.
 * Hacking stops when a minigame or pause starts or the keypad goes out of range.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

public class RemoteHackTool : MonoBehaviour
{
    public FPP_Player player;
    public List<GameObject> pages;
    bool hacking;
    public AudioSource sfx;
    public AudioClip errorClip, successClip, clickClip, detectionClip;
    public List<Keypad> foundKeypads, nearbyKeypads;
    public int currentKeypadIndex;
    public TextMeshProUGUI hackPromptTxt, nextPromptTxt, calibratePromptTxt, foundInfoTxt;
    public GameObject nextKeypadObj;
    public RefreshLayoutUI refreshInfoLayout;
    public string customProperty;
    public List<HackBar> bars;
    int currentBarIndex;
    public Animation failAnim;
    Keypad hackedKeypad;
    public float minDistance = 10f;
    /// <summary>
    /// Plays the click at once but leaves the step to the next bar to the Next coroutine.
    /// </summary>
    public void NextBar()
    {
        StartCoroutine(Next());
        sfx.PlayOneShot(clickClip);
    }

    public IEnumerator Next()
    {
        // The index moves only at the end of the frame, after that frame's other updates have run.
        yield return new WaitForEndOfFrame();
        currentBarIndex += 1;
        // With three bars, the third completed step makes the index 3, which equals Count and
        // leads to Win.
        if(currentBarIndex < bars.Count)
        {
            ActivateBar();
        }
        else
        {
            Win();
        }
    }

    /// <summary>
    /// Leaves exactly one bar active, the one at currentBarIndex.
    /// </summary>
    public void ActivateBar()
    {
        foreach (var b in bars)
        {
            b.isActive = false;
        }
        bars[currentBarIndex].isActive = true;
    }

    public void ResetBars()
    {
        sfx.PlayOneShot(errorClip);
        failAnim.gameObject.SetActive(true);
        // Stop before Play restarts the fail animation from its start even if it is already
        // playing.
        failAnim.Stop();
        failAnim.Play();
        currentBarIndex = 0;
        bars[0].ResetBar(1f, false);
        ActivateBar();
    }

    /// <summary>
    /// Keypads in range and still locked are added once, with the detection sound only when newly
    /// added; all others are dropped. The index goes back to 0 if the list shrank below it.
    /// </summary>
    public void CheckNearbyKeypads()
    {
        for (int i = 0; i < foundKeypads.Count; i++)
        {
            if(Vector3.Distance(transform.position, foundKeypads[i].transform.position) <= minDistance && !foundKeypads[i].isUnlocked)
            {
                if (!nearbyKeypads.Contains(foundKeypads[i]))
                {
                    nearbyKeypads.Add(foundKeypads[i]);
                    sfx.PlayOneShot(detectionClip, 0.2f);
                }
            }
            else
            {
                if(nearbyKeypads.Contains(foundKeypads[i]))
                {
                    nearbyKeypads.Remove(foundKeypads[i]);
                }
            }
        }
        if(currentKeypadIndex >= nearbyKeypads.Count)
        {
            currentKeypadIndex = 0;
        }
        if(nearbyKeypads.Count > 0)
        {
            ActivatePage(1);
            float dis = Vector3.Distance(transform.position, nearbyKeypads[currentKeypadIndex].transform.position);
            // Shows the selected keypad's name and its distance rounded to whole metres, e.g. 6.6
            // becomes 7.
            foundInfoTxt.text = LocalizationManager.GetTranslation("security keypad") + ": " + LocalizationManager.GetTranslation(nearbyKeypads[currentKeypadIndex].keypadName) + " (" + Mathf.RoundToInt(dis).ToString() + "m)";
            if(nearbyKeypads[currentKeypadIndex].emergencyPowerUnit != null)
            {
                if (nearbyKeypads[currentKeypadIndex].emergencyPowerUnit.isWorking)
                {
                    foundInfoTxt.text += "<sprite=0>";
                }
            }
            hackPromptTxt.text = DisplayKeyManager.GetAndReturnKey("Use") + ": " + LocalizationManager.GetTranslation("hack");
            nextPromptTxt.text = DisplayKeyManager.GetAndReturnKey("Next keypad") + ": " + LocalizationManager.GetTranslation("next");
            refreshInfoLayout.Refresh();
            if (nearbyKeypads.Count > 1)
            {
                nextKeypadObj.SetActive(true);
            }
            else
            {
                nextKeypadObj.SetActive(false);
            }
        }
        else
        {
            ActivatePage(0);
        }
    }

    /// <summary>
    /// Hides every page and then shows only the one at the given index.
    /// </summary>
    public void ActivatePage(int nr)
    {
        foreach(var p in pages)
        {
            p.SetActive(false);
        }
        pages[nr].SetActive(true);
    }

    void OnEnable()
    {
        customProperty = player.inventory.itemSlots[player.inventory.currentItemIndex].ReturnCurrentProperty();
        // Reset on each enable so the upgrade does not add up: 10 becomes 17.5 with
        // distanceUpgrade.
        minDistance = 10f;
        if (customProperty.Contains("distanceUpgrade"))
        {
            minDistance += 7.5f;
        }
        DisableHacking();
        nearbyKeypads.Clear();
        FindKeypads();
    }

    /// <summary>
    /// Advanced keypads are listed only when the held item's property holds advancedKeypadsUpgrade.
    /// </summary>
    public void FindKeypads()
    {
        foundKeypads.Clear();
        var allK = GameObject.FindGameObjectsWithTag("Keypad");
        foreach(var k in allK)
        {
            if (!k.GetComponent<Keypad>().isAdvancedKeypad)
            {
                foundKeypads.Add(k.GetComponent<Keypad>());
            }
            else
            {
                if(k.GetComponent<Keypad>().isAdvancedKeypad && customProperty.Contains("advancedKeypadsUpgrade"))
                {
                    foundKeypads.Add(k.GetComponent<Keypad>());
                }
            }
        }
    }
    /// <summary>
    /// Passes false for advanced keypads and true otherwise. DisableHacking sets page 0 and timer
    /// 0, so both are set again afterwards. A timer of -0.5 keeps page 3 up for 1.5 s before the
    /// next scan.
    /// </summary>
    public void Win()
    {
        bool open = !hackedKeypad.isAdvancedKeypad;
        hackedKeypad.RPC_Unlocked(open);
        sfx.PlayOneShot(successClip);
        DisableHacking();
        timer = -0.5f;
        ActivatePage(3);
        player.inventory.AddDamageToCurrentItem(5);
    }
    /// <summary>
    /// Needs at least three bars. Speeds become 30, 40 and 50 when the keypad has a working
    /// emergency power unit, and 20, 30 and 40 otherwise.
    /// </summary>
    public void ActivateHacking(Keypad pad)
    {
        hacking = true;
        hackedKeypad = pad;
        currentBarIndex = 0;
        ActivateBar();
        calibratePromptTxt.text = DisplayKeyManager.GetAndReturnKey("Use") + ": " + LocalizationManager.GetTranslation("calibrate");
        if (hackedKeypad.emergencyPowerUnit != null)
        {
            if (hackedKeypad.emergencyPowerUnit.isWorking)
            {
                bars[0].moveSpeed = 30f;
                bars[1].moveSpeed = 40f;
                bars[2].moveSpeed = 50f;
            }
            else
            {
                bars[0].moveSpeed = 20;
                bars[1].moveSpeed = 30f;
                bars[2].moveSpeed = 40f;
            }
        }
        else
        {
            bars[0].moveSpeed = 20;
            bars[1].moveSpeed = 30f;
            bars[2].moveSpeed = 40f;
        }
        ActivatePage(2);
    }

    /// <summary>
    /// Zeroing the timer delays the next scan by a full second.
    /// </summary>
    public void DisableHacking()
    {
        failAnim.gameObject.SetActive(false);
        hacking = false;
        hackedKeypad = null;
        ActivatePage(0);
        timer = 0;
    }
    float timer;
    private void Update()
    {
        if(player.minigameActive || player.characterController.pause)
        {
            if (hacking)
            {
                DisableHacking();
            }
            return;
        }
        if (hacking)
        {
            // Cancels as soon as the player is farther than minDistance from the keypad being
            // hacked.
            if (Vector3.Distance(transform.position, hackedKeypad.transform.position) > minDistance)
            {
                DisableHacking();
                return;
            }
        }
        else
        {
            timer += Time.deltaTime;
            if (timer >= 1f)
            {
                timer = 0;
                if (!hacking)
                {
                    CheckNearbyKeypads();
                }
            }
            if (player.rewiredPlayer.GetButtonDown("Use"))
            {
                // Page 1 is shown only when the last scan found keypads in range, so the selected
                // index refers to a listed keypad.
                if (pages[1].activeInHierarchy)
                {
                    ActivateHacking(nearbyKeypads[currentKeypadIndex]);
                }
            }
            if (player.rewiredPlayer.GetButtonDown("Next keypad"))
            {
                if (pages[1].activeInHierarchy)
                {
                    currentKeypadIndex += 1;
                    if (currentKeypadIndex >= nearbyKeypads.Count)
                    {
                        currentKeypadIndex = 0;
                    }
                    // Setting the timer to 1 makes next frame's check run a scan, refreshing the
                    // text for the new selection.
                    timer = 1f;
                }
            }
        }
    }
}
