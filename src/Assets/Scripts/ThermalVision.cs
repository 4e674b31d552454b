/*
 * Switches thermal vision on after a delay and off at once: ActivateVision starts a countdown that
 * Update finishes by calling ThermalOnOff(true), which hides the hands, enables the color filter,
 * plays the UI fade and highlights every registered ThermalObject; DisableVision undoes all of it.
 */
using UnityEngine;

public class ThermalVision : MonoBehaviour
{
    bool activate;
    float activateDelay;
    public FPP_Player player;
    public CameraFilterPack_Colors_Adjust_ColorRGB thermalEffect;
    public HandSway handSway;
    public bool thermalActive;
    bool thermalWasActivated;

    public void ActivateVision(float delay = 0.5f)
    {
        activate = true;
        activateDelay = delay;
    }

    public void DisableVision()
    {
        activate = false;
        thermalActive = false;

        ThermalOnOff(false);
    }

    public void ThermalOnOff(bool onOff)
    {
        if(onOff)
        {
            handSway.HideHands(true);

            thermalEffect.enabled = true;
            thermalWasActivated = true;

            player.fadeUI.Stop();
            player.fadeUI.Play();

            foreach (ThermalObject t in WorldManager.Instance.thermalObjects)
            {
                // Entries whose objects were destroyed after registering compare equal to null in
                // Unity and are skipped.
                if(t != null)
                    t.Activate(true);
            }
        }
        else
        {
            handSway.HideHands(false);

            thermalEffect.enabled = false;

            // The fade replays only when turning off after a real activation, so calling
            // DisableVision while already off gives no flash.
            if(thermalWasActivated)
            {
                player.fadeUI.Stop();
                player.fadeUI.Play();

                thermalWasActivated = false;
            }

            foreach (ThermalObject t in WorldManager.Instance.thermalObjects)
            {
                if(t != null)
                    t.Activate(false);
            }
        }
    }

    void Update()
    {
        if (activate)
        {
            activateDelay -= Time.deltaTime;
            if (activateDelay <= 0)
            {
                activateDelay = 0;

                // thermalActive makes the switch-on happen once per activation; it stays set until
                // DisableVision clears it.
                if (!thermalActive)
                {
                    thermalActive = true;
                    ThermalOnOff(true);
                }
            }
        }
    }

    public void OnGUI()
    {
    }
}
