using UnityEngine;
using System.Collections.Generic;
using Micosmo.SensorToolkit;
using Fusion;

public class AlertToLocation : NetworkBehaviour
{
    RangeSensor sensor;

    public float destroyTime = 1f;
    public float addAnger = 25;
    public float disturbanceMultiplier = 0.5f;
    public bool showMessage = true;

    public List<NPC> detectedNPCs;
    public bool alertRegardlessOfPosession = false;

    private bool detectOnce = false;

    void Awake()
    {
        sensor = gameObject.GetComponent<RangeSensor>();

        WorldManager WM = WorldManager.Instance;

        // Decrease the NPC sensor's hearing by certain bonuses, this way dealing dmg with a silenced pistol will make them NOT hear it.
        float decreaseNoise = 1.0f;
        foreach (BonusPenalty bp in WM.bonusManager.allBonuses)
        {
            if (bp.isActive && bp.decreaseSoundSensorRange > 0f)
            {
                // Decrease noise by it's value.
                decreaseNoise -= bp.decreaseSoundSensorRange;
            }
        }
        sensor.Sphere.Radius *= decreaseNoise;
    }

    public void SensorDetected()
    {
        if (!HasStateAuthority) { return; }
        if (detectOnce) { return; }
        detectOnce = true;

        Posession p = null;

        if(sensor.Detections.Count > 0)
        {
            List<GameObject> allObjs = sensor.GetDetections();
            List<PosessionTrigger> triggers = new List<PosessionTrigger>();
            try
            {
                sensor.GetDetectedComponentsByDistance(triggers);
                // This returns the posession that is CLOSEST to the position of the detected action. If players are far away from it, it won't mute the sim, but as long as a player is near it, it will be MUTED cause of this action
                // An example being HGH players get a mission to go to the hospital and steal the outfit, opening the cabinet has a sound sensor that creates this script
                // If a LGM player is near the hospital he'll still hear the sounds, but not anyone else in SL, KG
                if (triggers.Count > 0) { p = triggers[0].possesion; }
            }
            catch { }
            foreach (GameObject go in allObjs)
            {
                if (go.GetComponent<NPC_Hitbox>() && go.GetComponent<NPC_Hitbox>().triggerEvents)
                {
                    detectedNPCs.Add(go.GetComponent<NPC_Hitbox>().assignedNPC);
                }
            }
        }

        foreach (NPC npc in detectedNPCs)
        {
            float minDistance = 2.5f;
            float maxDistance = 10f;
            float minMultiplier = 2f;
            float maxMultiplier = 1f;

            float distanceToPlayer = Vector3.Distance(transform.position, npc.transform.position);

            // Interpolasi linier antara minMultiplier dan maxMultiplier berdasarkan jarak
            float normalizedDistance = Mathf.InverseLerp(maxDistance, minDistance, distanceToPlayer);
            float angerMultiplier = Mathf.Lerp(maxMultiplier, minMultiplier, normalizedDistance);

            if (npc.assignedPosession == p || npc.assignedPosession == null || alertRegardlessOfPosession)
            {
                npc.RPC_AlertToLocation(transform.position, addAnger * angerMultiplier, showMessage, false, disturbanceMultiplier);
            }
        }
    }

    void Update()
    {
        if(HasStateAuthority)
        {
            destroyTime -= Time.deltaTime;
            if (destroyTime <= 0) { Runner.Despawn(gameObject.GetComponent<NetworkObject>()); }    
        }
    }
}
