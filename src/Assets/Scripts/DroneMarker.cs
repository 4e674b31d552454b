/*
 * Networked marker sprite that can be recolored by RPC and removes itself once the local player
 * comes near. Every half second it checks whether a point one unit above the local player lies
 * within 1.5 units. Only the state authority then despawns it.
 */
using Fusion;
using UnityEngine;

public class DroneMarker : NetworkBehaviour
{
    public SpriteRenderer sprite;

    WorldManager WM;
    float checkDistTimer;

    private void Start()
    {
        WM = WorldManager.Instance;
    }

    [Rpc]
    public void RPC_SetColor(Color32 color)
    {
        sprite.color = color;
    }

    [Rpc]
    public void RPC_Destroy()
    {
        if(HasStateAuthority)
            Runner.Despawn(GetComponent<NetworkObject>());
    }

    private void Update()
    {
        checkDistTimer += Time.deltaTime;
        if(checkDistTimer > 0.5f)
        {
            checkDistTimer = 0;

            if(WM && WM.localPlayer)
            if (Vector3.Distance(transform.position, WM.localPlayer.transform.position + new Vector3(0, 1, 0)) <= 1.5f)
            {
                RPC_Destroy();
            }
        }
    }
}
