/*
 * Hideout terminal UI. Start caches the WorldManager, shows the UI cursor and fills the furniture
 * bonus text, the lost tool list and the credit text; OpenPage switches pages. For storage,
 * GetHideoutItems rebuilds one button per tagged Pickupable by cloning a template,
 * SelectHideoutItem stores the choice and RetrieveItem moves it to the reward spawn.
 * CheckLostTools prices lost tools at a quarter of their value, and RefundLostTools pays that sum
 * and clears the list. ExchangeCredits turns shared money into quota, and Update closes the
 * terminal on quit input or when the local player is missing or dead.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TerminalMinigame : MonoBehaviour
{
    public List<GameObject> pages;
    public TextMeshProUGUI furnitureUpgradesTxt, lostToolsTxt, refundValueTxt;
    public Button lostToolsButton, refundButton;
    float lostToolsRefundValue;
    //storage
    public HideoutItemButton hideoutItemButton;
    public List<HideoutItemButton> hideoutItems;
    Pickupable selectedItem;
    public TextMeshProUGUI selectedItemTxt;
    float refreshTextTimer;
    public TextMeshProUGUI creditsTxt;
    public GameObject exchangeButtons, limitObj;
    public AudioSource sfx;
    public AudioClip clickClip, moneyClip;
    WorldManager WM;
    // Start is called before the first frame update
    void Start()
    {
        WM = WorldManager.Instance;
        UICursorManager.Instance.ActivateUICursor();
        ViewFurnitureUpgrades();
        CheckLostTools();
        RefreshCreditTxt();
    }


    /// <summary>
    /// A button with no item clears the selection but leaves the previous name in the text.
    /// </summary>
    public void SelectHideoutItem(HideoutItemButton button)
    {
        selectedItem = button.item;
        if(selectedItem != null)
        {
            selectedItemTxt.text = LocalizationManager.GetTranslation(selectedItem.assignedItem.itemName);
        }
    }

    public void RetrieveItem()
    {
        if (selectedItem != null)
        {
            // Moves the selected item to the object tagged RewardSpawn, through the item's RPC.
            selectedItem.RPC_SetPosition(GameObject.FindGameObjectWithTag("RewardSpawn").transform.position);
        }
    }

    public void GetHideoutItems()
    {
        var allItems = GameObject.FindGameObjectsWithTag("Pickupable");

        // Destroys the buttons from the last call first, so repeated calls do not duplicate
        // entries.
        if(hideoutItems.Count > 0)
        {
            foreach (var h in hideoutItems)
            {
                Destroy(h.gameObject);
            }
            hideoutItems.Clear();
        }
        foreach(var a in allItems)
        {
            if(a.GetComponent<Pickupable>())
            {
                // Each clone takes the template's parent and local scale, position and rotation,
                // and is then activated.
                var createdButton = Instantiate(hideoutItemButton);
                createdButton.transform.SetParent(hideoutItemButton.transform.parent);
                createdButton.transform.localScale = hideoutItemButton.transform.localScale;
                createdButton.transform.localPosition = hideoutItemButton.transform.localPosition;
                createdButton.transform.localRotation = hideoutItemButton.transform.localRotation;
                createdButton.AssignItem(a.GetComponent<Pickupable>());
                createdButton.gameObject.SetActive(true);
                hideoutItems.Add(createdButton);
            }
        }
    }

    /// <summary>
    /// Pays the rounded refund, clears the list and recalculates, so the refund button turns off
    /// and the value shows ₡0.
    /// </summary>
    public void RefundLostTools()
    {
        sfx.PlayOneShot(moneyClip);
        WM.RPC_AddMoney(Mathf.RoundToInt(lostToolsRefundValue));
        WM.lostTools.Clear();
        CheckLostTools();
        RefreshCreditTxt();
    }

    public void CheckLostTools()
    {
        // Lost tools are stored as prefab id strings and matched against the prefabs known to the
        // active scene's reference manager.
        var allTools = ES3Internal.ES3ReferenceMgrBase.GetManagerFromScene(SceneManager.GetActiveScene()).prefabs;
        lostToolsRefundValue = 0;
        lostToolsTxt.text = "";
        // Only the side with state authority can use the lost tools button.
        lostToolsButton.interactable = WM.HasStateAuthority;
        foreach (var lostTool in WM.lostTools)
        {
            for (int i = 0; i < allTools.Count;i++)
            {
                if(allTools[i] != null)
                {
                    if (allTools[i].prefabId.ToString() == lostTool)
                    {
                        lostToolsTxt.text = lostToolsTxt.text + LocalizationManager.GetTranslation(allTools[i].GetComponent<Pickupable>().assignedItem.itemName) + " (₡" + allTools[i].GetComponent<Pickupable>().assignedItem.value + ")\n";
                        // Each match adds a quarter of the item's value: a ₡120 tool adds 30, and
                        // a tool listed twice counts twice.
                        lostToolsRefundValue += (float)allTools[i].GetComponent<Pickupable>().assignedItem.value * 0.25f;
                    }
                }
            }
            
        }
        refundButton.interactable = lostToolsRefundValue > 0;
        refundValueTxt.text = "₡" + Mathf.RoundToInt(lostToolsRefundValue).ToString();
    }

    /// <summary>
    /// Option 0 trades 500 credits for 200 quota and option 1 trades 1000 for 400; other options,
    /// or too little money, change nothing.
    /// </summary>
    public void ExchangeCredits(int option)
    {
        bool exchanged = false;
        if (option == 0)
        {
            if (WM.sharedMoney >= 500)
            {
                exchanged = true;
                WM.RPC_AddMoney(-500);
                WM.quotaManager.RPC_AddValue(200);
                sfx.PlayOneShot(moneyClip);
            }
        }
        else if(option == 1)
        {
            if (WM.sharedMoney >= 1000)
            {
                exchanged = true;
                WM.RPC_AddMoney(-1000);
                WM.quotaManager.RPC_AddValue(400);
                sfx.PlayOneShot(moneyClip);
            }
        }

        if (exchanged)
        {
            WM.exchangeCreditsAmount += 1;
            // A timer of 0.9 makes Update redraw the credit text about 0.1 s later, once it passes
            // 1.
            refreshTextTimer = 0.9f;
        }
    }

    public void RefreshCreditTxt()
    {
        creditsTxt.text = LocalizationManager.GetTranslation("your credits") + ": ₡" + WM.sharedMoney.ToString() + "\n" + LocalizationManager.GetTranslation("quota") + " $" + WM.quotaManager.currentQuota.ToString() + "/" + WM.quotaManager.requiredQuota.ToString();
        // The exchange limit is applied here by hiding the exchange buttons.
        if(WM.exchangeCreditsAmount >= WM.exchangeCreditsLimit)
        {
            limitObj.SetActive(true);
            exchangeButtons.SetActive(false);
        }
        else
        {
            limitObj.SetActive(false);
            exchangeButtons.SetActive(true);
        }
    }

    public void OpenPage(int nr)
    {
        foreach(var p in pages)
        {
            p.SetActive(false);
        }
        pages[nr].SetActive(true);
        sfx.PlayOneShot(clickClip);
    }

    public void ViewFurnitureUpgrades()
    {
        var manager = WM.furnitureManager;
        // Run speed and XP bonuses are fractions shown as percentages, so a bonus of 0.15 shows as
        // 115%.
        furnitureUpgradesTxt.text = LocalizationManager.GetTranslation("item slots") + ": " + manager.extraItemSlots.ToString() + "\n" + LocalizationManager.GetTranslation("health") + ": " + manager.healthBonus.ToString() + "\n" + LocalizationManager.GetTranslation("stamina") + ": " + manager.staminaBonus.ToString() + "\n" + LocalizationManager.GetTranslation("attack damage") + ": " + manager.attackPowerBonus.ToString() + "\n" + LocalizationManager.GetTranslation("run speed") + ": " + (100f + (manager.runSpeedBonus * 100f)).ToString() + "%\n" + LocalizationManager.GetTranslation("xp gain") + ": " + (100f + (manager.bonusXPGain * 100f)).ToString() + "%";
    }

    // Update is called once per frame
    void Update()
    {
        if(WM.localPlayer == null || WM.localPlayer.isDead)
        {
            Destroy(gameObject);
            return;
        }
        refreshTextTimer += Time.deltaTime;
        if(refreshTextTimer > 1f)
        {
            refreshTextTimer = 0;
            RefreshCreditTxt();
        }
        if (WM.localPlayer.rewiredPlayer.GetButtonDown("Escape") || WM.localPlayer.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
    }

    public void QuitMinigame()
    {
        WM.localPlayer.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(gameObject);
    }
}
