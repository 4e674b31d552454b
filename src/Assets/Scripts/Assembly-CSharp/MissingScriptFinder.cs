using System.Collections.Generic;
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class MissingScriptFinder : MonoBehaviour
{
    // Storage for objects with missing scripts in the scene
    public List<GameObject> objectsWithMissingScripts = new List<GameObject>();

    [ContextMenu("Find Missing Scripts In Scene")]
    [ProButton]
    void FindMissingScripts()
    {
        // Clear any previously stored objects with missing scripts
        objectsWithMissingScripts.Clear();

        // Find all GameObjects in the scene
        GameObject[] allObjects = FindObjectsOfType<GameObject>();
        int missingScriptCount = 0;

        // Iterate through each GameObject in the scene
        foreach (GameObject obj in allObjects)
        {
            // Retrieve all components on the GameObject
            Component[] components = obj.GetComponents<Component>();

            // Check for any null component, indicating a missing script
            foreach (Component component in components)
            {
                if (component == null)
                {
                    // Add to list and increment count
                    objectsWithMissingScripts.Add(obj);
                    missingScriptCount++;
                    Debug.LogWarning("Missing script found in GameObject: " + obj.name, obj);
                    break; // No need to check other components on this GameObject
                }
            }
        }

        // Debug summary
        Debug.Log($"Search complete. Found {missingScriptCount} GameObject(s) with missing scripts.");
    }

    [ProButton]
    void RemoveMissingScripts()
    {

    }


}
