/*
 * The RPC plays the "lever" animation clip, then has the linked box send its items over.
 */
using Fusion;
using UnityEngine;

public class LootLever : NetworkBehaviour
{
    public DeliveryBox box;
    public Animation leverAnim;

    [Rpc]
    public void RPC_SendOver()
    {
        leverAnim.Play("lever");
        box.SendOverItems();
    }
}
