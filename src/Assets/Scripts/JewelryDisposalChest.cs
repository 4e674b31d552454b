/*
 * Pays out for verified fake jewelry placed in a chest. About a second after the lid closes,
 * Update calls SellLoot on the state authority. It destroys qualifying items, adds their payout to
 * the quota, and broadcasts a sound and message via RPC_SoldMessage.
 */
using Fusion;
using Micosmo.SensorToolkit;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using I2.Loc;
public class JewelryDisposalChest : NetworkBehaviour
{
    public Openable openable;
    public TriggerSensor itemTrigger;
    public AudioSource sfx;
    public AudioClip cashClip;

    bool wasOpen;
    float checkTimer;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SellLoot()
    {
        if (!HasStateAuthority) return;
        if (itemTrigger.Detections.Count > 0)
        {
            int finalMoney = 0;

            List<Pickupable> pickupables = new List<Pickupable>();
            foreach (GameObject g in itemTrigger.Detections)
            {
                Pickupable pick = g.GetComponent<Pickupable>();
                if(pick != null && pick.assignedItem != null)
                {
                    // An item qualifies only if it is jewelry and its customProperty contains both
                    // "fake" and "verified". Anything else stays in the chest.
                    if (pick.assignedItem.isJewelry && pick.customProperty.Contains("fake") && pick.customProperty.Contains("verified"))
                    {
                        // The value is cast to int before the integer division by 3, so each item
                        // truncates on its own: two items worth 100 each yield 33 + 33 = 66.
                        finalMoney += (int)pick.assignedItem.value / 3;
                        pickupables.Add(pick);
                    }
                }
            }

            if(pickupables.Count > 0)
            {
                foreach (Pickupable p in pickupables)
                {
                    p.RPC_Destroy(sold: false, snapUp: false);
                }
            }
            // No quota change or message when nothing qualified.
            if(finalMoney > 0)
            {
                WorldManager.Instance.quotaManager.RPC_AddValue(finalMoney);
                RPC_SoldMessage(finalMoney);
            }
        }
    }

    [Rpc]
    public void RPC_SoldMessage(int cash)
    {
        sfx.PlayOneShot(cashClip, 0.75f);
        if(WorldManager.Instance.localPlayer != null)
        {
            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("sold fake jewelry for", true, 0, true, false, null, null, true) + " $" + cash.ToString(), 4, "good");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(openable.isOpen)
        {
            wasOpen = true;
            checkTimer = 0;
            return;
        }
        // A sale needs the lid closed for a full second. Reopening resets the timer, and clearing
        // wasOpen stops repeat sales until the next opening.
        if(wasOpen && !openable.isOpen)
        {
            checkTimer += Time.deltaTime;
            if(checkTimer >= 1)
            {
                checkTimer = 0;
                wasOpen = false;
                SellLoot();
            }
        }
    }
}
