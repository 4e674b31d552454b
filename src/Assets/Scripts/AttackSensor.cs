/*
 * Runs one melee swing for an NPC each time this object is enabled. The NPC's ray sensor is aimed
 * at its nearest player and pulsed, and random damage goes to the nearest thing it hits.
 */
using UnityEngine;
using Micosmo.SensorToolkit;

public class AttackSensor : MonoBehaviour
{
    public NPC npc;
    public float range = 2f;
    public float damageMultiplier = 1f;

    private void OnEnable()
    {
        TriggerAttack();
    }

    public void TriggerAttack()
    {
        RaySensor sensor = npc.attackSensor;
        if (npc.playerInFOV && npc.meleeAttack)
        {
            sensor.transform.LookAt(npc.nearestPlayer.transform.position + new Vector3(0, 0.75f, 0));
            sensor.Length = range;

            if (npc.nearestPlayer.isDodging)
            {
                // Dodging cuts reach to 80 %, so range 2 becomes 1.6.
                sensor.Length *= 0.8f;
            }

            float randomDamage = 0;
            if (npc.weaponItem != null)
            {
                randomDamage = Random.Range(npc.weaponItem.minDamageIfNPCWields, npc.weaponItem.maxDamageIfNPCWields);
            }
            else
            {
                // Integer Random.Range excludes its maximum, so unarmed damage is 15 to 19.
                randomDamage = Random.Range(15, 20);
            }

            if (npc.staminaDrainedCooldown)
            {
                // For example, 18 unarmed damage while stamina-drained becomes 13.5 before
                // damageMultiplier is applied.
                randomDamage *= 0.75f;
            }

            sensor.Pulse();
            if (sensor.GetNearestDetection() != null)
            {
                // Damage is applied only on the peer holding state authority over the hit player
                // or NPC.
                if (sensor.GetNearestDetection().GetComponent<FPP_Player>() && sensor.GetNearestDetection().GetComponent<FPP_Player>().HasStateAuthority)
                {
                    sensor.GetNearestDetection().GetComponent<FPP_Player>().DealDamageToPlayer(randomDamage * damageMultiplier);
                }
                if (sensor.GetNearestDetection().GetComponent<NPC_Hitbox>() && sensor.GetNearestDetection().GetComponent<NPC_Hitbox>().assignedNPC.HasStateAuthority)
                {
                    sensor.GetNearestDetection().GetComponent<NPC_Hitbox>().DealDamage(randomDamage * damageMultiplier, false, false);
                }
            }
        }
    }
}
