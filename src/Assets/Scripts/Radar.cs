/*
 * Holds a singleton radar for the scene. Start launches a coroutine that waits until the world is
 * ready and all players have spawned. On the world's state authority, it then checks a trigger
 * sensor for the military receiver and, if it is found, enables radar icons on loose pickupables
 * and cars. A separate selection feature keeps a per-peer list of up to maxSelected radar targets,
 * filled and emptied by RPCs. Each entry gets a UI highlight and a world marker. Update
 * periodically drops entries whose target is gone or has moved too far.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;
using UnityEngine.UI;
using InsaneSystems.Radar;

public class Radar : NetworkBehaviour
{
    /// <summary>
    /// Set true only in the state-authority branch of CheckForReceiver. RadarIcon polls it before
    /// applying receiverIsNearby.
    /// </summary>
    public bool radarLoaded { get; set; }
    [Networked] public bool receiverIsNearby {get;set;}
    public Furniture militaryReceiver;
    private static Radar _instance;
    public TriggerSensor containerItemSensor;
    public GameObject upgradeInstalledUI;

    void Awake()
    {
        // The last Radar to run Awake becomes the instance.
        _instance = this;
    }

    public static Radar Instance
    {
        get
        {
            return _instance;
        }
    }

    void Start()
    {
        StartCoroutine(CheckForReceiver());
    }

    // ==================== MULTI SELECT (2–3 objects) ==========================
    [System.Serializable]
    private class SelectedEntry
    {
        public GameObject target;
        /// <summary>
        /// This is the target's position when it was selected. Update compares against it to
        /// auto-deselect.
        /// </summary>
        public Vector3 startPos;
        public Image ui;
        public GameObject marker;
    }

    [Header("Multi-Select Settings")]
    public int maxSelected = 3;
    /// <summary>
    /// A world-space distance; a target moved more than this from startPos is deselected.
    /// </summary>
    public float deselectMoveThreshold = 1f;
    public float checkInterval = 0.25f;

    /// <summary>
    /// Kept in insertion order, so index 0 is the oldest selection and the first to be evicted.
    /// </summary>
    readonly List<SelectedEntry> _selected = new List<SelectedEntry>();

    public Image selectedUIPrefab;     // assign in inspector
    public Transform selectedUIRoot;   // optional parent object
    public GameObject objectMarker;    // spawn marker object

    /// <summary>
    /// Accumulates deltaTime between selection checks.
    /// </summary>
    float _checkTimer;

    public GameObject SpawnMarkerOnObject(Vector3 position)
    {
        return Instantiate(objectMarker, position, Quaternion.identity);
    }
    // ==================== MULTI SELECT (2–3 objects) ==========================


    public IEnumerator CheckForReceiver()
    {
        WorldManager WM = WorldManager.Instance;
        // Polls every 0.25 s until both readiness checks pass, then waits a further second before
        // reading the sensor.
        while(WM.isReadyToPlay() == false || WM.allPlayersSpawned() == false)
            yield return new WaitForSeconds(0.25f);

        yield return new WaitForSeconds(1f);

        // Gated on WorldManager's authority, not this Radar's own.
        if(WM.HasStateAuthority == true)
        {
            foreach(GameObject intruder in containerItemSensor.Detections)
            {
                // Stops at the first detection whose FurnitureObject belongs to the military
                // receiver.
                if(intruder.GetComponent<FurnitureObject>() && intruder.GetComponent<FurnitureObject>().assignedFurniture == militaryReceiver)
                {
                    receiverIsNearby = true;
                    upgradeInstalledUI.SetActive(true);
                    break;
                }
            }

            if(receiverIsNearby == true)
                FindItemsForRadar();
            radarLoaded = true;
        }
    }

    // -------------------- MULTI-SELECT API --------------------

    [Rpc]
    public void RPC_Unflag(NetworkId networkObjectId)
    {
        NetworkObject no = Runner.FindObject(networkObjectId);  // works server & clients
        if (no == null) return;

        GameObject go = no.gameObject;

        // Targets are kept unique, so the first match is the only one, and removing it ends the
        // search.
        for (int i = _selected.Count - 1; i >= 0; i--)
        {
            if (_selected[i].target == go)
            {
                RemoveSelectedAt(i);
                return;
            }
        }
    }
    // When a RadarButton is clicked locally, the object id is sent to everyone
    [Rpc]
    public void RPC_SpawnMarker(NetworkId networkObjectId)
    {
        // Resolve the NetworkObject from its id (works on server & all clients)
        NetworkObject no = Runner.FindObject(networkObjectId);
        // Ids that do not resolve to an object on this peer are ignored.
        if (no == null) return;

        GameObject go = no.gameObject;

        // Prevent duplicates
        for (int k = 0; k < _selected.Count; k++)
        {
            if (_selected[k].target == go)
                return;
        }

        // Limit size
        if (_selected.Count >= maxSelected)
        {
            // When full, the oldest entry is dropped first. With three held and maxSelected 3, the
            // first one goes before the fourth is added.
            RemoveSelectedAt(0);
        }
        // The icon is searched among this radar's children. A target with no matching icon is not
        // added, though any eviction above has already taken place.
        IconHintData[] allIcons = GetComponentsInChildren<IconHintData>();
        RectTransform iconRect = null;

        // Find icon tied to this object
        foreach (var iconData in allIcons)
        {
            if (iconData.selfRadarObject &&
                iconData.selfRadarObject.gameObject == go)
            {
                iconRect = iconData.GetComponent<RectTransform>();
                break;
            }
        }

        if (iconRect == null) return;

        // Create UI on everyone (client visual)
        Transform parent = selectedUIRoot ? selectedUIRoot : selectedUIPrefab.canvas.transform;
        Image uiClone = Instantiate(selectedUIPrefab, parent, false);
        // Places the highlight over the target's radar icon.
        uiClone.rectTransform.position = iconRect.position;
        uiClone.enabled = true;

        // Marker
        GameObject marker = SpawnMarkerOnObject(go.transform.position);

        _selected.Add(new SelectedEntry
        {
            target = go,
            startPos = go.transform.position,
            ui = uiClone,
            marker = marker
        });
    }

    // -------------------- END MULTI-SELECT API --------------------

    void RemoveSelectedAt(int index)
    {
        // Out-of-range indices are ignored, so callers need no bounds check.
        if (index < 0 || index >= _selected.Count)
            return;

        var e = _selected[index];

        // Unity's null check also treats already-destroyed objects as absent.
        if (e.ui)
            Destroy(e.ui.gameObject);

        if (e.marker)
            Destroy(e.marker);

        _selected.RemoveAt(index);
    }

    void Update()
    {
        _checkTimer += Time.deltaTime;

        // Throttles the scan. With checkInterval 0.25 it runs about four times per second.
        if (_checkTimer < checkInterval)
            return;

        _checkTimer = 0f;

        // Iterating backwards keeps the remaining indices valid after RemoveAt.
        for (int i = _selected.Count - 1; i >= 0; i--)
        {
            var e = _selected[i];
            // A target that was destroyed compares equal to null under Unity's equality, so its
            // entry is removed.
            bool destroyed = e == null || e.target == null;

            if (!destroyed)
                destroyed = Vector3.Distance(e.target.transform.position, e.startPos)
                                > deselectMoveThreshold;

            if (destroyed)
                RemoveSelectedAt(i);
        }
    }

    public void FindItemsForRadar(){
        GameObject[] pickupables = GameObject.FindGameObjectsWithTag("Pickupable");
        GameObject[] vehicles = GameObject.FindGameObjectsWithTag("Car");
        List<GameObject> endingItems = new List<GameObject>();
        // Items the truck's sensor currently detects are collected so they can be left off the
        // radar.
        if(WorldManager.Instance.truckItemsSaver != null)
        {
            foreach(GameObject obj in WorldManager.Instance.truckItemsSaver.sensor.Detections)
            {
                if(obj.GetComponent<Pickupable>() != null)
                    endingItems.Add(obj);
            }
        }
        
        foreach(GameObject pickupable in pickupables)
        {
            // Only pickupables that carry a RadarObject and are not in the truck get an icon.
            if(!endingItems.Contains(pickupable) && pickupable.GetComponent<RadarObject>() != null)
                pickupable.GetComponent<Pickupable>().RPC_EnableRadarIcon();
        }

        foreach(GameObject vehicle in vehicles)
            vehicle.GetComponent<CarTrigger>().RPC_EnableRadarIcon();
    }
}
