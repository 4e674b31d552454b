/*
 * Sends hit damage to the NPC via RPC, armor quartering it before the multiplier: 40 on armored ×2
 * gives 20.
 */
using UnityEngine;

public class NPC_Hitbox : MonoBehaviour
{
    public NPC assignedNPC;
    public float dmgMultiplier = 1f;
    public bool hasArmor;
    public bool triggerEvents;

    public void DealDamage(float dmg, bool critical = false, bool kill = false)
    {
        if (hasArmor)
            dmg *= .25f;

        assignedNPC.RPC_DealDamage(dmg * dmgMultiplier, critical, kill);
    }
}
