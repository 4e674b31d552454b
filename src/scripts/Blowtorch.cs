/*
 * Drives a blowtorch held by a player. Pointed at an alarm box, it wears the box down and shows
 * the progress in a small UI. Pointed at an NPC hitbox, it deals timed damage instead. Only the
 * peer with state authority pulses the sensor, applies damage, wears the item and makes noise.
 * Every peer runs the light, sound and particle effects from the shared `manager.attacking` flag.
 */
using Fusion;
using I2.Loc;
using Micosmo.SensorToolkit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Blowtorch : MonoBehaviour
{
    public NetworkObject networkObj;
    public WeaponManager manager;
    public Light torchLight;
    public AudioSource torchSound;
    public ParticleSystem torchVFX;
    public bool onlyWorkForOthers;

    // UI
    public RaySensor blowtorchSensor;
    public CanvasGroup blowtorchUI;
    public TextMeshProUGUI blowtorchProgressTxt;
    public Image fill;

    /// <summary>
    /// Seconds the attack has been held, reset to 0 on release. `Update` and `BlowtorchUI` both
    /// ignore the first 0.4 s of a hold.
    /// </summary>
    private float workTimer;
    /// <summary>
    /// Counts up only while attacking. Each time it passes 0.5 s, 10 damage is dealt, so a steady
    /// hold gives about 20 damage per second.
    /// </summary>
    private float npcDmgTimer;

    /// <summary>
    /// Cycles from 0 to 0.1 s to make the light flicker between two target intensities.
    /// </summary>
    private float lightTimer;

    public bool makeNoise = true;
    public float extraSpeedMulti = 1;

    // Do not destroy
    private void OnEnable()
    {
        // Reset to the defaults on every enable, so an upgrade that has since turned off no longer
        // applies.
        makeNoise = true;
        extraSpeedMulti = 1;

        foreach (var b in WorldManager.Instance.bonusManager.allBonuses)
        {
            // Acetylene upgrade
            if (b.isActive && b.blowtorchUpgrade == true)
            {
                // The first active bonus with `blowtorchUpgrade` makes the torch 1.25 times faster
                // and silent. The loop stops there, so further matches change nothing.
                extraSpeedMulti = 1.25f;
                makeNoise = false;
                break;
            }
        }
    }

    public void BlowtorchUI()
    {
        blowtorchSensor.Pulse();
        GameObject blowtorchFocus = blowtorchSensor.GetNearestDetection();
        if (blowtorchFocus == null)
        {
            blowtorchUI.gameObject.SetActive(false);
            return;
        }

        // If we're using the blowtorch on an alarm box
        if (blowtorchFocus.GetComponent<BlowtorchObject>())
        {
            if (blowtorchFocus.GetComponent<BlowtorchObject>().destroyed == false)
            {
                BlowtorchObject tempObj = blowtorchFocus.GetComponent<BlowtorchObject>();

                blowtorchProgressTxt.text = LocalizationManager.GetTranslation("progress", true, 0, true, false, null, null, true)
                + ": " + Mathf.RoundToInt(tempObj.damage).ToString() + "%";
                // Damage is read on a 0–100 scale. For example, damage 30 shows "30%" and a fill
                // of 0.7.
                fill.fillAmount = 1 - (tempObj.damage / 100);

                if (manager.attacking && workTimer > 0.4f)
                {
                    // Runs every frame while the attack is held past 0.4 s, passing 1 or 1.25 as
                    // the amount.
                    tempObj.AddDamage(extraSpeedMulti);
                }
                // The UI stays hidden while the player has a message on screen.
                blowtorchUI.gameObject.SetActive(!manager.player.messageShow);
            }
            else
            {
                blowtorchUI.gameObject.SetActive(false);
            }
        }
        // Attacking an NPC
        else if (blowtorchFocus.GetComponent<NPC_Hitbox>())
        {
            blowtorchUI.gameObject.SetActive(false);
            if (manager.attacking)
            {
                npcDmgTimer += Time.deltaTime;
                if (npcDmgTimer > 0.5f) // DAMAGE PER DURATION OF CLICK DOWN
                {
                    // Reset to zero rather than reduced by 0.5, so any time past the threshold is
                    // dropped.
                    npcDmgTimer = 0;

                    // The false blocks saving for this specific damage
                    blowtorchFocus.GetComponent<NPC_Hitbox>().DealDamage(10, false, false); // Damage
                }
            }
            else
            {
                // Releasing resets the timer, so the next hold waits a full 0.5 s before its first
                // hit.
                npcDmgTimer = 0;
            }
        }
        else
        {
            blowtorchUI.gameObject.SetActive(false);
        }
    }


    private void Update()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // On the owning peer this copy only turns its light off. The effects then play only on
        // other peers' copies.
        if (onlyWorkForOthers && networkObj.HasStateAuthority)
        {
            torchLight.enabled = false;
            return;
        }

        // Only the state authority detects targets and applies damage. Other peers just render the
        // effects.
        if (networkObj.HasStateAuthority)
        {
            BlowtorchUI();
        }

        if (manager.attacking)
        {
            torchLight.enabled = true;
            workTimer += Time.deltaTime;
            if (workTimer > 0.4f)
            {
                lightTimer += Time.deltaTime;

                if (networkObj.HasStateAuthority)
                {
                    // Wears the held item by 1.75 per second of use. For example, 10 s of work
                    // adds 17.5.
                    manager.inventory.AddDamageToCurrentItem(Time.deltaTime * 1.75f); // Damage Hacking Device

                    if (makeNoise)
                    {
                        manager.player.UsingLoudItem(); // Make Noise
                    }
                }

                if (!torchSound.isPlaying) torchSound.Play();
                torchSound.volume = Mathf.Lerp(torchSound.volume, 0.5f, Time.deltaTime * 20);


                if (!torchVFX.isPlaying)
                {
                    torchVFX.Emit(1);
                    torchVFX.Play();
                }
                // Wrapping at 0.1 s gives a flicker period of 0.1 s: the light heads toward 0.75
                // in the second half and toward 2 in the first half.
                if (lightTimer > 0.1f) lightTimer = 0;
                if (lightTimer > 0.05f)
                {
                    torchLight.intensity = Mathf.Lerp(torchLight.intensity, 0.75f, Time.deltaTime * 10);
                }
                else
                {
                    torchLight.intensity = Mathf.Lerp(torchLight.intensity, 2, Time.deltaTime * 10);
                }
            }
        }
        else
        {
            workTimer = 0;
            if (torchVFX.isPlaying)
            {
                torchVFX.Stop();
            }           
            torchLight.intensity = Mathf.Lerp(torchLight.intensity, 0, Time.deltaTime * 20);

            // Stops only once the fade below has brought the volume to 0. A new hold fades back in
            // from wherever the volume was.
            if (torchSound.isPlaying && torchSound.volume <= 0.0f) torchSound.Stop();
            torchSound.volume = Mathf.Lerp(torchSound.volume, 0, Time.deltaTime * 15);
        }
    }

    private void OnDisable()
    {
        // Hides the UI when the torch is put away, so the last progress readout does not linger.
        if (blowtorchUI != null)
        {
            blowtorchUI.gameObject.SetActive(false);
        }
    }
}
