/*
 * Four times a second, checks whether the local player lies inside this spot light's cone, storing
 * the angle and playerInRange. The test compares the angle between the light's forward and the
 * direction to the player with spotAngle divided by angleDivideBy, and the default of 2 gives the
 * half-angle. Start can also add the light to the local player's allLights list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpotlightAngle : MonoBehaviour
{
    WorldManager WM;
    Light light;
    public float angle;
    public float angleDivideBy = 2f;
    public bool playerInRange;
    public bool addToPlayerOnStart;

    float checkAngleTimer;
 
    /// <summary>
    /// Waits one end-of-frame if the WorldManager instance isn't set yet, then reads it once.
    /// Update returns early while WM or the local player is null.
    /// </summary>
    IEnumerator Start()
    {
        if (WorldManager.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        light = GetComponent<Light>();
        WM = WorldManager.Instance;
        if (addToPlayerOnStart)
        {
            if (WM.localPlayer != null)
            {
                if (!WM.localPlayer.allLights.Contains(light))
                {
                    WM.localPlayer.allLights.Add(light);
                }
            }
        }
    }

    void Update()
    {
        checkAngleTimer += Time.deltaTime;
        if (checkAngleTimer >= 0.25f)
        {
            checkAngleTimer = 0f; 

            if (WM == null)
            {
                return;
            }

            if (WM.localPlayer == null)
            {
                return;
            }

            Vector3 dir = (WM.localPlayer.transform.position - transform.position);
            angle = Vector3.Angle(dir, transform.forward);
            // A 60° spot with a divisor of 2 gives a 30° limit, so a player at 25° is in range and
            // one at 35° is not. Only direction is checked, not distance.
            if (angle < light.spotAngle / angleDivideBy)
            {
                playerInRange = true;
            }
            else
            {
                playerInRange = false;
            }
        }
    }
}
