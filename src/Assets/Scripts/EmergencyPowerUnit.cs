/*
 * Marks an emergency power unit as disabled on every client, moves it to layer 2 (Unity's Ignore
 * Raycast) and tells players within 30 units.
 */
using Fusion;

public class EmergencyPowerUnit : NetworkBehaviour
{
    public bool isWorking = true;
    public string requiredSkill = "hackerSkill";

    [Rpc]
    public void RPC_Disabled()
    {
        isWorking = false;
        gameObject.layer = 2;
        WorldManager.Instance.RPC_SendMessageToNearbyPlayers(30, transform.position, "emergency power unit disabled", "good");
    }
}
