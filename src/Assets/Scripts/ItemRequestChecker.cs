/*
 * Collects, through inspector buttons, three lists: the items asked for by the request UIs, the
 * items assigned to pickupables in the scene, and the requested items that no pickupable carries.
 * CheckMissingItems only reads the other two lists, so GetRequestedItems and GetItemsOnMap must
 * run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

[System.Serializable]
public class ItemRequest
{
    public Item requestedItem;
}

public class ItemRequestChecker : MonoBehaviour
{
    public List<ItemRequestUI> requests;
    public List<Item> requestedItems;
    public List<Item> itemsOnMaps;
    public List<Item> missingItems;

    void Start()
    {
        
    }

    [ProButton]
    public void GetRequestedItems()
    {
        if (requestedItems != null)
        {
            requestedItems.Clear();
        }

        foreach (ItemRequestUI listUI in requests)
        {
            foreach (ItemRequest request in listUI.requests)
            {
                // Keeps each item once, even when several requests ask for it.
                if (requestedItems.Contains(request.requestedItem) == false)
                {
                    requestedItems.Add(request.requestedItem);
                }
            }
        }
    }

    [ProButton]
    public void GetItemsOnMap()
    {
        // Passing true also finds pickupables on inactive objects.
        Pickupable[] allPickupables = Object.FindObjectsOfType<Pickupable>(true);

        foreach (Pickupable p in allPickupables)
        {
            // itemsOnMaps is not cleared here, so items from earlier calls stay in the list.
            if(p.assignedItem != null && itemsOnMaps.Contains(p.assignedItem) == false)
            {
                itemsOnMaps.Add(p.assignedItem);
            }
        }
    }

    [ProButton]
    public void CheckMissingItems()
    {
        if(missingItems != null)
        {
            missingItems.Clear();
        }

        foreach(Item i in requestedItems)
        {
            if(itemsOnMaps.Contains(i) == false)
            {
                missingItems.Add(i);
            }
        }
    }
}
