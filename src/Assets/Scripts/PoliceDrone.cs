/*
 * A networked police drone that finds the nearest living player and builds a detection meter while
 * its sight ray hits that player, or a car whose stored nickname matches that player's. It
 * switches between searching around the police manager's last seen position, chasing the player,
 * and flying back to where it spawned to despawn. Update drives everything: the highlight and the
 * yell cooldown run on every peer, then target lookup, sight and the mode handling run only on the
 * peer with state authority. Every mode switch first clears all three mode flags, so at most one
 * is set at a time. MoveToDest keeps the drone at a fixed height above the ground under its
 * target.
 */
using System.Collections.Generic;
using UnityEngine;
using Micosmo.SensorToolkit;
using HighlightPlus;
using Fusion;

public class PoliceDrone : NetworkBehaviour
{
    public RaySensor groundSensor, sightSensor;
    public AudioSource sfxSource;
    public List<AudioClip> yellClips;
    PoliceManager policeManager;

    WorldManager worldManager;
    FPP_Player nearestPlayer;
    /// <summary>
    /// Offset added to the police manager's last seen position while searching; it is zeroed
    /// whenever that position changes.
    /// </summary>
    Vector3 extraAreaPosition;
    /// <summary>
    /// Captured at spawn in Start; leave mode flies back here and despawns on arrival.
    /// </summary>
    Vector3 leaveLocation;

    private void Start()
    {
        worldManager = WorldManager.Instance;
        policeManager = worldManager.policeManager;
        leaveLocation = transform.position;
        // In single player the network transform is switched off.
        if (Runner.IsSinglePlayer)
        {
            GetComponent<NetworkTransform>().enabled = false;
        }

        // A disrupted network scales every detection gain by 0.75.
        if (policeManager.disruptedNetwork)
        {
            sightMulti = 0.75f;
        }
        else
        {
            sightMulti = 1;
        }
        BeginSearch();
    }
    public void AllBoolsFalse()
    {
        searchArea = false;
        chasePlayer = false;
        leaveArea = false;
    }
    Vector3 previousLastSeenPos;
    float distToDest;
    float moveSpeedLerp;
    public float moveSpeed = 5, detection;
    bool seesPlayer;
    float sightTimer;
    /// <summary>
    /// Multiplies the detection gain: it climbs to a cap of 1.5 while the player is seen and falls
    /// back toward 0.75 while unseen, so longer contact fills the meter faster.
    /// </summary>
    float seeTime = 0.75f;
    float distanceSightMultiplier;
    float sightMulti = 1f;

    #region HIGHLIGHT WHEN ITEMSPREAD USED
    bool isHighlighted;
    float highlightTime, highlightCheckDistTimer;
    /// <summary>
    /// Each call resets the timer, but only the first call while unhighlighted plays the mark sound
    /// and sends the RPC.
    /// </summary>
    public void Highlight(float time)
    {
        highlightTime = time;
        if (!isHighlighted)
        {
            if (worldManager.localPlayer != null)
            {
                worldManager.localPlayer.PlayMarkSound();
            }
            isHighlighted = true;
            RPC_Highlight(time);
        }
    }
    public void HighlightUpdate()
    {
        //highlight related
        if (worldManager.localPlayer != null)
        {
            if (!isHighlighted)
            {
                highlightCheckDistTimer += Time.deltaTime;
                // Distance to the local player is checked once per second rather than every frame.
                if (highlightCheckDistTimer >= 1f)
                {
                    highlightCheckDistTimer = 0;
                    if (Vector3.Distance(transform.position, worldManager.localPlayer.transform.position) <= worldManager.localPlayer.skillManager.distanceToSpotNPCs)
                    {
                        if (!isHighlighted)
                        {
                            Highlight(worldManager.localPlayer.skillManager.highlightTimeNPC);
                        }
                    }
                }
            }
            else
            {
                highlightTime -= Time.deltaTime;

                // Highlight and minimap icon are enforced every frame while highlighted.
                if (!highlight.highlighted)
                {
                    highlight.highlighted = true;
                }
                if (!minimapIcon.enabled)
                {
                    minimapIcon.enabled = true;
                }

                // When the timer runs out, the highlight ends only if the local player is beyond
                // spotting distance; otherwise the timer is refilled with 10 seconds.
                if (highlightTime < 0)
                {
                    if (Vector3.Distance(transform.position, worldManager.localPlayer.transform.position) > worldManager.localPlayer.skillManager.distanceToSpotNPCs)
                    {
                        isHighlighted = false;

                        highlight.highlighted = false;
                        minimapIcon.enabled = false;
                    }
                    else
                    {
                        highlightTime = 10;
                        //stay highlighted until player gets far
                    }
                }
            }
        }
    }

    [Rpc]
    public void RPC_Highlight(float time)
    {
        // A peer adopts the highlight only if its local player is within 45 units of the drone.
        if (Vector3.Distance(transform.position, worldManager.localPlayer.transform.position) < 45)
        {
            isHighlighted = true;
            highlightTime = time;
        }
    }
    #endregion


    #region SIGHT & HEARING
    public MinimapRadar.MinimapItem minimapIcon;
    public HighlightPlus.HighlightEffect highlight;

    bool yellDelay;
    float yellDelayTimer;

    bool searchArea, chasePlayer, leaveArea;
    public void Sight()
    {
        if (leaveArea)
        {
            seesPlayer = false; 
            return;
        }

        sightTimer += Time.deltaTime;
        // The sensor is pulsed at most every 0.25 seconds; seesPlayer keeps its last value between
        // pulses.
        if (sightTimer >= (0.25f))
        {
            sightTimer = 0;

            if (nearestPlayer != null)
            {
                // Sight range is 1.25 times the player's detectionDistance while not chasing and
                // exactly detectionDistance during a chase.
                float sightDist = nearestPlayer.detectionDistance * 1.25f;
                if (chasePlayer)
                {
                    sightDist = nearestPlayer.detectionDistance;
                }
                sightSensor.Length = sightDist;
                
                // The ray is aimed one unit above the player's position.
                sightSensor.transform.LookAt(nearestPlayer.transform.position + new Vector3(0, 1, 0));
                sightSensor.Pulse();

                // Closer players fill the meter faster: (30 - distance) / 15, clamped to at least
                // 0.75. At 10 units this gives 1.33; at 18.75 units or more it gives 0.75.
                distanceSightMultiplier = (30 - Vector3.Distance(transform.position, nearestPlayer.transform.position)) / 15;
                if(distanceSightMultiplier < 0.75f)
                {
                    distanceSightMultiplier = 0.75f;
                }
                if (distanceSightMultiplier > 2.5f)
                {
                    distanceSightMultiplier = 2.5f;
                }

                if (sightSensor.GetNearestDetection() == nearestPlayer.gameObject)
                {
                    seesPlayer = true;
                }
                else if (sightSensor.GetNearestDetection() != null && sightSensor.GetNearestDetection().GetComponent<CarTrigger>())
                {
                    if (sightSensor.GetNearestDetection().GetComponent<CarTrigger>().carScript.playerNickname == nearestPlayer.nickname)
                    {
                        seesPlayer = true;
                    }
                    else
                    {
                        seesPlayer = false;
                    }
                }
                else
                {
                    seesPlayer = false;
                }
            }
            else
            {
                seesPlayer = false;
            }
        }
        if (seesPlayer && nearestPlayer != null)
        {
            seeTime += Time.deltaTime;
            if (seeTime > 1.5f)
            {
                seeTime = 1.5f;
            }


            // The meter only grows outside a chase. For example, detectionSpeed 50, distance
            // factor 1.33, sightMulti 1 and seeTime 1.5 add about 100 per second. During a chase
            // the player is sent false with zero.
            if (!chasePlayer)
            {
                nearestPlayer.RPC_SetSeenBySomething(true, (detection / 100));
                detection += (Time.deltaTime * nearestPlayer.detectionSpeed) * distanceSightMultiplier * sightMulti * seeTime;
            }
            else
            {
                nearestPlayer.RPC_SetSeenBySomething(false, 0);
            }

            // Past 99 the meter is clamped to 99 and a chase starts.
            if (detection > 99)
            {
                detection = 99;
                BeginChase();
            }
        }
        else
        {
            if (detection > 0)
            {
                // While the player is unseen, the meter drains at 25 per second.
                detection -= Time.deltaTime * 25;
            }
            if(seeTime > 0.75f)
            {
                seeTime -= Time.deltaTime;
            }
        }
    }

    public void GetNearestPlayer(bool immidiate = false)
    {
        // During a chase the current target stays locked while it is alive.
        if (chasePlayer && nearestPlayer != null && !nearestPlayer.isDead)
        {
            return;
        }

        nearestPlayerTimer += Time.deltaTime;
        if (nearestPlayerTimer > 0.5f || immidiate)
        {
            // Any exception while building the list clears the target.
            try
            {
                nearestPlayerTimer = 0;

                List<GameObject> playerList = new List<GameObject>();
                foreach (GameObject player in worldManager.allPlayers)
                {
                    if (player != null && !player.GetComponent<FPP_Player>().isDead)
                    {
                        playerList.Add(player);
                    }
                }

                if (worldManager != null && playerList.Count > 0)
                {
                    nearestPlayer = GetClosestObject(playerList.ToArray()).GetComponent<FPP_Player>();
                }
                else
                {
                    nearestPlayer = null;
                }
            }
            catch
            {
                nearestPlayer = null;
            }
        }
    }
    /// <summary>
    /// Linear scan for the entry closest to the drone; null entries are skipped, and an empty array
    /// returns null.
    /// </summary>
    GameObject GetClosestObject(GameObject[] enemies)
    {
        GameObject closestTransform = null;
        float closestDistance = float.PositiveInfinity;
        Vector3 currentPosition = transform.position;

        foreach (GameObject searchingObject in enemies)
        {
            if (searchingObject != null)
            {
                float distanceToCheck = Vector3.Distance(searchingObject.transform.position, currentPosition);

                if (distanceToCheck < closestDistance)
                {
                    closestTransform = searchingObject;
                    closestDistance = distanceToCheck;
                }
            }
        }

        return closestTransform;
    }

    #endregion

    #region MAIN ALGORITHM
    public void BeginSearch()
    {
        AllBoolsFalse();
        // Snapshot used by Update to notice when the last seen position moves.
        previousLastSeenPos = policeManager.lastSeenPosition;
        searchArea = true;
    }
    public void BeginChase()
    {
        AllBoolsFalse();
        // The clip index is picked here and passed to the RPC so every peer plays the same clip.
        int index = UnityEngine.Random.Range(0, yellClips.Count);
        RPC_Yell(index);
        chasePlayer = true;
    }
    public void MoveToDest(Vector3 dest)
    {
        //calculate ground
        float groundHeight = 0;
        // Without a ground hit the drone flies 7.5 units above world height zero.
        if (groundSensor.IsObstructed)
        {
            groundHeight = groundSensor.GetObstructionRayHit().Point.y;
        }

        float targetYPosition = groundHeight + 7.5f; //7.5f is Y OFFSET
        Vector3 targetPosition = new Vector3(dest.x, targetYPosition, dest.z);
        //find distance
        distToDest = Vector3.Distance(transform.position, targetPosition);
        //set speed to dist
        float lerpSpeed = distToDest > 25 ? 7.5f : 2.5f;
        //lerp speed before moving
        moveSpeedLerp = Mathf.Lerp(moveSpeedLerp, lerpSpeed, Time.deltaTime * 2.5f);
        // Used as the lerp factor for the final approach, not for rotation.
        float rotateSpeed = 0.75f;

        // Beyond 2.5 units the drone moves at a speed eased toward 7.5, or toward 2.5 once within
        // 25 units. Inside 2.5 units the speed resets and the drone glides in by lerp.
        if (distToDest > 2.5f)
        {
            // Move towards the target position
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeedLerp * Time.deltaTime);
        }
        else
        {
            moveSpeedLerp = 0;
            // Lerp towards the target position when close to destination
            transform.position = Vector3.Lerp(transform.position, targetPosition, rotateSpeed * Time.deltaTime);
        }

        // Rotate towards the target position
        Vector3 directionToTarget = targetPosition - transform.position;
        // Pitch is zeroed so the drone only turns around its vertical axis.
        if (directionToTarget.sqrMagnitude > 0.1f) // Avoid rotating if target is very close
        {
            Quaternion targetRotation = Quaternion.LookRotation(directionToTarget);

            // Preserve the drone's current vertical orientation and only adjust horizontal rotation
            Vector3 currentEulerAngles = targetRotation.eulerAngles;
            currentEulerAngles.x = 0; // Lock the X rotation to prevent tilting up or down
            targetRotation = Quaternion.Euler(currentEulerAngles);

            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 5f * Time.deltaTime);
        }
    }
    [Rpc]
    public void RPC_Yell(int soundIndex)
    {
        // Each peer keeps its own yellDelay, so it gives a 10 second cooldown per peer. The
        // warning goes to players within 25 units.
        if (!yellDelay)
        {
            worldManager.RPC_SendMessageToNearbyPlayers(25, transform.position, "you were seen by police drone", "bad", false);
            sfxSource.PlayOneShot(yellClips[soundIndex]);
            yellDelay = true;
        }
    }
    private void Update()
    {
        HighlightUpdate();

        if (yellDelay)
        {
            yellDelayTimer += Time.deltaTime;
            if(yellDelayTimer > 10)
            {
                yellDelayTimer = 0;
                yellDelay = false;
            }
        }

        // Only the state authority runs targeting, sight and movement; other peers get the
        // position through the network transform.
        if (!HasStateAuthority)
        {
            return;
        }

        GetNearestPlayer();
        Sight();

        // A chase level at or below 0 or at or above 3 sends the drone home.
        if (policeManager.currentChaseLevel <= 0 || policeManager.currentChaseLevel >= 3)
        {
            if (!leaveArea)
            {
                AllBoolsFalse();
                distToDest = 99;
                leaveArea = true;
            }
        }
        if (leaveArea)
        {
            MoveToDest(leaveLocation);
            if(distToDest < 2.5f)
            {
                // The drone despawns within 2.5 units of its spawn point.
                Runner.Despawn(GetComponent<NetworkObject>());
                leaveArea = false;
            }
        }

        if (searchArea)
        {
            MoveToDest(policeManager.lastSeenPosition + extraAreaPosition);

            // A new last seen position replaces any random search offset.
            if(previousLastSeenPos != policeManager.lastSeenPosition)
            {
                previousLastSeenPos = policeManager.lastSeenPosition;
                extraAreaPosition = Vector3.zero;
                extraAreaTimer = 0;
            }

            // After hovering 5 seconds at the target without seeing the player, the drone picks a
            // random point within 30 units of the nearest player. It stores it relative to
            // lastSeenPosition, so the sum in MoveToDest lands on that point.
            if(distToDest <= 2.5f && !seesPlayer)
            {
                extraAreaTimer += Time.deltaTime;
                if (extraAreaTimer >= 5) //check extra area
                {
                    extraAreaTimer = 0;

                    if (nearestPlayer != null)
                    {
                        float radius = 30; //spawn under 30m radius

                        Vector2 randomPointInCircle = UnityEngine.Random.insideUnitCircle * radius;

                        //where enemy should be
                        Vector3 posForObject = nearestPlayer.transform.position + new Vector3(randomPointInCircle.x, 0, randomPointInCircle.y);

                        extraAreaPosition = posForObject - policeManager.lastSeenPosition;
                    }
                    else
                    {
                        extraAreaPosition = Vector3.zero;
                    }
                }
            }
        }

        if (chasePlayer)
        {
            // A missing or dead target sends the drone back to searching.
            if (nearestPlayer == null || nearestPlayer.isDead)
            {
                BeginSearch();
                return;
            }

            MoveToDest(nearestPlayer.transform.position);
            if (seesPlayer)
            {
                // While the player is in sight, the shared last position is updated every frame.
                policeManager.RPC_UpdateLastPosition(pos: nearestPlayer.transform.position, false);
                lostPlayerTimer = 0;
            }
            else
            {
                lostPlayerTimer += Time.deltaTime;
                // The chase is given up after 0.75 times the preset's npcLosePlayerTime without
                // sight; for example, 8 seconds becomes 6. The last real position is forced to the
                // police manager first.
                if (lostPlayerTimer > worldManager.difficultyManager.GetCurrentPreset().npcLosePlayerTime * 0.75f)
                {
                    policeManager.RPC_ForceUpdateLastPosition(pos: nearestPlayer.transform.position);
                    lostPlayerTimer = 0;
                    BeginSearch();
                }
            }
        }
    }

    /// <summary>
    /// Per-drone timers for target refresh, the search offset and lost sight.
    /// </summary>
    float nearestPlayerTimer, extraAreaTimer, lostPlayerTimer;

    #endregion
}
