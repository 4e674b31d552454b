/*
 * Matches each requested item against the local player's inventory slots and the pickupables lying
 * in the world, then on delivery consumes the items and pays a reward. Refresh pairs row i with
 * request i and lets each row claim at most one unit, first from an inventory slot that has units
 * left, then from an unclaimed ground item. CompleteRequest runs Refresh again and stops if any
 * row lacks its item. Otherwise it destroys the items, charges the summed fake penalty, grants
 * money and XP or spawns the reward item, and saves the completion under pref in the ES3 cache.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemRequestUI : MonoBehaviour
{
    public string pref;
    public List<ItemRequest> requests;
    public bool rewardIsMoneyAndXP;
    public int quotaCashReward;
    public int xpReward;
    public Item rewardItem;
    [HideInInspector]
    public bool isCompleted;

    public void Refresh()
    {
        PlayerInventory inventory = WorldManager.Instance.localPlayer.inventory;
        // Counts the units claimed from each slot during this pass. A slot holding 3 of an item
        // can satisfy three rows asking for it, and a fourth row falls through to the ground
        // search.
        int[] takenFromSlots = new int[inventory.itemSlots.Count];
        List<Pickupable> takenFromGround = new List<Pickupable>();
        Pickupable[] onGround = FindObjectsOfType<Pickupable>();
        RequestedItemUI[] rows = GetComponentsInChildren<RequestedItemUI>(true);

        // Rows pair with requests by index, and any extra entries in the longer list are left as
        // they were.
        for (int i = 0; i < rows.Length && i < requests.Count; i++)
        {
            RequestedItemUI row = rows[i];
            row.main = this;
            row.assignedItem = requests[i].requestedItem;
            row.ResetIt();

            for (int s = 0; s < inventory.itemSlots.Count && !row.hasItem; s++)
            {
                ItemSlot slot = inventory.itemSlots[s];
                if (slot.assignedItem == row.assignedItem && takenFromSlots[s] < slot.amount)
                {
                    takenFromSlots[s]++;
                    row.hasItem = true;
                    row.itemIsInInventory = true;
                    row.invSlot = s;
                }
            }

            foreach (Pickupable p in onGround)
            {
                // A row already matched from the inventory skips the ground search, so the
                // inventory is preferred.
                if (row.hasItem) break;

                // takenFromGround stops one ground pickupable from counting for two rows.
                if (p.assignedItem == row.assignedItem && !takenFromGround.Contains(p))
                {
                    takenFromGround.Add(p);
                    row.hasItem = true;
                    row.itemIsOnGround = true;
                    row.itemOnGround = p;
                }
            }

            row.Refresh();
        }
    }

    // The list's deliver button: once every requested item is here, they are handed over for the reward.
    public void CompleteRequest()
    {
        if (isCompleted) return;
        // Refreshing first means the check below sees up-to-date hasItem flags.
        Refresh();
        RequestedItemUI[] rows = GetComponentsInChildren<RequestedItemUI>(true);
        foreach (RequestedItemUI row in rows)
        {
            // One missing item stops delivery before anything is destroyed or rewarded.
            if (!row.hasItem) return;
        }

        WorldManager WM = WorldManager.Instance;
        RequestPage page = GetComponentInParent<RequestPage>();
        int penalty = 0;
        foreach (RequestedItemUI row in rows)
        {
            penalty += row.GetFakePenalty();
            row.DestroyItem();
        }
        if (penalty > 0) WM.RPC_FakeJewelryPenalty(penalty);

        if (rewardIsMoneyAndXP)
        {
            // Quota value is the list's reward scaled by the secured multiplier, for example 200 ×
            // 1.5 = 300.
            int amount = Mathf.RoundToInt(quotaCashReward * WM.requestsValueMultiSecured);
            float creditMulti = 0;
            foreach (BonusPenalty bonus in WM.bonusManager.allBonuses)
            {
                // The credit multipliers of all active bonuses add up. With 0.1 and 0.25 the total
                // is 0.35, so a quota value of 300 also pays 105 money.
                if (bonus.isActive) creditMulti += bonus.creditGainForJobsAndItemRequests;
            }
            WM.quotaManager.RPC_AddValue(amount);
            if (creditMulti > 0) WM.RPC_AddMoney(Mathf.RoundToInt(amount * creditMulti));
            WM.RPC_AddXP(xpReward);
            WM.localPlayer.sfxSource.PlayOneShot(page.cashClip, 0.5f);
        }
        else
        {
            WM.Runner.Spawn(rewardItem.itemDropPrefab, page.itemSpawnPos.position, page.itemSpawnPos.rotation);
        }

        // After this, the guard at the top turns away any later delivery of this list.
        isCompleted = true;
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
        ES3.Save(pref, 1, settings);
        ES3.Save("CanResetRequests", true, settings);
        WM.itemListsCompleted++;
        WM.CheckAchievements();
        page.RefreshCategoryButtons();
        page.RefreshBalance();
    }
}
