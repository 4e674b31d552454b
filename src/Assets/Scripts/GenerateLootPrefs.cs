/*
 * Groups scene references for loot setup: parent transforms for items and cars, their Posession,
 * and lists of Pickupable and CarController components. ProButton attributes expose its methods as
 * inspector buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using com.cyborgAssets.inspectorButtonPro;

public class GenerateLootPrefs : MonoBehaviour
{
    public Transform itemHolder;
    public Transform carsHolder;

    public Posession assignedPosession;

    public List<Pickupable> items;
    public List<CarController> cars;

    [ProButton]
    public void GetItems()
    {
    }

    [ProButton]
    public void ClearPrefs()
    {
        foreach(Pickupable pb in items)
        {
        }
    }

    [ProButton]
    public void GeneratePrefs()
    {
    }

    [ProButton]
    public void DisplayLootValue()
    {
    }

    public void AddPosessionPrefs()
    {
    }

    [ProButton]
    public void RemoveNetworkRigidbodies()
    {
    }
}
