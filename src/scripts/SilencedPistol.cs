/*
 * Fires one silenced pistol shot per call to `TriggerAttack`. First, a plain physics raycast
 * damages a window in the line of fire. Then the ray sensor's nearest detection is handled by
 * type: NPCs are hurt or knocked down, players and networked props receive RPCs, and other static
 * surfaces get an impact prefab. After the shot the camera kicks, the animation restarts, a
 * networked muzzle effect spawns, one round of the current ammo type is removed and the item is
 * worn by 5.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class SilencedPistol : MonoBehaviour
{
    
    public WeaponManager weaponManager;
    public AddForceToCamera cameraForce;
    public Animation pistolAnim;
    public NetworkObject muzzlePrefab;
    public Transform spawnMuzzlePos;
    public RaySensor shotSensor;
    public LayerMask windowMask;

    // Do not destroy
    private void OnEnable()
    {
        // Stops any clip that is playing when the pistol is enabled.
        pistolAnim.Stop();
    }

    public void TriggerAttack()
    {
        ShotRay();
        cameraForce.Animate();

        // Stopping first restarts the clip from its beginning even if the last shot's clip is
        // still playing.
        pistolAnim.Stop();
        pistolAnim.Play();

        weaponManager.Runner.Spawn(muzzlePrefab, spawnMuzzlePos.position, spawnMuzzlePos.rotation);

        // Takes the round from the ammo type selected by `currentAmmoIndex` and refreshes the
        // inventory display to match.
        weaponManager.currentWeapon.ammoTypes[weaponManager.currentWeapon.currentAmmoIndex].amountInInventory--;
        weaponManager.inventory.RefreshItemInfo();
        weaponManager.inventory.AddDamageToCurrentItem(5);
    }

    public void CheckForWindow()
    {
        RaycastHit rh;
        // This is separate from the sensor: it only hits layers in `windowMask` within the
        // weapon's range, so a window in the line of fire takes damage whatever the sensor
        // reports.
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

        // The sensor length is set before the pulse, so the detection range follows the current
        // weapon.
        shotSensor.Length = weaponManager.currentWeapon.attackSensorRange;
        shotSensor.Pulse();
        AmmoType ammo = weaponManager.currentWeapon.ammoTypes[weaponManager.currentWeapon.currentAmmoIndex];

        if (shotSensor.GetNearestDetection() != null)
        {
            RayHit hit = shotSensor.GetDetectionRayHit(shotSensor.GetNearestDetection());
            bool spawnHit = true;

            GameObject detected = shotSensor.GetNearestDetection();

            // Hit an NPC
            if (detected.GetComponent<NPC_Hitbox>())
            {
                if (!detected.GetComponent<NPC_Hitbox>().assignedNPC.knockedDown)
                {
                    // The damage flag passed is true only when the hitbox has no armor.
                    detected.GetComponent<NPC_Hitbox>().DealDamage(weaponManager.currentWeapon.attackDamageToNPC, !detected.GetComponent<NPC_Hitbox>().hasArmor, true); // Damage
                }
                // Knock down NPC if pistol shot
                else if (detected.GetComponent<NPC_Hitbox>().assignedNPC.canGetUp)
                {
                    // A knocked-down NPC takes no damage. It is knocked down again only if it
                    // could otherwise get up.
                    detected.GetComponent<NPC_Hitbox>().assignedNPC.RPC_KnockDown(); // Damage makes us super stop.
                }

                // Blood is spawned for every NPC hit, even when neither branch above applied.
                weaponManager.SpawnBloodAtRayHit(hit, detected.GetComponent<NPC_Hitbox>().assignedNPC.hitPrefab);
                spawnHit = false;
            }
            // Hit a Player
            else if (detected.GetComponent<FPP_Player>())
            {
                // Players are sent 999 damage.
                detected.GetComponent<FPP_Player>().RPC_DealDamage(999);
                spawnHit = false; // Do not spawn a hit if we hit a player
            }
            // Break a barricade
            else if (detected.GetComponent<Destroyable>())
            {
                // Barricades take 25 damage, half the window amount.
                detected.GetComponent<Destroyable>().RPC_DealDamage(25, weaponManager.player.GetComponent<NetworkObject>().Id);
                spawnHit = false;
            }
            else if (detected.GetComponent<LaserAlarm>())
            {
                // Shooting a laser alarm, a motion sensor or a smoke detector sends its RPC. The
                // motion sensor is triggered at the shooter's position.
                detected.GetComponent<LaserAlarm>().RPC_SetDisabled(false);
                spawnHit = false;
            }
            else if (detected.GetComponent<MotionSensor>())
            {
                detected.GetComponent<MotionSensor>().RPC_TriggerAlarm(weaponManager.player.transform.position);
                spawnHit = false;
            }
            else if (detected.GetComponent<SmokeDetector>())
            {
                detected.GetComponent<SmokeDetector>().RPC_SetDisabled();
                spawnHit = false;
            }
            else
            {
                spawnHit = true;
            }

            // Spawn damage object at site of impact
            if (spawnHit && shotPrefab != null && detected.isStatic)
            {
                weaponManager.player.SpawnImpact(shotSensor.GetDetectionRayHit(detected), shotPrefab);
            }
        }
    }
}
