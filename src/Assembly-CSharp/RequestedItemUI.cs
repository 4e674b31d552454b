/*
 * Shows one item a request asks for, colouring its image by hasItem, and remembers where a
 * matching item was found: in a local inventory slot or as a pickup on the ground. The location
 * flags are cleared by ResetIt and decide which source GetFakePenalty and DestroyItem act on, with
 * the inventory checked first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RequestedItemUI : MonoBehaviour
{
    public ItemRequestUI main;
    public Item assignedItem;
    public TextMeshProUGUI itemName;
    public Image itemImage;
    public Color32 hasItemCol, noItemCol;
    public bool hasItem;
    public bool itemIsOnGround;
    public Pickupable itemOnGround;
    public bool itemIsInInventory;
    public int invSlot;

    public void ResetIt()
    {
        hasItem = false;
        itemIsOnGround = false;
        itemOnGround = null;
        itemIsInInventory = false;
    }

    public int GetFakePenalty()
    {
        WorldManager WM = WorldManager.Instance;
        int cost = 0;

        int costPenalty = 0;

        // Only the first entry of the slot's per-item properties and damages is checked.
        if (itemIsInInventory)
        {
            if (WM.localPlayer.inventory.itemSlots[invSlot].customPropertyPerItem[0].Contains("fake"))
            {
                costPenalty += WM.ReturnItemValueDamaged((int)WM.localPlayer.inventory.itemSlots[invSlot].assignedItem.value, WM.localPlayer.inventory.itemSlots[invSlot].damagesPerItem[0], false);
            }
        }
        else if (itemIsOnGround)
        {
            if (itemOnGround.customProperty.Contains("fake"))
            {
                costPenalty += WM.ReturnItemValueDamaged((int)itemOnGround.assignedItem.value, itemOnGround.currentDamage, false);
            }
        }

        // The penalty is half the damaged value of a fake item, using integer division, so a
        // damaged value of 75 gives 37.
        costPenalty /= 2;

        return cost + costPenalty;
    }

    public void DestroyItem()
    {
        WorldManager WM = WorldManager.Instance;

        if (itemIsInInventory)
        {
            WM.localPlayer.inventory.itemSlots[invSlot].RemoveFromSlot();
        }
        else if (itemIsOnGround)
        {
            itemOnGround.RPC_Destroy(true, true);
        }
    }

    public void Refresh()
    {
        itemName.text = assignedItem.GetItemName();

        if (hasItem)
        {
            itemImage.color = hasItemCol;
        }
        else
        {
            itemImage.color = noItemCol;
        }
    }

    private void Update()
    {
        // Once the tracked ground pickup has been destroyed, the owning request is asked to
        // refresh.
        if (itemIsOnGround && itemOnGround == null)
        {
            main.Refresh();
        }
    }
}
