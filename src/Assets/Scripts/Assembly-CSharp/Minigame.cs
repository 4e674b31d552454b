/*
 * Serializable inspector data: an item paired with its minigame object, and a placeholder text
 * paired with the key name that replaces it.
 */
using UnityEngine;

[System.Serializable]
public class Minigame
{
    public Item associatedItem;
    public GameObject minigameObject;
}

[System.Serializable]
public class MinigameKey
{
    [SerializeField]
    public string key = "{key1}";
    [SerializeField]
    public string keyToReplaceWith = "rewired_key";
}
