/*
 * Serializable data for one heist location: display and scene data, spawn point choices, required
 * items and a day-based cooldown. The cooldown defaults to three days, and images default to 246.7
 * by 145.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Location
{
    public string locationName;
    public bool translateLocationName;
    public string locationDesc;
    public string securityPref;
    public string sceneLoad;
    public List<Sprite> locationImages;
    public bool canSelectSpawnPoint;
    public List<Sprite> spawnPointImages;
    public List<string> spawnPointNames;
    public bool requireItems;
    public List<Item> requiredItems;

    public bool dayCooldown;
    public bool isOnCooldown;
    public int availableInDays;
    public int daysToCooldown = 3;
    public string dayCooldownPref = "Heist_Cooldown";

    public Vector2 imageSize = new Vector2(246.7f, 145);
}
