/*
 * Runs the in-game furniture store across three pages: list, selected item and thank-you.
 * FurnitureButton calls SelectFurniture, which fills the detail page. CheckIfCanBuy then decides
 * from the owned count and the shared money whether the order button shows and can be pressed.
 * OrderFurniture hands the prefab to the furniture manager, charges the cost and switches to the
 * thank-you page. While an object tagged DeliveryDrone exists, opening the store shows the
 * thank-you page and the return button stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class FurnitureWebsite : MonoBehaviour
{
    public GameObject listPage;
    public GameObject selectedPage;
    public GameObject thankYouPage;

    public TextMeshProUGUI balanceTxt;

    Furniture selectedFurniture;
    public TextMeshProUGUI furnitureNameTxt;
    public TextMeshProUGUI furnitureDescTxt;

    public Image furnitureImage;

    public TextMeshProUGUI priceTxt;
    public TextMeshProUGUI limitTxt;
    public Color32 limitReachedCol;
    public Color32 limitGoodCol;

    public Button orderButton;
    public TextMeshProUGUI orderTxt;
    public GameObject limitReachedObj;

    public Button returnToMainButton;

    float checkButtonTimer;
    public AudioClip moneyClip;

    /// <summary>
    /// Set from cost in CheckIfCanBuy and used for the affordability test and the order label.
    /// </summary>
    int actualPrice;

    WorldManager WM;

    private void OnEnable()
    {
        // Cached on first enable; Update reads it every frame afterwards.
        if (WM == null)
        {
            WM = WorldManager.Instance;
        }

        CheckIfMainPageOrThankYou();
    }

    public void CheckIfMainPageOrThankYou()
    {
        if (GameObject.FindGameObjectWithTag("DeliveryDrone"))
        {
            listPage.SetActive(false);
            selectedPage.SetActive(false);
            thankYouPage.SetActive(true);
        }

        else
        {
            ReturnToMainPage();
        }
    }

    public void ReturnToMainPage()
    {
        // A null selection makes CheckIfCanBuy return early.
        selectedFurniture = null;

        listPage.SetActive(true);
        selectedPage.SetActive(false);
        thankYouPage.SetActive(false);
    }

    public void OrderFurniture()
    {
        // Needs a selection made by SelectFurniture first.
        WM.furnitureManager.OrderFurniture(selectedFurniture.prefab.gameObject);
        this.gameObject.GetComponent<AudioSource>().PlayOneShot(moneyClip);

        // An empty string means the purchase unlocks no achievement.
        if (selectedFurniture.achievementOnPurchase != "")
        {
            SteamAchievementManager.UnlockAchievement(selectedFurniture.achievementOnPurchase);
        }

        //Subtract price
        WM.RPC_AddMoney(-selectedFurniture.cost);

        selectedPage.SetActive(false);
        thankYouPage.SetActive(true);

        // Hides the return button at once if a DeliveryDrone is already present.
        CheckReturnButton();
    }

    public void SelectFurniture(Furniture furniture)
    {
        selectedFurniture = furniture;

        listPage.SetActive(false);
        selectedPage.SetActive(true);
        thankYouPage.SetActive(false);

        furnitureNameTxt.text = LocalizationManager.GetTranslation(furniture.furnitureName);
        furnitureDescTxt.text = LocalizationManager.GetTranslation(furniture.storeDesc);
        furnitureImage.sprite = furniture.storeImage;
        priceTxt.text = furniture.cost.ToString() + "₡";
        CheckIfCanBuy();
    }

    public void CheckIfCanBuy()
    {
        if (selectedFurniture == null)
        {
            return;
        }

        // Count of this furniture already owned, compared against maxLimit.
        int amountOfFurniture = WM.furnitureManager.AmountOfFurniture(selectedFurniture);

        limitTxt.text = LocalizationManager.GetTranslation("limit") + ": " + amountOfFurniture.ToString() + "/" + selectedFurniture.maxLimit.ToString();

        // For example, 2 owned with maxLimit 2 shows "2/2" in limitReachedCol, hides the order
        // button and shows limitReachedObj.
        if (amountOfFurniture >= selectedFurniture.maxLimit)
        {
            limitTxt.color = limitReachedCol;
        }
        else
        {
            limitTxt.color = limitGoodCol;
        }

        actualPrice = selectedFurniture.cost;

        if (amountOfFurniture >= selectedFurniture.maxLimit)
        {
            orderButton.gameObject.SetActive(false);
            limitReachedObj.SetActive(true);
        }
        else
        {
            orderButton.gameObject.SetActive(true);
            limitReachedObj.SetActive(false);

            // Pressable only when the price fits the shared money. With cost 500 and 499 credits
            // the button is disabled and its text turns limitReachedCol.
            orderButton.interactable = actualPrice <= WM.sharedMoney;

            //Assign text
            orderTxt.text = LocalizationManager.GetTranslation("order") + " (" + actualPrice.ToString() + "₡)";

            if (orderButton.interactable == false)
            {
                orderTxt.color = limitReachedCol;
            }
            else
            {
                orderTxt.color = Color.white;
            }
        }
        CheckReturnButton();
    }

    public void CheckReturnButton()
    {
        returnToMainButton.gameObject.SetActive(!GameObject.FindGameObjectWithTag("DeliveryDrone"));
    }

    private void Update()
    {
        balanceTxt.text = "₡" + WM.sharedMoney.ToString();

        if (thankYouPage.gameObject.activeInHierarchy)
        {
            checkButtonTimer += Time.deltaTime;

            // Polls every 0.1 seconds while the thank-you page is shown, so the return button
            // reappears once no DeliveryDrone remains.
            if (checkButtonTimer > 0.1f)
            {
                checkButtonTimer = 0;
                CheckReturnButton();
            }
        }
    }
}
