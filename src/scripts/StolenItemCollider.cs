/*
 * On the state-authority peer, this tracks an NPC hitbox that enters the trigger and, every 0.25
 * s, aims a ray sensor at it. When the sensor's nearest detection is that NPC, the NPC is told
 * through an RPC and this networked object is despawned.
 */
using Fusion;
using UnityEngine;

public class StolenItemCollider : NetworkBehaviour
{
    // only goes off once per object
    public string message = "npc noticed stolen";
    public float disturbance = 75f; 
    private bool detectedNPC;
    private GameObject npcObj;
    public Micosmo.SensorToolkit.RaySensor sensor;
    private float checkSensorTimer;

    private void OnTriggerEnter(Collider other)
    {
        // Only the authority records NPCs, so detectedNPC stays false on other peers and their
        // Update never reports.
        if (!HasStateAuthority) return;
        if(other.tag == "NPC_Hitbox" && other.GetComponent<NPC_Hitbox>())
        {
            // A newer qualifying NPC replaces the one already tracked.
            if (other.GetComponent<NPC_Hitbox>().triggerEvents)
            {
                detectedNPC = true;
                npcObj = other.gameObject;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Only the tracked NPC leaving clears it; other objects leaving are ignored.
        if (!HasStateAuthority || npcObj == null) return;
        if (other.gameObject == npcObj)
        {
            detectedNPC = false;
            npcObj = null;
        }
    }

    private void Update()
    {
        checkSensorTimer += Time.deltaTime;
        if(checkSensorTimer >= 0.25f)
        {
            checkSensorTimer = 0f;
            if (detectedNPC && npcObj != null)
            {
                sensor.transform.LookAt(npcObj.transform.position);
                sensor.Pulse();
                // Anything detected closer than the NPC blocks the notice until a later pulse.
                if(sensor.GetNearestDetection() == npcObj)
                {
                    npcObj.GetComponent<NPC_Hitbox>().assignedNPC.RPC_NoticedStolenItem(transform.position, disturbance, message);
                    Runner.Despawn(gameObject.GetComponent<NetworkObject>());
                }
            }
        }
    }
}
