/*
 * Drives a networked police car to where a player was last reported, watches the nearest living
 * player, and brings a policeman to the scene. On the state-authority peer, Update moves the car
 * through three phases: goToCrime, then arrived, then ArrivedAtScene, which spawns the policeman.
 * LeaveLocation later switches it to leaving, which drives it back and despawns it. PoliceManager
 * state is shared throughout: lastSeenPosition sets where the car drives, and this car's index in
 * spawnedPolice chooses the policeman. Sounds and siren visuals go out to all peers by RPC, and
 * every peer animates the wheels and engine from the networked carVelocity.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class PoliceCar : NetworkBehaviour
{
    public Pathfinding.RichAI myAI;

    public AudioSource sirenSound;
    /// <summary>
    /// Captured in Start. Update fades the siren toward this volume, or toward a tenth of it while
    /// time is paused.
    /// </summary>
    private float sirenOriVol;

    public Transform policemanSpawnPosition;
    public List<NetworkObject> policemen; // spawn different policemen during different stages of crime / chase level
    public NetworkObject spawnedPoliceman;
    public Micosmo.SensorToolkit.RaySensor spotSensor;

    /// <summary>
    /// Refreshed every half second by GetNearestPlayer. It is null when there is no living player.
    /// </summary>
    private FPP_Player nearestPlayer;
    private float nearestPlayerTimer;

    public bool seesPlayer;
    private float sightTimer;
    private float goToSceneSightTimer;

    /// <summary>
    /// Written only by the authority peer, so that every peer can spin the wheels and set the
    /// engine sound.
    /// </summary>
    [Networked] public float carVelocity { get; set; }
    private float carVelocityLerp;
    private float endOfPathTimer;

    public List<Transform> wheels;

    public bool goToCrime;
    private float goToCrimeTimer;

    public bool leaving;
    public bool arrived;
    private float arrivedTimer;

    public Micosmo.SensorToolkit.RangeSensor otherCarsSensor;
    private float carsSensorTimer;


    public GameObject sirensActive;
    public GameObject sirensDisabled;
    public AudioSource sfx;
    public AudioClip carDoorOpen;
    public AudioClip shortSiren;
    public AudioSource engineSound;

    /// <summary>
    /// Set in Start to the last living player in allPlayers order. It is the final fallback
    /// destination while driving to the scene.
    /// </summary>
    Vector3 localPlayerPos;
    Vector3 spawnPos;
    /// <summary>
    /// Stops TryPlaySiren from acting more than once for this car.
    /// </summary>
    bool playedSiren;

    PoliceManager PM;
    WorldManager WM;
    private void Start()
    {
        if (WorldManager.Instance == null) return;

        WM = WorldManager.Instance;
        PM = WM.policeManager;
        spawnPos = transform.position;
        sirenOriVol = sirenSound.volume;
        if (Runner.IsSinglePlayer) GetComponent<NetworkTransform>().enabled = false;
        if (HasStateAuthority)
        {
            // Difficulty preset 0 lowers sightMulti to 0.75. Any active bonus with
            // disableCopCarSight sets it to zero, which keeps seesPlayer false and so stops both
            // sight timers.
            if (WM.difficultyManager.currentPreset == 0) sightMulti = 0.75f;
            sightDistanceMulti = WM.difficultyManager.GetCurrentPreset().npcSpotMultiplier;
            foreach (var bonus in WM.bonusManager.allBonuses)
            {
                if (bonus.isActive && bonus.disableCopCarSight) sightMulti = 0f;
            }
            foreach (var player in WM.allPlayers)
            {
                if (!player.GetComponent<FPP_Player>().isDead) localPlayerPos = player.transform.position;
            }
            GoToCrimeScene();
        }
        else
        {
            // The navmesh cut stays enabled only on this car's authority copy.
            GetComponent<Pathfinding.NavmeshCut>().enabled = false;
        }
    }

    /// <summary>
    /// Uses nearestPlayer.transform, so nearestPlayer must not be null. Update calls this only
    /// inside a branch where it is set.
    /// </summary>
    public void TryPlaySiren()
    {
        if (!playedSiren)
        {
            RPC_SirenSound();
            playedSiren = true;
            // update player's last seen position
            PM.RPC_ForceUpdateLastPosition(nearestPlayer.transform.position);
            // The message reaches players within 30 units of the car.
            WM.RPC_SendMessageToNearbyPlayers(30f, transform.position, "spotted by car camera", "bad", false);
        }
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.All)]
    public void RPC_SirenSound()
    {
        sfx.PlayOneShot(shortSiren);
    }

    /// <summary>
    /// Runs a linear scan that keeps the first of any equal distances. It returns null for an empty
    /// array.
    /// </summary>
    private GameObject GetClosestObject(GameObject[] enemies)
    {
        GameObject tMin = null;
        float minDist = Mathf.Infinity;
        Vector3 currentPos = transform.position;
        foreach (GameObject t in enemies)
        {
            float dist = Vector3.Distance(t.transform.position, currentPos);
            if (dist < minDist)
            {
                tMin = t;
                minDist = dist;
            }
        }
        return tMin;
    }

    public void GetNearestPlayer()
    {
        nearestPlayerTimer += Time.deltaTime;
        if (nearestPlayerTimer > 0.5f)
        {
            nearestPlayerTimer = 0f;

            List<GameObject> players = new List<GameObject>(WM.allPlayers);
            for (int i = 0; i < players.Count; i++)
            {
                // After RemoveAt, i is decremented so the element that shifted into slot i is
                // still checked.
                if (players[i] == null || players[i].GetComponent<FPP_Player>().isDead)
                {
                    players.RemoveAt(i);
                    i--;
                }
            }
            // The list holds only non-null entries at this point, so a non-empty list always gives
            // GetClosestObject a real object.
            if (WM != null && players.Count > 0)
            {
                nearestPlayer = GetClosestObject(players.ToArray()).GetComponent<FPP_Player>();
            }
            else
            {
                nearestPlayer = null;
            }
        }
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.All)]
    public void RPC_CarDoorSound()
    {
        sfx.PlayOneShot(carDoorOpen);
    }

    public void GoToCrimeScene()
    {
        RPC_SirenOnOff(true);
        myAI.destination = PM.lastSeenPosition;
        float loadedChaseLevel = WM.difficultyManager.currentPreset;
        // The speed grows with the difficulty preset. Preset 0 gives 1 × 20 = 20, and preset 5
        // gives (1 + 5/5) × 20 = 40.
        float arriveSpeedMulti = 1f + 1f * loadedChaseLevel / 5;
        myAI.maxSpeed = 20 * arriveSpeedMulti;
        goToCrimeTimer = 0f;
        // Starting at 0.5 makes the first goToCrime tick pass the 0.25 threshold, so the
        // other-cars sensor pulses at once.
        carsSensorTimer = 0.5f;
        goToCrime = true;
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.All)]
    public void RPC_SirenOnOff(bool tru)
    {
        if (tru) sirenSound.Play();
        else sirenSound.Stop();
    }

    public void ArrivedAtScene()
    {
        RPC_SirenOnOff(false);
        arrived = false;
        goToCrime = false;
        myAI.maxSpeed = 0f;
        // This car's position in PM.spawnedPolice chooses the prefab, moved one step up at chase
        // level 3 or higher and clamped to the last entry. Example: index 2 with three prefabs at
        // chase level 3 gives 3, which is clamped to 2.
        int policemanNr = PM.spawnedPolice.IndexOf(this);
        // if deal with dead bodies, then spawn gun cop
        if (PM.currentChaseLevel >= 3) policemanNr = policemanNr + 1;
        if (policemanNr >= policemen.Count) policemanNr = policemen.Count - 1;
        spawnedPoliceman = policemen[policemanNr];
        // The field first holds the chosen prefab and then the spawned instance. The NPC gets a
        // back-reference to this car.
        spawnedPoliceman = Runner.Spawn(spawnedPoliceman, policemanSpawnPosition.position, Quaternion.identity);
        spawnedPoliceman.GetComponent<NPC>().assignedPoliceCar = this;
        WM.difficultyManager.ApplyDifficultyToNPC(spawnedPoliceman.gameObject);
        RPC_CarDoorSound();
    }

    /// <summary>
    /// From here Update's leaving branch raises the speed to 10 and despawns the car within 5 units
    /// of spawnPos.
    /// </summary>
    public void LeaveLocation()
    {
        goToCrime = false;
        myAI.endReachedDistance = 5f;
        myAI.destination = spawnPos;
        myAI.maxSpeed = 7.5f;
        RPC_DisableSirens();
        RPC_SirenOnOff(false);
        PM.PolicemanLeft(this);
        RPC_CarDoorSound();
        leaving = true;
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.All)]
    public void RPC_DisableSirens()
    {
        sirensActive.SetActive(false);
        sirensDisabled.SetActive(true);
    }

    public void WheelsAndEngine()
    {
        // The displayed velocity eases toward carVelocity at a rate of 20 per second. Wheels turn
        // 90 degrees per second for each unit of speed.
        carVelocityLerp = Mathf.Lerp(carVelocityLerp, carVelocity, Time.deltaTime * 20);
        foreach (var wheel in wheels)
        {
            wheel.transform.localEulerAngles += new Vector3(Time.deltaTime * carVelocityLerp * 90, 0f, 0f);
        }

        if (carVelocityLerp > 0f)
        {
            // Volume and pitch scale linearly with speed. At speed 10, volume is 0.5 and pitch is
            // 0.75.
            engineSound.volume = 0.5f * (carVelocityLerp / 10f);
            engineSound.pitch = 0.75f * (carVelocityLerp / 10f);
        }
        else
        {
            engineSound.volume = Mathf.Lerp(engineSound.volume, 0f, Time.deltaTime * 10);
        }
    }

    float sightMulti = 1f;
    float sightDistanceMulti = 1f;
    private void Update()
    {
        WheelsAndEngine();

        if (sirenSound.isPlaying)
        {
            // A timeScale of zero or less counts as paused. unscaledDeltaTime keeps the fade going
            // anyway, at 2.5 volume units per second.
            if (Time.timeScale <= 0f)
            {
                sirenSound.volume = Mathf.MoveTowards(sirenSound.volume, sirenOriVol * 0.1f, Time.unscaledDeltaTime * 2.5f);
            }
            else
            {
                sirenSound.volume = Mathf.MoveTowards(sirenSound.volume, sirenOriVol, Time.unscaledDeltaTime * 2.5f);
            }
        }

        // Everything below runs only on the state-authority peer.
        if (!HasStateAuthority) return;

        carVelocity = myAI.velocity.magnitude;

        GetNearestPlayer();

        if (nearestPlayer != null)
        {
            spotSensor.transform.LookAt(nearestPlayer.transform.position + new Vector3(0f, 0.75f, 0f));
            spotSensor.Length = nearestPlayer.detectionDistance * sightDistanceMulti;
            spotSensor.Pulse();
            // The player counts as seen only when the sensor's nearest detection is exactly that
            // player's object.
            if (sightMulti > 0f && spotSensor.GetNearestDetection() != null && spotSensor.GetNearestDetection() == nearestPlayer.gameObject)
            {
                seesPlayer = true;
            }
            else
            {
                seesPlayer = false;
            }
        }
        else seesPlayer = false;
        if (seesPlayer && nearestPlayer != null && spawnedPoliceman != null)
        {
            // The timer grows at detectionSpeed × sightMulti. With detectionSpeed 1 and sightMulti
            // 0.75, it reaches 2 after about 2.7 seconds. It accrues only after a policeman has
            // been spawned.
            sightTimer += Time.deltaTime * nearestPlayer.detectionSpeed * sightMulti;
            // resets to 0 when not seen
            nearestPlayer.RPC_SetSeenBySomething(false, 0f);
            if (sightTimer >= 2f)
            {
                float distToPoliceMan = Vector3.Distance(spawnedPoliceman.transform.position, nearestPlayer.transform.position);
                sightTimer = 0f;
                // The siren plays only when the policeman is more than 10 units from the player
                // and is neither running at the player nor tasing, the car is not en route, and a
                // chase is active.
                if (distToPoliceMan > 10f && !spawnedPoliceman.GetComponent<NPC>().runAtPlayer && !spawnedPoliceman.GetComponent<NPC>().shootTaser && !goToCrime && PM.currentChaseLevel > 0)
                {
                    TryPlaySiren();
                }
            }
        }
        else
        {
            sightTimer = 0f;
        }

        // The phases are checked in order: leaving, then goToCrime, then arrived, so at most one
        // runs per frame.
        if (leaving)
        {
            myAI.maxSpeed = 10f;
            float distToPoint = Vector3.Distance(transform.position, myAI.destination);
            if (myAI.reachedDestination || distToPoint < 5f)
            {
                Runner.Despawn(GetComponent<NetworkObject>());
            }
        }
        else if (goToCrime)
        {
            goToCrimeTimer += Time.deltaTime;
            carsSensorTimer += Time.deltaTime;
            if (carsSensorTimer > 0.25f)
            {
                carsSensorTimer = 0f;
                otherCarsSensor.Pulse();
            }
            // Vector3.zero is treated as no known position. The car then falls back to the first
            // caller point, and then to localPlayerPos.
            if (PM.lastSeenPosition != Vector3.zero)
            {
                myAI.destination = PM.lastSeenPosition;
            }
            else if (PM.npcWhoCalledPoints.Count > 0)
            {
                myAI.destination = PM.npcWhoCalledPoints[0];
            }
            else
            {
                myAI.destination = localPlayerPos;
            }
            float distToPoint = Vector3.Distance(transform.position, myAI.destination);
            // Counts how long the car has been at the end of its path. More than 0.5 seconds ends
            // the trip.
            if (myAI.reachedEndOfPath)
            {
                endOfPathTimer += Time.deltaTime;
            }
            else
            {
                endOfPathTimer = 0f;
            }

            if (seesPlayer && nearestPlayer != null)
            {
                goToSceneSightTimer += Time.deltaTime * nearestPlayer.detectionSpeed * sightMulti;
                // resets to 0 when not seen
                nearestPlayer.RPC_SetSeenBySomething(false, 0f);
                if (goToSceneSightTimer > 1f)
                {
                    WM.policeManager.RPC_ForceUpdateLastPosition(nearestPlayer.transform.position);
                    // After -5, it takes another 6 seconds of sight at rate 1 before the next
                    // update. Setting endOfPathTimer to 1 makes the arrival check below pass this
                    // same frame, so the car stops where it spotted the player.
                    goToSceneSightTimer = -5f;
                    endOfPathTimer = 1f;
                }
            }

            // Since && binds tighter than ||, the last term asks whether the nearest other car is
            // detected and is neither en route nor leaving, that is, parked. Any one of the four
            // terms ends the trip.
            if (endOfPathTimer > 0.5f || myAI.reachedDestination || goToCrimeTimer > 15f || otherCarsSensor.Detections.Count > 0 && !otherCarsSensor.GetNearestDetection().GetComponent<PoliceCar>().goToCrime && !otherCarsSensor.GetNearestDetection().GetComponent<PoliceCar>().leaving)
            {
                goToCrime = false;
                arrived = true;
            }
        }
        else if (arrived)
        {
            // The car is held still for 0.5 seconds. ArrivedAtScene then clears arrived, so the
            // spawn happens once.
            myAI.maxSpeed = 0f;
            arrivedTimer += Time.deltaTime;
            if (arrivedTimer >= 0.5f)
            {
                arrivedTimer = 0f;
                ArrivedAtScene();
            }
        }
    }
}
