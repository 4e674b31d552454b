/*
 * Runs an in-world card reader. PickedUpCard takes a picked-up card, consumes the object and shows
 * the loading page. Update fills the load bar and calls MoneyExtracted when progress nears 100.
 * MoneyExtracted pays out to the quota and shows the amount page, and three seconds later Update
 * switches back to the main page. The cardInserted and resetToMainPage flags drive these timed
 * phases, and pages are used as main (0), loading (1) and result (2).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CreditCardStealer : MonoBehaviour
{
    public FPP_Player player;
    public MeshRenderer cardRenderer;
    Item assignedCard;
    public bool cardInserted;
    public List<GameObject> pages;
    public Image loadBar;
    float currentLoadProgress;
    public AudioClip moneyClip;
    bool resetToMainPage;
    float resetToMainTimer;
    public TextMeshProUGUI moneyExtractedTxt;

    private void Start()
    {
    }

    /// <summary>
    /// Hides every page and then shows the one at nr, so nr must be a valid index into pages.
    /// </summary>
    public void ActivatePage(int nr)
    {
        foreach (GameObject page in pages)
        {
            page.SetActive(false);
        }
        pages[nr].SetActive(true);
    }

    public void PickedUpCard(Pickupable cardObject)
    {
        this.assignedCard = cardObject.assignedItem;
        cardRenderer.material = cardObject.GetComponent<MeshRenderer>().material;
        cardRenderer.GetComponent<Animation>().Play("insertCard");
        // Cancels any pending return from an earlier extraction so it cannot hide the loading
        // page.
        resetToMainPage = false;
        cardInserted = true;
        cardObject.RPC_Destroy(true, true);

        currentLoadProgress = 0f;

        ActivatePage(1);
    }

    public void MoneyExtracted()
    {
        cardRenderer.GetComponent<Animation>().Play("takeOutCard");

        // The payout is the card value times a random factor from 1 to 1.5, so a value of 100
        // yields 100 to 150; the quota and the text get the same rounded amount.
        float extractedAmount = assignedCard.creditCardValue * UnityEngine.Random.Range(1f, 1.5f);
        player.WM.quotaManager.RPC_AddValue(Mathf.RoundToInt(extractedAmount));
        moneyExtractedTxt.text = "$" + Mathf.RoundToInt(extractedAmount).ToString();
        player.WM.challengesManager.RPC_AdvanceChallenge("credit_card_extracted");

        ActivatePage(2);
        resetToMainTimer = 0f;
        resetToMainPage = true;

        player.sfxSource.PlayOneShot(moneyClip, 0.6f);

        player.inventory.AddDamageToCurrentItem(5f);
    }

    private void Update()
    {
        if (cardInserted)
        {
            // Progress rises by 30 per second, so reaching 99.9 takes about 3.33 seconds;
            // fillAmount maps 0–100 onto 0–1.
            currentLoadProgress += Time.deltaTime * 30f;
            loadBar.fillAmount = currentLoadProgress / 100f;
            if (currentLoadProgress >= 99.9f)
            {
                // Cleared before the payout so each card pays out only once.
                cardInserted = false;
                MoneyExtracted();
            }
        }

        if (resetToMainPage)
        {
            resetToMainTimer += Time.deltaTime;
            if (resetToMainTimer >= 3f)
            {
                resetToMainTimer = 0f;
                resetToMainPage = false;
                ActivatePage(0);
            }
        }
    }
}
