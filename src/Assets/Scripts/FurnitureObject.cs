/*
 * Networked furniture that tags itself "Furniture" on start and lets any peer toggle its
 * Rigidbody's kinematic flag everywhere.
 */
using Fusion;
using UnityEngine;
public class FurnitureObject : NetworkBehaviour {
    public Furniture assignedFurniture;
    private void Start()
    {
        transform.tag = "Furniture";
    }
    [Rpc(RpcSources.All, RpcTargets.All)]public void RPC_SetRigidbodyKinematic(bool truu)
    {
        GetComponent<Rigidbody>().isKinematic = truu;
    }
}
