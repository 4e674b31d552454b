/*
 * Networked shop entry for one item. Its lock flag and stock count are Fusion-networked properties
 * with change callbacks, while the blocked flag stays local. Start averages the review stars and
 * greys the button out when it is locked or blocked. Each enable rewrites the name and price from
 * the store, and clicking selects this entry in the store. Drag and scroll events are forwarded to
 * MainScroll so the list still scrolls when a drag starts on a button.
 */
using Fusion;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class ShopButton : NetworkBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
    public ComputerStore store;
    public Item assignedItem;
    public TextMeshProUGUI itemNameTxt;
    public TextMeshProUGUI itemPriceTxt;
    public Image lockedImg;

    public string requiredPrefToAppear;
    public bool isBlocked;
    [Networked, OnChangedRender(nameof(DoLockStatusChange))]
    public bool isLocked { get; set; } = new NetworkBool();
    public bool skillRequired;
    public string skillID;
    public List<ItemReview> reviews;
    public float medianRating;
    [Networked, Capacity(99), OnChangedRender(nameof(DoStockChange))]
    public int amountInStock { get; set; } = 1;
    public int displayAmount = 1;
    public int maxStockAmount = 99;

    public GameObject displayPrefab;
    public Vector3 displayOffset;
    public Vector3 displayRot;
    public float displayScale = 3.42f;
    public float lightIntensity = 0.92f;

    public ScrollRect MainScroll;

    private void Start()
    {
        // medianRating ends as the arithmetic mean of the stars, so ratings of 5, 4 and 3 give 4.
        medianRating = 0;
        foreach (ItemReview rev in reviews)
        {
            medianRating += rev.stars;
        }

        medianRating /= reviews.Count;

        SetDisabled(isLocked || isBlocked);
    }

    private void OnEnable()
    {
        CheckPrice();
    }

    /// <summary>
    /// This only records the flag; the button's look changes through SetDisabled, which Start calls
    /// with isLocked or isBlocked.
    /// </summary>
    public void BlockFromUse(bool tru)
    {
        isBlocked = tru;
    }

    public void SetDisabled(bool tru)
    {
        if (tru)
        {
            gameObject.GetComponent<Button>().interactable = false;
            lockedImg.enabled = true;
            itemPriceTxt.enabled = false;
        }
        else
        {
            gameObject.GetComponent<Button>().interactable = true;
            lockedImg.enabled = false;
            itemPriceTxt.enabled = true;
        }
    }

    public void Clicky()
    {
        store.SelectItem(this);
    }

    public void CheckPrice()
    {
        itemNameTxt.text = assignedItem.GetItemName();
        // A bundle of more than one shows its count after the name, as in " (x5)".
        if (displayAmount > 1)
        {
            itemNameTxt.text += " (x" + displayAmount.ToString() + ")";
        }
        // The price comes from the store's ReturnItemValue rather than straight from the item.
        itemPriceTxt.text = "₡" + store.ReturnItemValue(assignedItem).ToString();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        MainScroll.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        MainScroll.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        MainScroll.OnEndDrag(eventData);
    }

    public void OnScroll(PointerEventData data)
    {
        MainScroll.OnScroll(data);
    }
}
