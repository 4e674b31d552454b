/*
 * Editor helpers shown as inspector buttons for the linked Computer. They log every entry in its
 * item list that has no drop prefab, and ask a SaveSceneObjects instance in the scene, if one
 * exists, to reload scene objects.
 */
using com.cyborgAssets.inspectorButtonPro;
using UnityEngine;

public class ComputerGetItemScripts : MonoBehaviour
{
    public Computer c;
    
    void Start()
    {
    }
    
    [ProButton]
    public void CheckForEmptyDropPrefabs()
    {
        // Each missing prefab is only logged by object name, and the list itself is not changed.
        foreach (var itemScr in c.itemScripts)
        {
            if (itemScr.itemDropPrefab == null)
            {
                Debug.Log("Empty drop prefab on: " + itemScr.name);
            }
        }
    }

    [ProButton]
    public void LoadSceneObjects()
    {
        var so = FindObjectOfType<SaveSceneObjects>();
        if (so != null)
        {
            so.LoadSceneObjects();
        }
    }

    [ProButton]
    public void ModifyPrefabs()
    {
    }

    [ProButton]
    public void FindItemScripts()
    {
    }

    void Update()
    {
        
    }
}
