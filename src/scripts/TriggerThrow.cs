/*
 * Each time this object is enabled, the weapon manager performs a throw.
 */
using UnityEngine;

public class TriggerThrow : MonoBehaviour
{
    public WeaponManager wepManager;

    // Do not destroy
    private void OnEnable()
    {
        wepManager.TriggerThrow();   
    }
}
