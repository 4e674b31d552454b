/*
 * Describes a held weapon for other code to read: its item, first- and third-person models,
 * third-person animation layer flags, aiming offsets, attack tuning, ammo and use events. Ammo
 * counts persist through Easy Save's in-memory cache under the key "<GameObject name>_<ammo item
 * name>", so weapons whose GameObjects share a name also share counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public Item assignedItem;

    public GameObject FPP_Object;
    public GameObject TPP_Object;
    public bool TPP_HandLayer = false;
    public bool TPP_FullHandLayer = false;
    public bool TPP_LootLayer = false;
    public bool TPP_HeavyLootLayer = false;
    public bool TPP_RifleLayer = false;
    public bool TPP_GamePadLayer = false;
    public bool TPP_BinocularsLayer = false;
    public Vector3 fppExtraPosition;
    public Vector3 fppAimPosition;
    public Vector3 fppAimRotation;


    public int animatorLayer = 1;

    /// <summary>
    /// The inspector limits attacks to 0, 1 or 2.
    /// </summary>
    [Range(0, 2)] public int attacks = 2;
    [Header("Attacking")]
    public bool canAttack = true;
    public float attackSensorRange = 1.5f;
    public float attackDamageToNPC = 20;
    public float attackDamageToObjects = 20;
    public float damageToWeaponOnObjectImpact = 5;
    public float damageToWeaponOnNPCImpact = 5;
    public float triggerAttackPerTime = -1;
    public float rigidbodyPushBackForce = 5;
    public bool spawnBlood = true;
    public float drainStaminaOnAttack = 15;

    public string TPPAnimName = "TPP Melee Attack";

    public float zoomFoVMultiplier = 0.95f;

    [Header("Ammo")]
    public List<AmmoType> ammoTypes;
    public int currentAmmoIndex;
    public AudioClip emptyClip;
    public bool oneClick;
    /// <summary>
    /// Weapons without ammo types write nothing.
    /// </summary>
    public void SaveAmmo()
    {
        if (ammoTypes.Count > 0)
        {
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);
            foreach (AmmoType ammo in ammoTypes)
            {
                // For example, a weapon named "Pistol" with ammo item "Bullets" stores its count
                // under "Pistol_Bullets".
                ES3.Save(transform.name + "_" + ammo.ammoItem.name, ammo.amountInInventory, settings);
            }
        }
    }
    public void LoadAmmo()
    {
        if (ammoTypes.Count > 0)
        {
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);
            foreach (AmmoType ammo in ammoTypes)
            {
                // A key that was never saved loads as 0, so ammo starts empty rather than keeping
                // the value set in the inspector.
                ammo.amountInInventory = ES3.Load(transform.name + "_" + ammo.ammoItem.name, 0, settings);
            }
        }
    }
    public bool externalScriptAttack;
    public bool canZoomIn;
    public bool canDodge;
    public bool canThrowHard;
    public bool blockAttackUntilFullyFinished;
    public bool blockAttackWhileRunning;
    public bool blockAttackWhenInAir;
    public bool continousUse;
    [Header("Events")]
    public UnityEngine.Events.UnityEvent triggerEventOnUse;
    public UnityEngine.Events.UnityEvent triggerEventOnStopUsing;

    public List<float> attackTimes;
}
