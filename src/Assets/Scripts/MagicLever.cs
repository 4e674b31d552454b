/*
 * Lever triggered over RPC. It plays its animation, and the state authority moves up to three
 * eligible loot items detected in the truck to random spots around the object tagged
 * DeliveryBoxSpawn, making them non-kinematic.
 */
using Fusion;
using UnityEngine;

public class MagicLever : NetworkBehaviour
{
    public Animation anim;
    [Rpc]
    public void RPC_TriggerLever()
    {
        // Triggers are ignored while the animation plays, so a pull cannot repeat mid-swing.
        if (anim.isPlaying) return;

        anim.Play();

        MoveLootFromTruck();
    }

    public void MoveLootFromTruck()
    {
        if (!HasStateAuthority) return;

        if (WorldManager.Instance.truckItemsSaver != null)
        {
            if (WorldManager.Instance.truckItemsSaver.sensor.Detections.Count > 0)
            {
                GameObject target = GameObject.FindGameObjectWithTag("DeliveryBoxSpawn");
                if (target != null)
                {
                    int howManyMoved = 0;
                    foreach (GameObject g in WorldManager.Instance.truckItemsSaver.sensor.Detections)
                    {
                        // Returns from the whole method once three items have moved. Ineligible
                        // items do not count toward the cap.
                        if (howManyMoved >= 3) return;

                        Pickupable pick = g.GetComponent<Pickupable>();
                        if (pick != null && pick.assignedItem != null)
                        {
                            if (pick.assignedItem.isLoot && pick.assignedItem.magicLeverEgible)
                            {
                                // A random offset of up to 0.5 units on X and Z keeps moved items
                                // from stacking on one point.
                                Vector3 vectorPos = new Vector3(Random.Range(-0.5f, 0.5f), 0f, Random.Range(-0.5f, 0.5f));
                                Vector3 finalPos = target.transform.position + vectorPos;
                                pick.RPC_SetPosition(finalPos);
                                pick.RPC_SetToKinematic(false);
                                howManyMoved += 1;
                            }
                        }
                    }
                }
            }
        }
    }
}
