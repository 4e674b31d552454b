/*
 * Runs a click-to-uncover puzzle for one player. BeginMinigame clones nine buttons and marks three
 * random ones as jewels. Uncovering all three calls Victory, which tags every item in the player's
 * current inventory slot as verified and then quits after one second. Uncovering a non-jewel
 * starts a short reset that flips the clicked buttons back and zeroes the count. Update runs both
 * delays, quits on escape-style input and destroys the puzzle if the player dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class JewelryMinigame : MonoBehaviour
{
    FPP_Player player;

    public AudioSource sfx;
    public AudioClip clickClip;
    public AudioClip winClip;

    public Animation failAnimUI;
    public Animation winAnimUI;

    public JewelClickable button;

    public List<JewelClickable> buttonList;

    public int goodClicks = 0;

    bool resetting = false;
    float resetTimer;

    bool quitDelay = false;
    float quitTimer = 0;

    public void BeginMinigame(FPP_Player playerr)
    {
        player = playerr;

        SpawnButtons();

        UICursorManager.Instance.ActivateUICursor();
    }

    public void SpawnButtons()
    {
        // Clones are added under the template's parent, and the template itself is not added to
        // the list.
        for (int i = 0; i < 9; i++)
        {
            JewelClickable newbutton = Instantiate(button,button.transform.parent);
            newbutton.transform.localScale = Vector3.one;
            buttonList.Add(newbutton);
            newbutton.gameObject.SetActive(true);
        }

        List<JewelClickable> translatedButtons = Pick3Unique(buttonList);

        foreach (JewelClickable but in translatedButtons)
        {
            but.SetAsJewel();
        }
    }


    /// <summary>
    /// Fisher–Yates shuffle: each slot swaps with a random index from itself to the end, because
    /// the integer Random.Range excludes its upper bound.
    /// </summary>
    private void Shuffle<T>(List<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            int rand = Random.Range(i, list.Count);
            (list[i], list[rand]) = (list[rand], list[i]);
        }
    }

    private List<JewelClickable> Pick3Unique(List<JewelClickable> src)
    {
        // Shuffles a copy, so buttonList keeps its order on screen.
        List<JewelClickable> buttonListClone = new(src);
        Shuffle(buttonListClone);
        // With fewer than three buttons, all of them are returned.
        int count = Mathf.Min(3, buttonListClone.Count);
        return buttonListClone.GetRange(0, count);
    }



    public void QuitMinigame()
    {
        player.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(gameObject);
    }


    public void ClickedButton(JewelClickable button)
    {
        // Ignores clicks during the victory wait, during a reset, on an already uncovered button,
        // and while a button is still animating.
        if (quitDelay) return;
        if (resetting) return;
        if (button.isClicked) return;
        if (button.anim.isPlaying) return;

        button.isClicked = true;
        button.anim.Stop();
        button.anim.Play("jewelUncover");
        sfx.PlayOneShot(clickClip,0.75f);

        if (button.isJewel)
        {
            goodClicks += 1;
            if(goodClicks >= 3)
            {
                Victory();
            }
        }
        else
            ResetMinigame();
    }

    public void Victory()
    {
        // If any active bonus has fixJewelryOnInspect, the damage of each item in the slot is
        // halved below, for example 0.4 to 0.2.
        bool hasFixJewelrySkillActive = false;
        foreach(BonusPenalty bonus in WorldManager.Instance.bonusManager.allBonuses)
        {
            if (bonus.isActive && bonus.fixJewelryOnInspect)
            {
                hasFixJewelrySkillActive = true;
                break;
            }
        }

        //add verified and damages reduction to each item
        for (int i = 0; i < player.inventory.itemSlots[player.inventory.currentItemIndex].customPropertyPerItem.Count; i++)
        {
            string customProperty = player.inventory.itemSlots[player.inventory.currentItemIndex].customPropertyPerItem[i];

            // The Contains test stops "verified" from being appended twice when an item is
            // inspected again.
            if (!customProperty.Contains("verified"))
            {
                customProperty += "verified";
            }

            player.inventory.itemSlots[player.inventory.currentItemIndex].customPropertyPerItem[i] = customProperty;

            //Skill
            if (hasFixJewelrySkillActive)
                player.inventory.itemSlots[player.inventory.currentItemIndex].damagesPerItem[i] *= 0.5f;
        }

        WorldManager.Instance.inspectedJewelry += 1;

        player.inventory.ActivateCurrentSlot();

        sfx.PlayOneShot(winClip,0.5f);

        SteamAchievementManager.UnlockAchievement("JEWELER");

        winAnimUI.Play();

        quitDelay = true;
    }

    public void ResetMinigame()
    {
        resetting = true;
        resetTimer = 0.35f;
        goodClicks = 0;
    }

    private void Update()
    {
        if (player.isDead)
        {
            Destroy(gameObject);
            return;
        }

        // Returns early, so input and reset handling are skipped during the one-second victory
        // wait.
        if (quitDelay)
        {
            quitTimer += Time.deltaTime;
            if (quitTimer >= 1)
            {
                quitDelay = false;
                quitTimer = 0; 

                QuitMinigame();
            }
            return;
        }

        if (resetting)
        {
            resetTimer -= Time.deltaTime;

            if(resetTimer <= 0)
            {
                resetting = false;
                foreach (JewelClickable boto in buttonList)
                {
                    if(boto.isClicked)
                    {
                        // Only uncovered buttons play the reset animation; covered ones are left
                        // as they are.
                        boto.isClicked = false;
                        boto.anim.Stop();
                        boto.anim.Play("jewelReset");
                    }
                }
            }
            return;
        }

        // Quitting this way keeps items unverified, because Victory never ran.
        if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
    }

}
