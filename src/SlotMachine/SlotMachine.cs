/*
 * Runs a networked slot machine with a daily use limit. Any peer calls RPC_Spin; the state
 * authority charges 50 credits, rolls the outcome and sends each MachineSlot a random sequence of
 * symbol indexes. RPC_ActivateSpin then starts every slot and sets checkWin on all peers. Update
 * polls until no slot is moving, and only the state authority reads each slot's last spriteIndexes
 * entry into a digit string, pays through RPC_Win and checks the profit achievement. Uses and
 * their day are saved to the ES3 cache and reloaded once the world is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using I2.Loc;
using TMPro;
using UnityEngine;

public class SlotMachine : NetworkBehaviour
{
    public List<MachineSlot> slots;
    public AudioSource SFX;
    public AudioClip activateClip;
    public List<AudioClip> victoryClips;

    public TextMeshProUGUI attemptsTxt;
    public TextMeshProUGUI profitTxt;

    [Networked]
    public int remainingUses { get; set; }
    [Networked]
    public int profit { get; set; }

    /// <summary>
    /// Pity bonus kept only on the state authority and never saved. Each losing roll adds one to
    /// the next roll, and a forced result resets it to zero.
    /// </summary>
    int increaseWinChance;

    int usedOnDay;

    public bool checkWin;
    float checkTimer;

    float refreshTextTimer;

    bool isReady;
    /// <summary>
    /// Starts at 0.5 in Start so the first Update already checks readiness. It is never reset, so
    /// after that the check repeats every frame until the world is ready.
    /// </summary>
    float loadTimer;

    void Start()
    {
        loadTimer = 0.5f;
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_Spin()
    {
        //take money
        WorldManager.Instance.RPC_AddMoney(-50);
        profit -= 50;

        //decrease uses
        remainingUses--;

        //save timestamp of today so it cannot be reused on the same day
        usedOnDay = WorldManager.Instance.currentDay;
        var settings = new ES3Settings(ES3.Location.Cache);
        ES3.Save("SlotMachineDay", usedOnDay, settings);
        ES3.Save("SlotMachineUses", remainingUses, settings);

        // Random.Range(0, 100) gives 0 to 99, so with no bonus a forced result has a 5% chance.
        // After ten losses the bonus is 10, so 85 to 99 qualifies, a 15% chance.
        int chance = UnityEngine.Random.Range(0, 100) + increaseWinChance;
        int forceSpinFor = -1;

        if(chance >= 95)
        {
            increaseWinChance = 0;

            //jackpot
            if(UnityEngine.Random.Range(0, 5) == 4)
            {
                forceSpinFor = 0;
            }
            else
            {
                forceSpinFor = UnityEngine.Random.Range(1, 4);
            }
        }
        else
        {
            increaseWinChance++;
        }

        foreach (MachineSlot slot in slots)
        {
            int index = slots.IndexOf(slot);

            List<int> indexes = new List<int>();
            // Later slots get longer sequences, 10, 14 and 18 entries for the first three, and
            // each entry is a symbol from 0 to 3.
            for (int i = 0; i < 10 + (index * 4); i++)
            {
                indexes.Add(UnityEngine.Random.Range(0, 4));
            }

            if(forceSpinFor >= 0)
            {
                // Only the last entry is replaced; the win check in Update reads the last entry of
                // each slot's spriteIndexes.
                indexes[indexes.Count - 1] = forceSpinFor;
            }

            slot.RPC_SetIndexes(indexes.ToArray());
        }
        RPC_ActivateSpin();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_ActivateSpin()
    {
        foreach (MachineSlot slot in slots)
        {
            slot.moving = true;
        }

        SFX.PlayOneShot(activateClip, 0.5f);
        checkWin = true;
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_Win(int credits)
    {
        SFX.PlayOneShot(victoryClips[UnityEngine.Random.Range(0, victoryClips.Count)], 0.25f);

        // The sound and message play on every peer, but money and profit change only on the state
        // authority, so the payout is applied once.
        if (WorldManager.Instance.localPlayer != null)
        {
            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("you receive") + ": ₡" + credits, 3f, "good");
        }
        //give profit
        if (HasStateAuthority)
        {
            profit += credits;
            WorldManager.Instance.RPC_AddMoney(credits);
        }
    }

    public void LoadMachine()
    {
        var settings = new ES3Settings(ES3.Location.Cache);
        usedOnDay = ES3.Load("SlotMachineDay", 0, settings);
        remainingUses = ES3.Load("SlotMachineUses", 20, settings);

        // Any saved day other than the current one resets the allowance. For example, day 3 saved
        // with 4 uses and loaded on day 4 gives 20 uses again. Missing keys load as day 0 and 20
        // uses.
        if(WorldManager.Instance.currentDay < usedOnDay || WorldManager.Instance.currentDay != usedOnDay)
        {
            usedOnDay = 0;
            remainingUses = 20;
        }

        // Makes the counter texts refresh on the next Update instead of up to a second later.
        refreshTextTimer = 1f;
    }

    void Update()
    {
        if(!isReady)
        {
            loadTimer += Time.deltaTime;
            if(loadTimer >= 0.5f)
            {
                if(WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    isReady = true;

                    //load the settings
                    if (HasStateAuthority)
                    {
                        LoadMachine();
                    }
                }
            }
            return;
        }

        refreshTextTimer += Time.deltaTime;
        if(refreshTextTimer >= 1f)
        {
            refreshTextTimer = 0;

            // Texts refresh once a second on every peer from the networked counters.
            attemptsTxt.text = LocalizationManager.GetTranslation("attempts left") + ": " + remainingUses;
            profitTxt.text = LocalizationManager.GetTranslation("profit") + ": ₡" + profit;
        }
        
        if (checkWin)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer >= 0.25f)
            {
                checkTimer = 0;

                bool allSlotsStopped = true;
                foreach (MachineSlot slot in slots)
                {
                    if (slot.moving)
                    {
                        allSlotsStopped = false;
                    }
                }

                if (allSlotsStopped)
                {
                    checkWin = false;

                    if (HasStateAuthority)
                    {
                        //check win
                        string currentSprite = "";
                        foreach (MachineSlot slot in slots)
                        {
                            // Digits are appended in slot-list order, so last entries 0, 3 and 1
                            // give "031".
                            int currentIndex = slot.spriteIndexes[slot.spriteIndexes.Count - 1];

                            currentSprite += currentIndex;
                        }
                        if (currentSprite == "000")
                        {
                            Debug.Log("777 win");
                            RPC_Win(1000);
                        }
                        if (currentSprite == "111")
                        {
                            Debug.Log("Cherry win");
                            RPC_Win(250);
                        }
                        if (currentSprite == "222")
                        {
                            Debug.Log("Bell win");
                            RPC_Win(500);
                        }
                        // Only "333" skips the partial branch. "000", "111" and "222" also reach
                        // the else, but with no 3 in them the multiplier stays 0 and nothing extra
                        // is paid.
                        if (currentSprite == "333")
                        {
                            Debug.Log("Bar full win");
                            RPC_Win(250);
                            remainingUses += 5;
                        }
                        else
                        {
                            int _7 = currentSprite.Count(c => c == '0');
                            int _cherry = currentSprite.Count(c => c == '1');
                            int _bell = currentSprite.Count(c => c == '2');
                            int _bar = currentSprite.Count(c => c == '3');

                            //give partial win
                            float multi = 0;
                            float win = 0;

                            // A partial win needs one or two 3s: one gives a multiplier of 1, two
                            // give 3. Each 1 adds 5, each 2 adds 25 and each 0 adds 50, so "301"
                            // pays 55 and "332" pays 75.
                            if (_bar == 1)
                            {
                                multi = 1;
                            }
                            else if (_bar == 2)
                            {
                                multi = 3;
                            }

                            if (multi > 0)
                            {
                                win += (_cherry * 5);
                                win += (_bell * 25);
                                win += (_7 * 50);
                                win *= multi;
                            }

                            if (win > 0)
                            {
                                RPC_Win(Mathf.RoundToInt(win));
                            }
                        }
                        // Checked after every finished spin, losing ones included, so the unlock
                        // call repeats while profit stays at 500 or above.
                        if (profit >= 500)
                        {
                            WorldManager.Instance.RPC_UnlockAchievement("SLOT_MACHINE_WIN");
                        }
                    }
                }
            }
        }
    }
}
