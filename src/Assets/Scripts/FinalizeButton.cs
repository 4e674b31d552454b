/*
 * Activate asks the delivery box to finalize its delivery over RPC, then sends an RPC that plays
 * the button animation.
 */
using Fusion;
using UnityEngine;

public class FinalizeButton : NetworkBehaviour
{
    public DeliveryBox deliveryBox;
    public Animation buttonAnim;
    public bool sentWarning;

    public void Activate()
    {
        deliveryBox.RPC_FinalizeDelivery();
        RPC_PlayAnim();
    }

    [Rpc]
    public void RPC_PlayAnim()
    {
        buttonAnim.Play();
    }
}
