/*
 * Shows one item per clothing slot on a networked character, choosing each by a networked index.
 * The state-authority peer sets the indices, either from PlayerPrefs at spawn or through
 * RPC_Change, then sets loaded and shows them through RPC_ApplyCustomization. Other peers wait for
 * loaded before their first Apply, and after that Render re-applies whenever an index differs from
 * the one last shown. SaveCustomization writes the same PlayerPrefs keys that LoadCustomization
 * reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class CharacterCustomization : NetworkBehaviour
{
    public List<GameObject> heads;
    [Networked]
    public int currentHead { get; set; }

    public List<GameObject> torsos;
    [Networked]
    public int currentTorso { get; set; }
    public List<GameObject> pants;
    [Networked]
    public int currentPants { get; set; }
    public List<GameObject> boots;
    [Networked]
    public int currentBoots { get; set; }

    // accessories
    public List<GameObject> bags;
    [Networked]
    public int currentBag { get; set; }
    public List<GameObject> extras;
    [Networked]
    public int currentExtras { get; set; }
    [Networked]
    public bool loaded { get; set; }
    public bool loadOnStart;

    /// <summary>
    /// Starting at -1 makes the first check in Render differ from any valid index; Apply then
    /// records the indices it just showed.
    /// </summary>
    private int appliedHead = -1, appliedTorso = -1, appliedPants = -1, appliedBoots = -1, appliedBag = -1, appliedExtras = -1;

    public override void Spawned()
    {
        Initialize();
    }

    public override void Render()
    {
        // The authority peer never re-applies here, so it shows changes only through Apply calls
        // such as the RPC path.
        if (HasStateAuthority || !loaded) return;
        if (appliedHead != currentHead || appliedTorso != currentTorso || appliedPants != currentPants ||
            appliedBoots != currentBoots || appliedBag != currentBag || appliedExtras != currentExtras)
            Apply();
    }

    private void Initialize()
    {
        // An authority with loadOnStart off starts nothing here and shows nothing until
        // LoadCustomization or RPC_Change runs.
        if (HasStateAuthority && loadOnStart)
        {
            // Wait until the Runner is fully ready
            StartCoroutine(LoadCustomizationWhenReady());
            return;
        }
        else if (!HasStateAuthority)
        {
            StartCoroutine(ApplyWhenLoaded());
        }
    }

    private IEnumerator LoadCustomizationWhenReady()
    {
        // Wait until the object is fully synced and the Runner is running
        while (!Object || !Object.IsValid || !Runner.IsRunning)
        {
            yield return null;
        }

        // Now safe to check HasStateAuthority
        LoadCustomization();
    }

    private IEnumerator ApplyWhenLoaded() {
        while (!Object || !Object.IsValid || !loaded) {
            yield return null;
        }

        Apply();
    }

    public void LoadCustomization()
    {
        if (!HasStateAuthority) return;

        // A missing key reads as 0, so a player with nothing saved gets the first item in each
        // list.
        currentHead = PlayerPrefs.GetInt("Head", 0);
        currentTorso = PlayerPrefs.GetInt("Torso", 0);
        currentPants = PlayerPrefs.GetInt("Pants", 0);
        currentBoots = PlayerPrefs.GetInt("Boots", 0);
        currentBag = PlayerPrefs.GetInt("Bag", 0);
        currentExtras = PlayerPrefs.GetInt("Extras", 0);

        // This is set before the RPC so that remote peers' ApplyWhenLoaded and Render can proceed.
        loaded = true;

        RPC_ApplyCustomization();
    }

    public void SaveCustomization() {
        PlayerPrefs.SetInt("Head", currentHead);
        PlayerPrefs.SetInt("Torso", currentTorso);
        PlayerPrefs.SetInt("Pants", currentPants);
        PlayerPrefs.SetInt("Boots", currentBoots);
        PlayerPrefs.SetInt("Bag", currentBag);
        PlayerPrefs.SetInt("Extras", currentExtras);
    }

    [Rpc]
    public void RPC_Change(int head, int torso, int pants, int boots, int bag, int extras)
    {
        // Only the authority writes the networked indices; any other peer receiving this returns
        // unchanged.
        if (!HasStateAuthority) return;

        currentHead = head;
        currentTorso = torso;
        currentPants = pants;
        currentBoots = boots;
        currentBag = bag;
        currentExtras = extras;
        RPC_ApplyCustomization();
    }

    [Rpc]
    public void RPC_ApplyCustomization()
    {
        Apply();
    }

    public void Apply() {
        ShowOnly(heads, currentHead);
        ShowOnly(torsos, currentTorso);
        ShowOnly(pants, currentPants);
        ShowOnly(boots, currentBoots);

        ShowOnly(bags, currentBag);

        ShowOnly(extras, currentExtras);

        appliedHead = currentHead;
        appliedTorso = currentTorso;
        appliedPants = currentPants;
        appliedBoots = currentBoots;
        appliedBag = currentBag;
        appliedExtras = currentExtras;
    }

    /// <summary>
    /// Every item is hidden first, so for three items an index of 3 or -1 leaves the slot empty.
    /// </summary>
    private static void ShowOnly(List<GameObject> items, int index) {
        foreach (var item in items)
            item.SetActive(false);
        if (index >= 0 && index < items.Count)
            items[index].SetActive(true);
    }
}
