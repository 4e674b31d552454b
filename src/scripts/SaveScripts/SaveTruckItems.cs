/*
 * Persists the objects detected inside a container's trigger sensor and shows a loot pop-up when
 * qualifying loot is placed in it. Saving reparents each detected object under this transform and
 * stores its local pose, so the records are relative to the container. Loading turns those local
 * poses back into world poses against the container's current transform before placing each
 * spawned network object. As in SaveSceneObjects, loading is deferred through tryLoad and polled
 * every 0.25 s until the world is ready and all players have spawned. Only the state-authority
 * peer saves or loads, and WorldManager.loadingItemsCounter stays raised while the load coroutine
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveTruckItems : NetworkBehaviour
{
    /// <summary>
    /// Items that have already had a pop-up, so each item shows one only once while it exists.
    /// </summary>
    private HashSet<Pickupable> shownLootItems = new HashSet<Pickupable>();
    public Micosmo.SensorToolkit.TriggerSensor sensor;
    public bool spawnLootUI = true;
    public List<SaveObjInstance> savedInstances;
    public string saveKey = "containerItems";
    private WorldManager WM;

    public bool tryLoad;
    private float loadTimer;

    private void Start()
    {
        // Cached once here; DetectedNewLoot does nothing while it is null.
        WM = WorldManager.Instance;
    }

    private void Update()
    {
        if (tryLoad)
        {
            loadTimer += Time.deltaTime;
            if (loadTimer >= 0.25f)
            {
                loadTimer = 0f;
                if (HasStateAuthority == false)
                {
                    tryLoad = false;
                    return;
                }
                if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    LoadTruckObjects();
                    tryLoad = false;
                }
            }
        }
    }

    /// <summary>
    /// Acts only on the last element of the sensor's detection list. Nothing is shown until the
    /// local player exists and has played for more than 5 seconds, and only while the possession
    /// info panel is fully transparent.
    /// </summary>
    public void DetectedNewLoot()
    {
        if (WM == null || !WM.isReadyToPlay() || !spawnLootUI) return;
        if (WM.localPlayer != null && WM.localPlayer.playtime > 5f && WM.localPlayer.posessionUI.mainInfoObj.alpha <= 0f)
        {
            List<GameObject> lastDetections = sensor.GetDetections();
            // Unity's overloaded null check removes entries whose objects have been destroyed.
            shownLootItems.RemoveWhere(item => item == null);
            if (lastDetections[lastDetections.Count - 1].GetComponent<Pickupable>())
            {
                Pickupable pickupable = lastDetections[lastDetections.Count - 1].GetComponent<Pickupable>();
                if (shownLootItems.Contains(pickupable)) return;
                // Only loot, VIP or skill-book items flagged displayLootInfoOnPlaced qualify. The
                // item is recorded before the UI is spawned.
                if (pickupable.assignedItem.isLoot || pickupable.assignedItem.isVIPItem || pickupable.assignedItem.isSkillBook)
                {
                    if (pickupable.assignedItem.displayLootInfoOnPlaced)
                    {
                        shownLootItems.Add(pickupable);
                        WM.localPlayer.lootUI.SpawnNewUI(pickupable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares each detection's assigned item with the given one by reference and keeps scanning
    /// after a match. Returns false when nothing is detected.
    /// </summary>
    public bool CheckIfItemInsideTruck(Item item)
    {
        bool found = false;
        if (sensor.Detections.Count > 0)
        {
            foreach (GameObject detection in sensor.Detections)
            {
                if (detection.GetComponent<Pickupable>() && detection.GetComponent<Pickupable>().assignedItem != null)
                {
                    if (detection.GetComponent<Pickupable>().assignedItem == item)
                    {
                        found = true;
                    }
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Unlike save and load, this method has no state-authority check.
    /// </summary>
    public void ClearTruckStuff()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.File);
        if (ES3.KeyExists(saveKey, settings))
        {
            ES3.DeleteKey(saveKey, settings);
        }
    }

    public void SaveTruckObjects(List<GameObject> exclude = null)
    {
        if (!HasStateAuthority) return;
        savedInstances.Clear();
        ES3Settings settings = new ES3Settings(ES3.Location.File);
        List<GameObject> objects = sensor.GetDetections();

        List<GameObject> validToSave = new List<GameObject>();

        if (exclude != null)
        {
            foreach (GameObject obj in objects)
            {
                if (exclude.Contains(obj) == false)
                {
                    validToSave.Add(obj);
                }
            }
        }
        else
        {
            validToSave = objects;
        }

        foreach (GameObject obj in validToSave)
        {
            SaveObjInstance newInstance = new SaveObjInstance();
            // worldPositionStays keeps the object where it is, but its local pose becomes relative
            // to this container, which the lines that store the pose rely on. The object also
            // moves with the container from then on.
            obj.gameObject.transform.SetParent(transform, true);
            // A missing ES3Prefab is only logged, and the record is still added with spawnPrefabID
            // left at 0.
            if (obj.GetComponent<Pickupable>() && obj.GetComponent<Pickupable>().assignedItem != null && obj.GetComponent<Pickupable>().assignedItem.itemDropPrefab != null)
            {
                if (obj.GetComponent<Pickupable>().assignedItem.itemDropPrefab.GetComponent<ES3Internal.ES3Prefab>())
                {
                    newInstance.spawnPrefabID = obj.GetComponent<Pickupable>().assignedItem.itemDropPrefab.GetComponent<ES3Internal.ES3Prefab>().prefabId;
                    newInstance.damage = obj.GetComponent<Pickupable>().currentDamage;
                    newInstance.customProperty = obj.GetComponent<Pickupable>().customProperty;
                }
                else
                {
                    Debug.Log("Cant find ES3 prefab on prefab: " + obj.GetComponent<Pickupable>().assignedItem.itemDropPrefab.name);
                }
            }
            else if (obj.GetComponent<FurnitureObject>() && obj.GetComponent<FurnitureObject>().assignedFurniture != null)
            {
                if (obj.GetComponent<FurnitureObject>().assignedFurniture.prefab.GetComponent<ES3Internal.ES3Prefab>())
                {
                    newInstance.spawnPrefabID = obj.GetComponent<FurnitureObject>().assignedFurniture.prefab.GetComponent<ES3Internal.ES3Prefab>().prefabId;
                }
                else
                {
                    Debug.Log("Cant find ES3 prefab on prefab: " + obj.GetComponent<FurnitureObject>().assignedFurniture.prefab.name);
                }
            }
            // Stored relative to this transform. For example, with the container at (10,0,0),
            // unrotated and unscaled, an item at world (12,1,0) is stored as (2,1,0).
            newInstance.position = obj.transform.localPosition;
            newInstance.rotation = obj.transform.localRotation;
            savedInstances.Add(newInstance);
        }
        ES3.Save(saveKey, savedInstances, settings);
    }

    public void LoadTruckObjects()
    {
        if (!HasStateAuthority) return;
        StartCoroutine(LoadTruckObjectsCo());
    }

    public IEnumerator LoadTruckObjectsCo()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.File);
        if (ES3.KeyExists(saveKey, settings))
        {
            savedInstances = ES3.Load<List<SaveObjInstance>>(saveKey, savedInstances, settings);
        }
        List<ES3Internal.ES3Prefab> allPrefabs = ES3Internal.ES3ReferenceMgrBase.GetManagerFromScene(SceneManager.GetActiveScene()).prefabs;
        int loadIncremental = 0;
        if (WorldManager.Instance) WorldManager.Instance.loadingItemsCounter++;
        bool useCoroutine = !Runner.IsSinglePlayer && Runner.SessionInfo.PlayerCount > 1;

        foreach (SaveObjInstance savedObj in savedInstances)
        {
            ES3Internal.ES3Prefab chosenPrefab = null;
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
            // Receives the stored container-local position.
            bool validPosition = WorldManager.Instance.IsValidPosition(savedObj.position);
            if (chosenPrefab != null && validPosition)
            {
                // The object spawns with no pose given and is placed afterwards from the world
                // pose computed below.
                NetworkObject spawnedObject = Runner.Spawn(chosenPrefab.gameObject, null, null);
                // A temporary object is parented here, given the saved local pose, then unparented
                // keeping its world pose. For example, stored (2,1,0) with the container at
                // (50,0,0) turned 90° about Y gives the world position (50,1,-2).
                GameObject dummyObject = Instantiate(new GameObject());
                dummyObject.transform.SetParent(transform);
                dummyObject.transform.localRotation = savedObj.rotation;
                dummyObject.transform.localPosition = savedObj.position;
                dummyObject.transform.SetParent(null, true);
                var dummyPos = dummyObject.transform.position;
                var dummyRot = dummyObject.transform.rotation;
                spawnedObject.transform.position = dummyPos;
                spawnedObject.transform.rotation = dummyRot;
                Destroy(dummyObject.gameObject);

                if (spawnedObject.GetComponent<Pickupable>())
                {
                    Pickupable item = spawnedObject.GetComponent<Pickupable>();
                    item.currentDamage = savedObj.damage;
                    item.customProperty = savedObj.customProperty;
                    item.SpawnMarker();
                    item.RPC_SetToKinematic(true);
                }
                loadIncremental++;
                // Same batching as SaveSceneObjects: after every 5 successful spawns, it yields to
                // the end of the frame in multi-player sessions.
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
        if (WorldManager.Instance) WorldManager.Instance.loadingItemsCounter--;
    }
}
