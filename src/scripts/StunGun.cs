/*
 * Fires one stun-gun shot per call to `TriggerAttack`. It shares the pistol's window raycast and
 * nearest-detection flow, but tazes the target instead of damaging it. Unarmored NPCs that are not
 * knocked down, and players, are tazed, and a networked zap sound spawns at the hit point.
 * Anything else gets the ammo's impact prefab. Each shot spawns a spark effect, removes one round
 * and wears the item by 2.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class StunGun : MonoBehaviour
{
    
    public WeaponManager weaponManager;
    public AddForceToCamera cameraForce;

    public NetworkObject sparkPrefab;
    public Transform spawnSparkPos;
    public NetworkObject tazeImpactAudio;

    public RaySensor shotSensor;
    public LayerMask windowMask;

    public void TriggerAttack()
    {
        ShotRay();
        cameraForce.Animate();

        weaponManager.Runner.Spawn(sparkPrefab, spawnSparkPos.position, spawnSparkPos.rotation);

        weaponManager.currentWeapon.ammoTypes[weaponManager.currentWeapon.currentAmmoIndex].amountInInventory--;
        weaponManager.inventory.RefreshItemInfo();
        weaponManager.inventory.AddDamageToCurrentItem(2);
    }

    public void CheckForWindow()
    {
        RaycastHit rh;
        // Same window check as the pistol: 50 damage to a `Destroyable` on layer 14 within range.
        if (Physics.Raycast(new Ray(shotSensor.transform.position, shotSensor.transform.forward), out rh, weaponManager.currentWeapon.attackSensorRange, windowMask))
        {
            if (rh.transform.gameObject.layer == 14)
            {
                if (rh.transform.gameObject.GetComponent<Destroyable>())
                {
                    // Window breaking
                    rh.transform.gameObject.GetComponent<Destroyable>().RPC_DealDamage(50, weaponManager.player.GetComponent<NetworkObject>().Id);
                }
            }
        }
    }

    public void ShotRay()
    {
        CheckForWindow();
        GameObject shotPrefab = weaponManager.currentWeapon.ammoTypes[weaponManager.currentWeapon.currentAmmoIndex].shotPrefab;

        shotSensor.Length = weaponManager.currentWeapon.attackSensorRange;
        shotSensor.Pulse();
        AmmoType ammo = weaponManager.currentWeapon.ammoTypes[weaponManager.currentWeapon.currentAmmoIndex];

        if (shotSensor.GetNearestDetection() != null)
        {
            RayHit hit = shotSensor.GetDetectionRayHit(shotSensor.GetNearestDetection());
            bool spawnHit = true;

            GameObject detected = shotSensor.GetNearestDetection();

            // Hit an NPC
            if (detected.GetComponent<NPC_Hitbox>() && !detected.GetComponent<NPC_Hitbox>().assignedNPC.knockedDown)
            {
                // Armored NPCs are neither tazed nor sent the sound, but they still get no impact
                // prefab.
                if (!detected.GetComponent<NPC_Hitbox>().assignedNPC.hasArmor)
                {
                    detected.GetComponent<NPC_Hitbox>().assignedNPC.RPC_Tazed(); // Taze
                    // The sound is spawned at the hit point with no rotation.
                    weaponManager.Runner.Spawn(tazeImpactAudio, hit.Point, Quaternion.identity); // Do not parent
                }

                spawnHit = false;
            }
            // Hit a Player
            else if (detected.GetComponent<FPP_Player>())
            {
                detected.GetComponent<FPP_Player>().RPC_Tazed();
                weaponManager.Runner.Spawn(tazeImpactAudio, hit.Point, Quaternion.identity); // Do not parent
                spawnHit = false;
            }
            else
            {
                spawnHit = true;
            }

            // Spawn damage object at site of impact
            if (spawnHit && shotPrefab != null)
            {
                weaponManager.player.SpawnImpact(shotSensor.GetDetectionRayHit(detected), shotPrefab);
            }
        }
    }
}
