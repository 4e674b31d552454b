/*
 * Runs the in-game computer store: the player selects an item, adds it to a cart, checks out, and
 * the order is delivered by drone. CheckStuff is the central refresh. It recomputes the bonus
 * price multiplier and the cart total, then updates every price label, button and stock readout.
 * It ends by rebuilding the checkout rows through CheckoutCheck. Cart edits, item selection and
 * changes to the player's shared money all route through CheckStuff. CompleteOrder spends the
 * money, reduces shared stock through Computer RPCs, and clears the cart. Stock counts per shop
 * button are kept in the Easy Save cache under the item name.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UI.ThreeDimensional;
using UnityEngine;
using UnityEngine.UI;

public class ComputerStore : MonoBehaviour
{
    [Header("Core Data")]
    public List<Item> itemsInCart;
    /// <summary>
    /// Total the cart costs after the bonus multiplier, plus 20 when fast delivery is on; rebuilt
    /// from scratch on each CheckStuff.
    /// </summary>
    public int cartValue;
    [HideInInspector]
    public FPP_Player player;
    /// <summary>
    /// Last shared-money value CheckStuff saw; Update compares it with the live value to notice
    /// balance changes.
    /// </summary>
    int currentMoneyVal;

    [Header("UI Elements")]
    public Color32 badCartColor;
    public TextMeshProUGUI cartAmountTxt;
    public TextMeshProUGUI balanceTxt;

    public GameObject addToCartButton;
    public GameObject checkOutButton;
    public GameObject orderButton;
    public GameObject outOfStockInfo;

    public GameObject mainPage;
    public GameObject checkoutPage;
    public GameObject thanksOrderPage;

    [Header("Audio")]
    public AudioSource sfxSource;
    public AudioClip buyClip;

    [Header("Delivery")]
    public bool freeFastDelivery;
    public Toggle fastDeliveryToggle;
    /// <summary>
    /// Found by the "DroneDelivery" tag in Start, so a tagged object with DroneDeliverySystem must
    /// exist before an order is placed.
    /// </summary>
    DroneDeliverySystem droneDelivery;

    [Header("Item Info Page")]
    public GameObject itemInfo;
    public TextMeshProUGUI itemNameTxt;
    public TextMeshProUGUI itemPriceTxt;
    public TextMeshProUGUI itemInCartTxt;
    public TextMeshProUGUI inStockAmountTxt;
    public Image itemLockedImg;
    public Color32 goodPriceCol;
    public Color32 badPriceCol;
    public UIObject3D uiObjectDisplay;
    /// <summary>
    /// The shop button whose item is shown on the info page; null when nothing is selected, which
    /// skips the per-item checks in CheckStuff.
    /// </summary>
    ShopButton currentButton;
    /// <summary>
    /// Set in SelectItem when the item needs a skill the player has not learned; it blocks adding
    /// to the cart.
    /// </summary>
    bool currentItemLockedBySkill;

    public List<Image> rating;
    public TextMeshProUGUI reviewsTxt;
    /// <summary>
    /// Fraction of list price charged, lowered by active bonuses in CheckValueMultiplier.
    /// </summary>
    public float itemValueMultiplier = 1;

    public bool debugRefreshImage;

    public ScrollRect itemScrollRect;

    [Header("Checkout")]
    public TextMeshProUGUI totalCostTxt;
    public CartItemUI cartItem;
    public List<CartItemUI> spawnedCartItems;
    public RefreshLayoutUI checkoutRefreshLayout;

    [Header("Shop Management")]
    public List<ShopButton> shopButtons;

    /// <summary>
    /// True while the item list scrolls fast, so SelectItem ignores taps that were meant as drags.
    /// </summary>
    bool blockerActive;
    GameObject[] pickupablesOnScene;

    private void Start()
    {
        droneDelivery = GameObject.FindGameObjectWithTag("DroneDelivery").GetComponent<DroneDeliverySystem>();
    }

    private void OnEnable()
    {
        // Every time the store opens it starts on the main page with an empty cart.
        mainPage.SetActive(true);
        checkoutPage.SetActive(false);
        thanksOrderPage.SetActive(false);

        ClearCart();
    }

    private void OnDisable()
    {
        UnselectItem();
    }

    public int ReturnItemValue(Item item)
    {
        // Prices are rounded per item, e.g. value 47 at multiplier 0.9 gives 42.3, charged as 42.
        int itemValue = Mathf.RoundToInt((float)item.value * itemValueMultiplier);

        return itemValue;
    }

    private void Update()
    {
        //PREVENTING UI MIS-CLICKS
        if (!blockerActive && Mathf.Abs(itemScrollRect.velocity.y) > 40)
        {
            // The threshold is 40 units of vertical scroll velocity in either direction; the
            // blocker clears once scrolling slows to 40 or less.
            blockerActive = true;
        }
        else if (blockerActive && Mathf.Abs(itemScrollRect.velocity.y) <= 40)
        {
            blockerActive = false;
        }

        if (currentButton != null && debugRefreshImage)
        {
            // With debugRefreshImage on, the preview's display settings are copied from the
            // selected button every frame, so changes to them show live.
            uiObjectDisplay.ObjectPrefab = currentButton.displayPrefab.transform;
            uiObjectDisplay.TargetRotation = currentButton.displayRot;
            uiObjectDisplay.TargetOffset = currentButton.displayOffset;
            uiObjectDisplay.CalculatedTargetScaleOverride = currentButton.displayScale;
        }

        // A balance change made elsewhere, such as money earned or spent by another player,
        // triggers a full refresh so affordability colors stay correct.
        if (currentMoneyVal != player.WM.sharedMoney)
        {
            CheckStuff();
        }
    }

    public int GetAmountOfItemInCart(Item item)
    {
        int amountOfItem = 0;

        foreach (Item checkedItem in itemsInCart)
        {
            if (checkedItem == item)
            {
                amountOfItem += 1;
            }
        }

        return amountOfItem;
    }

    public void CheckValueMultiplier()
    {
        // Starts at full price and subtracts each active bonus's reduction, e.g. active bonuses of
        // 0.1 and 0.15 give a multiplier of 0.75.
        float currentPriceModifier = 1;

        foreach (var item in player.WM.bonusManager.allBonuses)
        {
            if (item.isActive)
            {
                currentPriceModifier -= item.storePricesReduce;

                if (item.freeFastDelivery)
                {
                    freeFastDelivery = true;
                }
            }
        }

        itemValueMultiplier = currentPriceModifier;
    }

    public void CheckStuff()
    {
        if(player == null)
        {
            // Resolved lazily because the local player may not exist yet when the store first
            // enables and clears its cart.
            player = WorldManager.Instance.localPlayer;
        }

        // Must run before the cart is summed so the total uses the current discount.
        CheckValueMultiplier();

        //CHECK FAST DELIVERY TOGGLE
        if (freeFastDelivery || player.WM.alwaysFastDelivery)
        {
            // When fast delivery is free, the toggle is forced off and hidden, so the 20 surcharge
            // below is never added.
            fastDeliveryToggle.isOn = false;
            fastDeliveryToggle.gameObject.SetActive(false);
        }
        else
        {
            fastDeliveryToggle.gameObject.SetActive(true);
        }

        currentMoneyVal = player.WM.sharedMoney;
        ////RECALCULATE CART VALUE
        cartValue = 0;

        foreach (Item item in itemsInCart)
        {
            cartValue += ReturnItemValue(item);
        }

        // Each shop button re-evaluates its own price display, using the multiplier computed
        // above.
        foreach (ShopButton shopButton in GetComponentsInChildren<ShopButton>())
        {
            shopButton.CheckPrice();
        }

        if (fastDeliveryToggle.isOn)
        {
            cartValue += 20;
        }


        //SET AMOUNT OF CART ITEMS TEXT
        Color32 textColor = new Color32(255, 255, 255, 255);

        if (cartValue > player.WM.sharedMoney)
        {
            textColor = badCartColor;
        }

        cartAmountTxt.text = "(₡" + cartValue.ToString() + ")";

        //SET BALANCE TEXT
        balanceTxt.text = "₡" + player.WM.sharedMoney.ToString();

        //SHOW CHECKOUT IF CART HAS ITEMS
        if (itemsInCart.Count > 0)
        {
            checkOutButton.SetActive(true);
        }
        else
        {
            checkOutButton.SetActive(false);
        }

        //CHECK ITEM IN CART TXT
        if (currentButton != null)
        {
            int itemCount = 0;

            foreach (Item checkedItem in itemsInCart)
            {
                if(checkedItem == currentButton.assignedItem)
                {
                    itemCount++;
                }
            }

            itemInCartTxt.text = itemCount.ToString();
        }

        bool outOfStock = false;

        //CHECK IF OUT OF STOCK
        if (currentButton != null)
        {
            int amountOfItemInCart = GetAmountOfItemInCart(currentButton.assignedItem);
            // Stock left is shop stock minus units already in the cart, e.g. 5 in stock with 2 in
            // the cart shows 3, and 0 marks the item out of stock.
            int itemLeftOnStock = currentButton.amountInStock - amountOfItemInCart;
            inStockAmountTxt.text = itemLeftOnStock.ToString();

            if (itemLeftOnStock <= 0)
            {
                outOfStock = true;
            }
        }

        //SET ITEM PRICE TXT
        float itemValue = 0;

        if (currentButton != null)
        {
            itemValue = currentButton.assignedItem.value;
            // This price is not rounded, unlike ReturnItemValue, so the comparisons below use the
            // raw discounted value.
            itemValue *= itemValueMultiplier;
        }

        // Add to cart is hidden if the cart already costs more than the balance, or if the item
        // alone or cart plus item would exceed it. It is also hidden for demo-locked, skill-locked
        // or out-of-stock items. E.g. cart 100, balance 150, item 60 gives 160 > 150, so the
        // button hides.
        if (cartValue > player.WM.sharedMoney || (currentButton != null && itemValue > player.WM.sharedMoney) || (currentButton != null &&
            cartValue + itemValue > player.WM.sharedMoney) || (currentButton != null && currentButton.assignedItem.unavailableInDemo) || currentItemLockedBySkill || outOfStock)
        {
            itemPriceTxt.color = badPriceCol;
            addToCartButton.SetActive(false);
        }
        else
        {
            addToCartButton.SetActive(true);
            itemPriceTxt.color = goodPriceCol;
        }

        //SET OUT OF STOCK INFO
        outOfStockInfo.SetActive(outOfStock);

        //SET ORDER BUTTON
        if (cartValue > player.WM.sharedMoney)
        {
            orderButton.SetActive(false);
        }
        else
        {
            orderButton.SetActive(true);
        }

        itemInfo.GetComponent<RefreshLayoutUI>().Refresh();

        CheckoutCheck();
    }

    public void CompleteOrder()
    {
        //CHECK IF DRONE ALREADY IN USE
        Pinboard pinboard = Pinboard.Instance.gameObject.GetComponent<Pinboard>();

        // Orders are refused while the drone is leaving or returning on cooldown, or while the
        // return-home timer runs, and the cart is kept.
        if(pinboard.cooldownToStart || pinboard.cooldownToReturn || player.WM.returnHomeInTime)
        {
            player.ShowMessage(LocalizationManager.GetTranslation("cant order now"), 3.5f, "normal", false);
            return;
        }


        checkoutPage.SetActive(false);
        thanksOrderPage.SetActive(true);
        sfxSource.PlayOneShot(buyClip, 0.4f);

        ////SPAWN ITEMS VIA DRONE

        List<GameObject> prefabsToDrop = new List<GameObject>();

        foreach (Item item in itemsInCart)
        {
            if (item.itemDropPrefab != null)
            {
                prefabsToDrop.Add(item.itemDropPrefab);
            }

            // An empty string means the item grants no achievement.
            if(item.achievementOnPurchase != "")
            {
                SteamAchievementManager.UnlockAchievement(item.achievementOnPurchase);
            }
        }

        // Only items with a drop prefab are sent; the fast flag is read from the toggle before
        // ClearCart resets it.
        droneDelivery.SpawnDrone(fastDeliveryToggle.isOn, prefabsToDrop.ToArray());

        // The charge is the total from the last CheckStuff, including any fast-delivery surcharge,
        // and is applied as a negative amount.
        player.WM.RPC_AddMoney(-cartValue);

        //HANDLE AMOUNT OF ITEMS
        foreach (ShopButton button in shopButtons)
        {
            int amountOfItemInCart = GetAmountOfItemInCart(button.assignedItem);

            if(amountOfItemInCart > 0)
            {
                // Stock is set to the absolute new value, e.g. 5 in stock with 2 bought becomes 3,
                // and only for items that were bought.
                Computer.Instance.RPC_SetAmountOfStock(button.assignedItem.itemName, button.amountInStock - amountOfItemInCart);
            }
         }

        // Must come last: the cart contents and cartValue are read by every step above.
        ClearCart();
    }

    public void SaveAmountOfStock()
    {
        // Uses Easy Save's in-memory cache location, keyed per item as "<itemName>_stockAmount".
        ES3Settings settings = new ES3Settings(new ES3.Location[] { ES3.Location.Cache });

        foreach (ShopButton button in shopButtons)
        {
            ES3.Save<int>(button.assignedItem.itemName + "_stockAmount", button.amountInStock, settings);
        }
    }

    public void LoadAmountOfStock()
    {
        ES3Settings settings = new ES3Settings(new ES3.Location[] { ES3.Location.Cache });

        foreach (ShopButton button in shopButtons)
        {
            // Items with no saved entry fall back to their full stock.
            button.amountInStock = ES3.Load<int>(button.assignedItem.itemName + "_stockAmount", button.maxStockAmount, settings);
        }
    }

    public void RestockItems()
    {
        foreach (ShopButton button in shopButtons)
        {
            button.amountInStock = button.maxStockAmount;
        }

        SaveAmountOfStock();
    }


    public void AddItemToCart()
    {
        itemsInCart.Add(currentButton.assignedItem);

        CheckStuff();
    }

    public void RemoveFromCart(CartItemUI cartItem)
    {
        // The row's index matches the cart list because CheckoutCheck rebuilds every row with its
        // index after each CheckStuff.
        itemsInCart.RemoveAt(cartItem.assignedItemNr);

        if(itemsInCart.Count <= 0)
        {
            // An emptied cart leaves the checkout page, since there is nothing left to order.
            checkoutPage.SetActive(false);
            mainPage.SetActive(true);
        }

        CheckStuff();
    }

    public void ClearCart()
    {
        itemsInCart.Clear();
        fastDeliveryToggle.isOn = false;

        CheckStuff();
    }

    public int CheckAmountInCart(Item item)
    {
        int amount = 0;

        for (int i = 0; i < itemsInCart.Count; i++)
        {
            if (itemsInCart[i] == item)
            {
                amount += 1;
            }
        }

        return amount;
    }

    public void SelectItem(ShopButton button)
    {
        if (blockerActive)
        {
            return;
        }

        currentButton = button;

        // Disabling and re-enabling makes the panel go through its enable cycle again even when it
        // is already showing.
        itemInfo.SetActive(false);
        itemInfo.SetActive(true);
        itemNameTxt.text = LocalizationManager.GetTranslation(button.assignedItem.itemName);

        if (button.displayAmount > 1)
        {
            itemNameTxt.text += " (x" + button.displayAmount.ToString() + ")";
        }


        float itemValue = button.assignedItem.value;
        itemValue = itemValue * itemValueMultiplier;

        currentItemLockedBySkill = false;

        if (currentButton.skillRequired)
        {
            if (!player.skillManager.CheckIfSkillLearned(currentButton.skillID))
            {
                currentItemLockedBySkill = true;
            }
        }

        itemLockedImg.gameObject.SetActive(currentButton.assignedItem.unavailableInDemo || currentItemLockedBySkill);

        if (currentButton.assignedItem.unavailableInDemo)
        {
            itemPriceTxt.text = LocalizationManager.GetTranslation("unavailable in demo");
        }
        else if (currentItemLockedBySkill)
        {
            // For a skill-locked item, the price label shows the name of the skill that is needed,
            // in quotes.
            itemPriceTxt.text = "'" + LocalizationManager.GetTranslation(player.skillManager.ReturnSkillName(currentButton.skillID)) + "'";
        }
        else
        {
            itemPriceTxt.text = "₡" + Mathf.RoundToInt(itemValue).ToString();
        }


        foreach (Image star in rating)
        {
            star.enabled = false;
        }

        // Enables the first medianRating star images after all are cleared, so a rating of 3
        // lights stars 0 to 2.
        for (int i = 0; i < currentButton.medianRating; i++)
        {
            rating[i].enabled = true;
        }

        reviewsTxt.text = "";

        if (currentButton.reviews.Count > 0)
        {
            foreach (ItemReview review in currentButton.reviews)
            {
                reviewsTxt.text += "'" + review.review + " - " + review.stars.ToString() + "<sprite=0>'" + "\n\n";
            }
        }
        else
        {
            reviewsTxt.text = LocalizationManager.GetTranslation("no reviews");
        }

        //GENERATE ITEM DISPLAY
        uiObjectDisplay.Cleanup();
        uiObjectDisplay.ObjectPrefab = button.displayPrefab.transform;
        uiObjectDisplay.TargetRotation = button.displayRot;
        uiObjectDisplay.TargetOffset = button.displayOffset;
        uiObjectDisplay.CalculatedTargetScaleOverride = button.displayScale;

        float newIntensity = button.lightIntensity;

        // Night scenes get 0.2 extra preview light so the item model stays visible.
        if (player.WM.enviro.isNight)
        {
            newIntensity += 0.2f;
        }

        uiObjectDisplay.LightIntensity = newIntensity;

        uiObjectDisplay.Render(false);
        uiObjectDisplay.GetComponent<Animation>().Play();

        // Runs last so the cart count, stock and add-button state reflect the new selection and
        // its lock state.
        CheckStuff();
    }

    public void UnselectItem()
    {
        currentButton = null;
        itemInfo.SetActive(false);
    }

    public void CheckoutCheck()
    {
         //SET TOTAL COST IN CHECKOUT
        totalCostTxt.text = LocalizationManager.GetTranslation("total") + ": ₡" + cartValue.ToString();

        // Old rows are destroyed and one new row is cloned from the cartItem template per cart
        // entry, each given its index i for RemoveFromCart.
        if (spawnedCartItems.Count > 0)
        {
            foreach (CartItemUI cartItem in spawnedCartItems)
            {
                Destroy(cartItem.gameObject);
            }

            spawnedCartItems.Clear();
        }

        for (int i = 0; i < itemsInCart.Count; i++)
        {
            CartItemUI newCartItem = Instantiate(cartItem, cartItem.transform.parent);
            newCartItem.AssignItem(i);

            spawnedCartItems.Add(newCartItem);

            newCartItem.gameObject.SetActive(true);
        }

        checkoutRefreshLayout.Refresh();
    }
}
