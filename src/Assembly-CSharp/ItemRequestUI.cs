using System.Collections.Generic;
using UnityEngine;

public class ItemRequestUI : MonoBehaviour
{
    public string pref;
    public List<ItemRequest> requests;
    public bool rewardIsMoneyAndXP;
    public int quotaCashReward;
    [HideInInspector]
    public bool isCompleted;

    public void Refresh()
    {
        PlayerInventory inventory = WorldManager.Instance.localPlayer.inventory;
        int[] takenFromSlots = new int[inventory.itemSlots.Count];
        List<Pickupable> takenFromGround = new List<Pickupable>();
        Pickupable[] onGround = FindObjectsOfType<Pickupable>();
        RequestedItemUI[] rows = GetComponentsInChildren<RequestedItemUI>(true);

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
                if (row.hasItem) break;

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
}
