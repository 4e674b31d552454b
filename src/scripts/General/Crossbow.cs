/*
 * Runs a networked crossbow. On enable it shows or hides the loaded dart according to the stock of
 * the selected ammo type. TriggerShot spends one dart, spawns a networked sound, hides the dart
 * and calls ShotRay. ShotRay first raycasts for windows, then pulses the ray sensor and acts on
 * the nearest detection according to which component it carries. If the weapon is still current
 * and darts remain, TriggerReload sets isLoaded and checkReload, and Update shows the dart again
 * after more than 0.5 seconds.
 */
using UnityEngine;
using Fusion;
using Micosmo.SensorToolkit;
using Battlehub.MeshDeformer2;
using System.Runtime.InteropServices.ComTypes;

public class Crossbow : MonoBehaviour
{
    /// <summary>
    /// Supplies the network runner, the owning player, the inventory and the currently equipped
    /// weapon.
    /// </summary>
    public WeaponManager wepManager;
    public Weapon weapon;
    public Transform dartObj;

    public Animation slingAnim;

    public MeshDeformer meshRebuilder;

    public NetworkObject shootSound;
    public NetworkObject hackDartSound;

    public AddForceToCamera cameraForce;

    public LayerMask windowMask;

    /// <summary>
    /// Its Length is overwritten with weapon.attackSensorRange on every shot before pulsing.
    /// </summary>
    public RaySensor shotSensor;

    /// <summary>
    /// Damage dealt to a Destroyable found by the sensor; the window raycast uses its own fixed
    /// amount.
    /// </summary>
    public float dmgToObjects = 30;
    
    public bool isLoaded;
    public bool checkReload;
    /// <summary>
    /// Accumulates only while checkReload is set, and is reset to zero when the dart reappears.
    /// </summary>
    float reloadTime;

    void OnEnable()
    {
        meshRebuilder.WrapAndDeformAll();

        // With zero darts left of the selected type, the empty "dartShot" pose is shown instead of
        // the loaded one.
        if (weapon.ammoTypes[weapon.currentAmmoIndex].amountInInventory > 0)
        {
            isLoaded = true;
            dartObj.gameObject.SetActive(true);
            slingAnim.Play("dartLoaded");
        }
        else
        {
            isLoaded = false;
            dartObj.gameObject.SetActive(false);
            slingAnim.Play("dartShot");
        }
    }

    public void SpawnHackDartSound(Vector3 position)
    {
        // Spawned through the network runner rather than instantiated locally, with identity
        // rotation.
        wepManager.Runner.Spawn(hackDartSound, position, Quaternion.identity);
    }

    public void CheckForWindow()
    {
        RaycastHit hit;
        // A separate physics ray along the sensor's forward axis, limited to windowMask and the
        // weapon range, so windows are handled whatever the sensor reports.
        if (Physics.Raycast(new Ray(shotSensor.transform.position, shotSensor.transform.forward), out hit, weapon.attackSensorRange, windowMask))
        {
            // Only hits on layer 14 that carry a Destroyable take damage.
            if (hit.transform.gameObject.layer == 14)
            {
                if(hit.transform.gameObject.GetComponent<Destroyable>())
                {
                    // Damage is attributed to the shooting player's network object id.
                    hit.transform.gameObject.GetComponent<Destroyable>().RPC_DealDamage(50, wepManager.player.GetComponent<NetworkObject>().Id);
                }
            }
        }
    }

    public void ShotRay()
    {
        GameObject shotPrefab = weapon.ammoTypes[weapon.currentAmmoIndex].shotPrefab;

        CheckForWindow();

        shotSensor.Length = weapon.attackSensorRange;
        shotSensor.Pulse();
        AmmoType ammoType = weapon.ammoTypes[weapon.currentAmmoIndex];

        // Only the nearest detection is handled, and the branches below are tested in order, so
        // the first matching component decides the effect.
        if (shotSensor.GetNearestDetection() != null) //detection != null
        {
            bool spawnImpact = true;

            GameObject detection = shotSensor.GetNearestDetection();

            if (detection.GetComponent<NPC_Hitbox>()) //Have to start with hitboxes, as the rest of the things have childObjects
            {
                // Hitboxes never get an impact effect; only sleep ammo against an unarmored hitbox
                // knocks the NPC down and advances the challenge.
                spawnImpact = false;
                if(ammoType.sleep)
                {
                    if(!detection.GetComponent<NPC_Hitbox>().hasArmor)
                    {
                        detection.GetComponent<NPC_Hitbox>().assignedNPC.RPC_KnockDown(1, 0, false);
                        WorldManager.Instance.challengesManager.RPC_AdvanceChallenge("npc_feel_asleep");
                    }
                }
            }
            else if (detection.GetComponent<SecurityCamera>())
            {
                // Camera and keypad hits leave spawnImpact true, so they still get an impact
                // effect when the object is static.
                if (ammoType.hackElectronic)
                {
                    detection.GetComponent<SecurityCamera>().RPC_SetDisabled();

                    SpawnHackDartSound(detection.transform.position);
                }
            }
            else if (detection.GetComponent<Keypad>())
            {
                if (ammoType.hackElectronic)
                {
                    detection.GetComponent<Keypad>().RPC_Unlocked(false);
                    SpawnHackDartSound(detection.transform.position);
                    SteamAchievementManager.UnlockAchievement("CROSSBOW_DISABLE_PANEL");
                }
            }
            else if (detection.GetComponent<FPP_Player>())
            {
                if (ammoType.sleep)
                {
                    // The amount depends only on the ammo's sleep flag.
                    detection.GetComponent<FPP_Player>().RPC_DealDamage(999);
                }
                else
                {
                    detection.GetComponent<FPP_Player>().RPC_DealDamage(25);
                }

                spawnImpact = false;
            }
            else if (detection.GetComponent<LaserAlarm>())
            {
                if (ammoType.hackElectronic)
                {
                    detection.GetComponent<LaserAlarm>().RPC_SetDisabled(false);
                    SpawnHackDartSound(detection.transform.position);
                }
                spawnImpact = false;
            }
            else if (detection.GetComponent<SmokeDetector>())
            {
                if (ammoType.hackElectronic)
                {
                    detection.GetComponent<SmokeDetector>().RPC_SetDisabled();
                    SpawnHackDartSound(detection.transform.position);
                }

                spawnImpact = false;
            }
            else if (detection.GetComponent<MotionSensor>())
            {
                if (ammoType.hackElectronic)
                {
                    detection.GetComponent<MotionSensor>().RPC_SetDisabled();
                    SpawnHackDartSound(detection.transform.position);
                }

                spawnImpact = false;
            }
            else if (detection.GetComponent<Destroyable>())
            {
                detection.GetComponent<Destroyable>().RPC_DealDamage(dmgToObjects, wepManager.player.GetComponent<NetworkObject>().Id);
                spawnImpact = false;
            }
            else
            {
               // Objects matching none of the components above only get the impact effect.
               spawnImpact = true;
            }

            if(spawnImpact)
            {
                // Impacts appear only on static objects, placed at the sensor's ray hit for that
                // detection.
                if (detection.isStatic)
                {
                    wepManager.player.SpawnImpact(shotSensor.GetDetectionRayHit(detection), shotPrefab);
                }
            }
        }
    }

    public void TriggerShot()
    {
        // With no darts nothing happens: no recoil, sound, ammo change or ray.
        if(weapon.ammoTypes[weapon.currentAmmoIndex].amountInInventory <= 0)
        {
            return;
        }
        cameraForce.Animate();

        // The dart is spent before the ray, so a shot with 1 dart left ends at 0 and no reload
        // follows.
        weapon.ammoTypes[weapon.currentAmmoIndex].amountInInventory--;

        wepManager.Runner.Spawn(shootSound, transform.position, Quaternion.identity);

        dartObj.gameObject.SetActive(false);
        slingAnim.Play("dartShot");
        isLoaded = false;

        ShotRay();

        // Item wear is added on every shot that fires, whether or not anything was hit.
        wepManager.inventory.AddDamageToCurrentItem(4);

        // If the player switched weapons during the shot, reload and the inventory refresh are
        // skipped.
        if (wepManager.currentWeapon != weapon)
            return;

        // Example: 3 darts become 2 after the shot, so a reload is started.
        if (weapon.ammoTypes[weapon.currentAmmoIndex].amountInInventory > 0)
        {
            TriggerReload();
        }

        wepManager.inventory.RefreshItemInfo();
    }

    public void TriggerReload()
    {
        wepManager.attacking = false;
        wepManager.TriggerReload(2);
        // isLoaded is set at once, but the dart only becomes visible after Update's delay.
        isLoaded = true;

        checkReload = true;
    }

    void Update()
    {
        if(checkReload)
        {
            // Switching away cancels the pending dart display.
            if(wepManager.currentWeapon != weapon)
            {
                checkReload = false;
                return;
            }

            reloadTime += Time.deltaTime;

            // Strictly greater than 0.5 s, about 31 frames at 60 fps.
            if(reloadTime > 0.5f)
            {
                reloadTime = 0;
                checkReload = false;

                if (isLoaded)
                {
                    dartObj.gameObject.SetActive(true);
                    slingAnim.Play("dartLoaded");
                }
            }
        }
    }
}
