/*
 * Each time this object is enabled, the player's weapon manager fires an attack.
 */
using UnityEngine;

public class TriggerAttack : MonoBehaviour
{
    public FPP_Player player;

    // Do not destroy
    private void OnEnable()
    {
        player.weaponManager.TriggerAttack();   
    }
}
