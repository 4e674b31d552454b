/*
 * Saves and restores the world poses of Furniture- and Pickupable-tagged scene objects in Easy
 * Save 3 file storage under saveKey. Every public entry point does nothing unless this peer has
 * state authority. Saving gathers the tagged objects, drops excluded ones and, optionally, any
 * without the component named by toSaveType, then writes one SaveObjInstance per object. Loading
 * is deferred: setting tryLoad makes Update poll every 0.25 s until WorldManager reports the world
 * ready and all players spawned. A coroutine then matches each record to a scene ES3 prefab and
 * spawns it through the Fusion runner.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveSceneObjects : NetworkBehaviour
{
    public string saveKey;
    public List<SaveObjInstance> savedInstances;

    public bool saveOnlyOfType = false;
    public string toSaveType;

    /// <summary>
    /// Set from outside; Update clears it after starting a load, or at once on peers without state
    /// authority.
    /// </summary>
    public bool tryLoad;
    private float loadTimer;

    void Update()
    {
        if (tryLoad)
        {
            loadTimer += Time.deltaTime;
            if (loadTimer >= 0.25f)
            {
                loadTimer = 0f;
                // Peers without authority drop the request instead of continuing to poll.
                if (HasStateAuthority == false)
                {
                    tryLoad = false;
                    return;
                }
                if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    LoadSceneObjects();
                    tryLoad = false;
                }
            }
        }
    }

    public void ClearSceneStuff()
    {
        if (HasStateAuthority == false)
            return;
        ES3Settings settings = new ES3Settings(ES3.Location.File);
        if (ES3.KeyExists(saveKey, settings))
        {
            ES3.DeleteKey(saveKey, settings);
        }
    }

    public void SaveSceneStuff(List<GameObject> excludeObjects = null)
    {
        if (!HasStateAuthority) return;
        ES3Settings settings = new ES3Settings(ES3.Location.File);
        GameObject[] furnitureObjects = GameObject.FindGameObjectsWithTag("Furniture");
        GameObject[] pickupableObjects = GameObject.FindGameObjectsWithTag("Pickupable");
        // The list is cleared first so records from an earlier save are not written again.
        savedInstances.Clear();
        List<GameObject> allObjects = new List<GameObject>();
        foreach (GameObject furniture in furnitureObjects)
        {
            allObjects.Add(furniture);
        }
        foreach (GameObject pickupable in pickupableObjects)
        {
            allObjects.Add(pickupable);
        }
        List<GameObject> validToSave = new List<GameObject>();
        foreach (GameObject obj in allObjects)
        {
            if (excludeObjects == null || excludeObjects.Contains(obj) == false)
            {
                if (!saveOnlyOfType)
                {
                    validToSave.Add(obj);
                }
                else if (saveOnlyOfType && obj.GetComponent(toSaveType))
                {
                    validToSave.Add(obj);
                }
            }
        }

        foreach (GameObject obj in validToSave)
        {
            SaveObjInstance newInstance = new SaveObjInstance();
            // Pickupables need a drop prefab carrying ES3Prefab to take this branch. An object
            // matching neither branch is still recorded, with spawnPrefabID left at its default 0.
            if (obj.GetComponent<Pickupable>() && obj.GetComponent<Pickupable>().assignedItem != null && obj.GetComponent<Pickupable>().assignedItem.itemDropPrefab.GetComponent<ES3Internal.ES3Prefab>())
            {
                newInstance.spawnPrefabID = obj.GetComponent<Pickupable>().assignedItem.itemDropPrefab.GetComponent<ES3Internal.ES3Prefab>().prefabId;
                newInstance.damage = obj.GetComponent<Pickupable>().currentDamage;
                newInstance.customProperty = obj.GetComponent<Pickupable>().customProperty;
            }
            else if (obj.GetComponent<FurnitureObject>())
            {
                newInstance.spawnPrefabID = obj.GetComponent<FurnitureObject>().assignedFurniture.prefab.GetComponent<ES3Internal.ES3Prefab>().prefabId;
            }
            // The pose is stored in world space.
            newInstance.position = obj.transform.position;
            newInstance.rotation = obj.transform.rotation;
            savedInstances.Add(newInstance);
        }
        ES3.Save(saveKey, savedInstances, settings);
    }

    public void LoadSceneObjects()
    {
        if (!HasStateAuthority) return;
        StartCoroutine(LoadSceneObjectsCo());
    }

    public IEnumerator LoadSceneObjectsCo()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.File);
        if (ES3.KeyExists(saveKey, settings))
        {
            // If the key is absent, savedInstances keeps whatever it already holds in memory.
            savedInstances = ES3.Load<List<SaveObjInstance>>(saveKey, savedInstances, settings);
        }
        // Candidate prefabs come from the ES3 reference manager of the active scene.
        List<ES3Internal.ES3Prefab> allPrefabs = ES3Internal.ES3ReferenceMgrBase.GetManagerFromScene(SceneManager.GetActiveScene()).prefabs;
        int loadIncremental = 0;
        if (WorldManager.Instance) WorldManager.Instance.loadingItemsCounter++;
        // Spawns are spread across frames only in networked sessions with more than one player.
        // Otherwise every record spawns in a single frame.
        bool useCoroutine = !Runner.IsSinglePlayer && Runner.SessionInfo.PlayerCount > 1;

        foreach (SaveObjInstance savedObj in savedInstances)
        {
            ES3Internal.ES3Prefab chosenPrefab = null;
            // Linear search in which the last prefab with a matching id wins.
            foreach (ES3Internal.ES3Prefab prefab in allPrefabs)
            {
                if (prefab != null)
                {
                    if (prefab.prefabId == savedObj.spawnPrefabID)
                    {
                        chosenPrefab = prefab;
                    }
                }
            }
            bool validPosition = WorldManager.Instance.IsValidPosition(savedObj.position);
            if (chosenPrefab != null && validPosition)
            {
                NetworkObject spawnedObject = Runner.Spawn(chosenPrefab.gameObject, savedObj.position, savedObj.rotation);
                if (spawnedObject.GetComponent<Pickupable>())
                {
                    Pickupable item = spawnedObject.GetComponent<Pickupable>();
                    item.currentDamage = savedObj.damage;
                    item.customProperty = savedObj.customProperty;
                    item.SpawnMarker();
                    item.RPC_SetToKinematic(true);
                }
                loadIncremental++;
                // Only successful spawns count. For example, 12 valid records spawn as 5, a wait,
                // 5, a wait, then 2.
                if (loadIncremental == 5 && useCoroutine)
                {
                    loadIncremental = 0;
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                Debug.LogError("Tried to spawn a null prefab or the position wasn't valid");
            }
        }
        // Pairs with the increment above, so the counter stays raised while this load runs.
        if (WorldManager.Instance) WorldManager.Instance.loadingItemsCounter--;
    }
}

/// <summary>
/// One saved object. Here position and rotation are world space, while SaveTruckItems stores them
/// relative to its own transform.
/// </summary>
[System.Serializable]
public class SaveObjInstance
{
    public long spawnPrefabID;
    public float damage;
    public string customProperty;
    public Vector3 position;
    public Quaternion rotation;
}
