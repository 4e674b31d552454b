/*
 * Acts as a shop entry that sells either a possession's routine info or one of its hints. Refresh
 * shows the locked or unlocked panel with translated text. Purchase starts a coroutine that spends
 * shared money, asks the possession by RPC to unlock, and then has mainScript rebuild and refresh
 * the tips. isRoutine is checked before isHint, so an entry with both set acts as a routine.
 */
using System.Collections;
using UnityEngine;
using I2.Loc;
using TMPro;

public class TipInstance : MonoBehaviour
{
    public bool isRoutine;
    public bool isHint;
    public int hintIndex;

    public TipsRoutines mainScript;
    public Posession assignedPosession;
    public int buyCost;

    public GameObject lockedObj;
    public GameObject unlockedObj;

    public TextMeshProUGUI costTxt;
    public TextMeshProUGUI lockedTxt;
    public TextMeshProUGUI unlockedTipTxt;

    public GameObject buyButton;

    bool blockBuy;

    public void Refresh()
    {
        costTxt.text = "₡" + buyCost.ToString();
        // If neither flag is set, only the cost text changes and both panels keep their state.
        if (isRoutine)
        {
            if (assignedPosession.unlockedNPCBehaviours)
            {
                lockedObj.SetActive(false);
                unlockedObj.SetActive(true);
                
                unlockedTipTxt.text = LocalizationManager.GetTranslation(assignedPosession.unlockedBehavioursInfo);
            }
            else
            {
                lockedObj.SetActive(true);
                unlockedObj.SetActive(false);

                lockedTxt.text = LocalizationManager.GetTranslation("Buy to uncover tenant information");
            }
        }
        else if (isHint)
        {
            if (assignedPosession.unlockedHints)
            {
                lockedObj.SetActive(false);
                unlockedObj.SetActive(true);
                // hintIndex must be a valid index into the possession's hints.
                unlockedTipTxt.text = LocalizationManager.GetTranslation(assignedPosession.hints[hintIndex].hintInfo);
            }
            else
            {
                lockedObj.SetActive(true);
                unlockedObj.SetActive(false);
                lockedTxt.text = LocalizationManager.GetTranslation("Buy to unlock a hint");
            }
        }
    }

    public void Purchase()
    {
        // blockBuy is set only after a purchase is paid for and is not cleared here, so an entry
        // can be bought at most once, while an unaffordable attempt leaves it open.
        if (!blockBuy)
        {
            StartCoroutine(PurchaseCoroutine());
        }
    }

    public IEnumerator PurchaseCoroutine()
    {
        // If shared money is below the cost, the coroutine ends at once and nothing changes.
        if (mainScript.player.WM.sharedMoney >= buyCost)
        {
            blockBuy = true;

            lockedObj.SetActive(false);

            if (isRoutine)
            {
                assignedPosession.RPC_UnlockRoutines();
            }
            else if (isHint)
            {
                assignedPosession.RPC_UnlockHints();
            }
            mainScript.player.WM.RPC_AddMoney(-buyCost);
            mainScript.player.sfxSource.PlayOneShot(mainScript.moneyClip, 0.6f);

            // Without state authority the unlock arrives over the network, so this polls every
            // 0.25 seconds until the matching flag is set; rebuilding before then would redraw the
            // tips still locked.
            if (!assignedPosession.HasStateAuthority)
            {
                while (!assignedPosession.unlockedNPCBehaviours && isRoutine)
                {
                    yield return new WaitForSeconds(0.25f);
                }
                while (!assignedPosession.unlockedHints && isHint)
                {
                    yield return new WaitForSeconds(0.25f);
                }
            }
            mainScript.SpawnTips();
            mainScript.Refresh();
        }
    }
}
