/*
 * Drives one inventory slot's UI and keeps, for a stack of one item type, a per-unit damage value
 * and custom string in two lists that grow and shrink with amount. Index amount - 1 is the top of
 * the stack, which the damage and property accessors read and change. AssignItem resets the stack
 * to one unit, AddExtra pushes a unit, RemoveFromSlot pops one and empties the slot at zero, and
 * Update mirrors the top unit's damage into the overlay fill.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemSlot : MonoBehaviour {
    public int amount = 1;

    public PlayerInventory inventory;

    public Item assignedItem;
    public CanvasGroup canvasGroup;
    public Image itemImage;
    public Image itemDamageImage;

    public Image slotOutline;
    public Image slotBackground;

    public GameObject stackUI;
    public TextMeshProUGUI stackTxt;

    public List<float> damagesPerItem = new List<float>();
    public List<string> customPropertyPerItem = new List<string>();

    public void RefreshAmount()
    {
        // The counter shows only for stackable items when max stack exceeds one; 3 units with a
        // max of 5 read "3/5".
        if (assignedItem != null && assignedItem.canStack && inventory.player.skillManager.maxStack > 1)
        {
            stackUI.SetActive(true);
            stackTxt.text = amount + "/" + inventory.skills.maxStack;
        }
        else
        {
            stackUI.SetActive(false);
        }
    }

    public void RemoveFromSlot() {
        // Pops the newest unit's entries, the last ones AddExtra pushed; the lists must be
        // non-empty or RemoveAt(-1) throws.
        damagesPerItem.RemoveAt(damagesPerItem.Count - 1);
        customPropertyPerItem.RemoveAt(customPropertyPerItem.Count - 1);
        amount--;

        RefreshAmount();

        if (amount <= 0) {
            AssignItem(null, 0);
        }
    }

    public void AddExtra(float dmg, string customProperty) {
        amount++;
        damagesPerItem.Add(dmg);

        customPropertyPerItem.Add(customProperty);
    }

    public void AssignItem(Item item, float dmg = 0, string customProperty = "") {
        assignedItem = item;

        damagesPerItem.Clear();
        customPropertyPerItem.Clear();

        // amount is 1 even when clearing; Update's null check on assignedItem keeps it from
        // indexing the emptied lists.
        amount = 1;

        if (assignedItem != null) {
            damagesPerItem.Add(dmg);
            customPropertyPerItem.Add(customProperty);

            itemImage.enabled = true;
            itemDamageImage.enabled = true;

            itemImage.sprite = assignedItem.itemSlotIcon;
            itemDamageImage.sprite = itemImage.sprite;

            itemImage.transform.localScale = Vector3.one * assignedItem.iconSizeMulti;

            itemImage.color = assignedItem.iconColor;

            // Starting the timer at 0.5, above Update's 0.25 threshold, refreshes the damage fill
            // on the next frame.
            damageRefreshTimer = 0.5f;

            if (assignedItem.flipIconX) {
                itemImage.transform.localScale = new Vector2(-itemImage.transform.localScale.x, itemImage.transform.localScale.y);
            }

            // Copied after the optional flip so the damage overlay matches the icon's size and
            // mirroring.
            itemDamageImage.transform.localScale = itemImage.transform.localScale;
        }
        else {
            itemImage.enabled = false;
            itemDamageImage.enabled = false;

            itemImage.sprite = null;
        }

        RefreshAmount();
    }

    public void DeactivateSlot()
    {
        canvasGroup.alpha = 0.85f;

        slotOutline.color = inventory.unselectedSlotOutline;
        slotBackground.color = inventory.unselectedSlotBG;

        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(42, 42);
    }

    public void ActivateSlot()
    {
        canvasGroup.alpha = 1;

        slotOutline.color = inventory.selectedSlotOutline;
        slotBackground.color = inventory.selectedSlotBG;

        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(45, 45);
    }

    public string ReturnCurrentProperty()
    {
        return  customPropertyPerItem[amount - 1];
    }

    public void AddToCustomProperty(string s)
    {
        customPropertyPerItem[amount - 1] = customPropertyPerItem[amount - 1] + s;
    }

    public float ReturnCurrentDamage()
    {
        return damagesPerItem[amount - 1];
    }

    public void AddDamage(float dmg)
    {
        damagesPerItem[amount - 1] += dmg;
    }
    float damageRefreshTimer = 0f;
    private void Update()
    {
        damageRefreshTimer+= Time.deltaTime;
        if (damageRefreshTimer >= 0.25f) {
            damageRefreshTimer = 0f;
            // Fill is damage / 100, so a top unit with 40 damage shows a 0.4 fill.
            if (assignedItem != null && itemDamageImage.fillAmount != damagesPerItem[amount - 1] / 100f)
            {
                itemDamageImage.fillAmount = damagesPerItem[amount - 1] / 100f;
            }
        }
    }
}
