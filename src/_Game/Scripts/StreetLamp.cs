/*
 * Turns a street lamp's lights off once daytime arrives. Every five seconds while the lights are
 * active, it reads the time of day. At 5.5 or later, when it isn't night, it hides the lights
 * object and swaps the mesh to the off material.
 */
using UnityEngine;

public class StreetLamp : MonoBehaviour
{
    WorldManager WM;
    public GameObject lightsObj;
    public MeshRenderer mesh;
    public Material lightOffMat;
    float checkHour;


    void Start()
    {
        WM = WorldManager.Instance;
    }

    void Update()
    {
        // Once the lights are hidden, this early return ends all checks, and nothing here turns
        // them back on.
        if (!lightsObj.activeInHierarchy)
        {
            return;
        }

        checkHour += Time.deltaTime;
        if (checkHour > 5f)
        {
            checkHour = 0f;
            // A time of 6.0 with isNight false switches the lamp off; 5.0 keeps it on.
            if(WM.enviro.Time.GetTimeOfDay() >= 5.5f && !WM.enviro.isNight)
            {
                lightsObj.gameObject.SetActive(false);
                mesh.material = lightOffMat;
            }

        }
    }
}
