using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class NPC_Behaviour : MonoBehaviour //Not Networked
{
    //This is hiding from the system
    [HideInInspector]
    public string location_name;

    //And this is a name for you guys!!! :D <<-------------------------------------
    public string locationName;

    //Hours to behave
    public List<int> hours;
    public Transform pointToReach;

    #region Payload

    public bool randomlySwitchPosition;

    public bool idle1;
    public bool idle2;
    public bool workOn;
    public bool dance;
    public bool drink;

    public bool sidewalkStroll;
    public List<Transform> sidewalkPoints;
    public int currentSidewalkIndex;

    public bool sitAtPoint;
    public bool sleep;
    #endregion

    //Chance to activate
    public int chance = 50;
    //How much the NPC can move from position.
    public float randomPositionRange = 1.5f;

    //Only used for Sleep behavior
    public Transform bedSitPoint;
    public Transform bedSleepPoint;

    void Start()
    {
        location_name = "";

        if (sidewalkStroll)
        {
            location_name = LocalizationManager.GetTranslation("sidewalk stroll");
        }
        else
        {
            location_name += LocalizationManager.GetTranslation(locationName);
        }
    }
}
