/*
 * Holds scene transforms for the truck, player, drone, leave, lobby-camera and scoreboard
 * positions at one location.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets Unity save and edit these fields inline within any component holding this object.
/// </summary>
[System.Serializable]
public class LocationSpawnPoint
{
    public Transform truckSpawnPoint;
    public List<Transform> playerSpawns;
    public Transform droneSpawn;
    public Transform droneFastSpawn;
    public Transform droneDeliveryPoint;
    public Transform leavePoint;
    public Transform lobbyCamPosOnLeave;
    public Transform pvpScoreboardPoint;
}
