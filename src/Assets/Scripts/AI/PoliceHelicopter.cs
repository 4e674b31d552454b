/*
 * Drives a networked police helicopter on the state authority. It flies toward the police
 * manager's last-seen position, searches around it, fills a sight meter on the nearest living
 * player and shoots once that player is confirmed. Update runs everything each frame: it ramps
 * acceleration and handles the leave-and-despawn path first. It then refreshes the nearest player,
 * checks line of sight, updates the meter, and finally moves, circles and fires. Confirmed
 * sightings go back to PoliceManager through RPC_UpdateLastPosition, which also moves this
 * helicopter's own target. Sounds are sent through RPCs so every peer hears them.
 */
using UnityEngine;
using Fusion;
using System.Collections.Generic;
using Micosmo.SensorToolkit;

public class PoliceHelicopter : NetworkBehaviour
{
    PoliceManager PM;
    WorldManager WM;

    public bool flyToArea;

    FPP_Player nearestPlayer;
    public bool leaveArea;

    Vector3 spawnPos;
    /// <summary>
    /// Speed multiplier eased toward 1. It is set back to 0 whenever the goal changes, so movement
    /// starts slowly again.
    /// </summary>
    float acceleration = 0f;

    /// <summary>
    /// Copy of PoliceManager's last-seen position, used to notice when that target changes.
    /// </summary>
    Vector3 lastSeenPosPrev;
    public RaySensor groundSensor;

    public RaySensor sightSensor;
    public bool seesPlayer = false;
    /// <summary>
    /// Detection progress. It is capped at 50; at 30 or more the player counts as confirmed.
    /// </summary>
    public float sightMeter = 0f;
    public float lostTimer = 0f;

    public float shootTimer = 0f;
    public RaySensor shootSensor;
    public NetworkObject groundImpact;

    /// <summary>
    /// Offset added to the target so the helicopter circles the search area instead of hovering
    /// over one point.
    /// </summary>
    public Vector3 extraRandomPosition;
    float changeRandomPosTimer;

    /// <summary>
    /// Stays true until the player has been out of sight for 2.5 seconds, so the alert sound and
    /// ramp reset happen once per sighting.
    /// </summary>
    public bool sawPlayer;

    public AudioSource sfx;
    public AudioClip seenPlayerClip;

    public List<AudioClip> gunshotClips;

    private void Start()
    {
        WM = WorldManager.Instance;
        PM = WM.policeManager;
        // The int overload excludes the maximum, so the first shot waits 2, 3 or 4 seconds.
        shootTimer = Random.Range(2, 5);
        spawnPos = transform.position;
        if (HasStateAuthority)
        {
            // Update reads the movement target from PM.lastSeenPosition each frame.
            FlyToLocation(PM.lastSeenPosition);
        }
        if (Runner.IsSinglePlayer)
        {
            GetComponent<NetworkTransform>().enabled = false;
        }
    }

    /// <summary>
    /// Resets acceleration so the approach eases in, and puts Update into fly-to mode.
    /// </summary>
    public void FlyToLocation(Vector3 dest)
    {
        acceleration = 0;
        flyToArea = true;
        leaveArea = false;
    }

    /// <summary>
    /// Clearing flyToArea and setting leaveArea makes Update take its early-return path home.
    /// </summary>
    public void LeaveArea()
    {
        acceleration = 0;
        flyToArea = false;
        leaveArea = true;
    }

    public void TryShoot()
    {
        // Only a moving or driving player is shot at.
        if (nearestPlayer.rigidVelocity <= 0 && !nearestPlayer.drivingCar) return;
        shootSensor.transform.LookAt(nearestPlayer.transform.position + new Vector3(0, .5f, 0));
        // Spread grows with the target's speed: at rigidVelocity 8 the factor is 2, so each axis
        // tilts by -6 to 4 degrees (-3 to 2 from the int range, times 2).
        shootSensor.transform.eulerAngles += new Vector3(Random.Range(-3, 3), 0, Random.Range(-3, 3)) * (nearestPlayer.rigidVelocity * .25f);
        shootSensor.Pulse();

        RPC_Gunshot();

        if (shootSensor.GetNearestDetection() != null)
        {
            if (shootSensor.GetNearestDetection().GetComponent<FPP_Player>())
            {
                // Deals 75 to 89 damage, since the int range excludes 90.
                shootSensor.GetNearestDetection().GetComponent<FPP_Player>().RPC_DealDamage(Random.Range(75, 90));

            }
            else if (shootSensor.GetNearestDetection().GetComponent<CarTrigger>() && shootSensor.GetNearestDetection().GetComponent<CarTrigger>().carScript.playerNickname == nearestPlayer.nickname)
            {
                nearestPlayer.RPC_DealDamage(Random.Range(75, 90));
            }
            else
            {
                // Any other hit only leaves a spawned impact effect.
                SpawnImpact(shootSensor.GetDetectionRayHit(shootSensor.GetNearestDetection()));
            }
        }
    }

    public void LookAtPosition(Vector3 pos)
    {
        // Y is zeroed so the helicopter only turns around the vertical axis and never pitches.
        Vector3 _direction = (pos - transform.position);
        _direction.y = 0;

        Quaternion _lookRotation = Quaternion.LookRotation(_direction);

        // Lerp eases the turn, closing about 75% of the gap per second rather than snapping.
        transform.rotation = Quaternion.Lerp(transform.rotation, _lookRotation, Time.deltaTime * .75f);
    }

    public void GetNearestPlayer()
    {
        // The player scan runs at most every half second.
        nearestPlayerTimer += Time.deltaTime;
        if (nearestPlayerTimer > .5f)
        {
            nearestPlayerTimer = 0;
            // A copy is filtered, so WM.allPlayers is not changed; i-- keeps the loop from
            // skipping the item that shifts into the removed slot.
            List<GameObject> players = new List<GameObject>(WM.allPlayers);
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] == null || players[i].GetComponent<FPP_Player>().isDead)
                {
                    players.RemoveAt(i);
                    i--;
                }
            }

            if (WM != null && players.Count > 0)
            {
                nearestPlayer = GetClosestObject(players.ToArray()).GetComponent<FPP_Player>();
            }
            else
            {
                // With no living players, nearestPlayer becomes null and Update treats the player
                // as unseen.
                nearestPlayer = null;
            }
        }
    }

    /// <summary>
    /// Linear scan; on equal distances the earlier entry wins, and an empty array gives null.
    /// </summary>
    GameObject GetClosestObject(GameObject[] enemies)
    {
        GameObject closestEnemy = null;
        float closestDistance = Mathf.Infinity;
        Vector3 currentPos = transform.position;

        foreach (GameObject go in enemies)
        {
            float distanceToEnemy = Vector3.Distance(go.transform.position, currentPos);

            if (distanceToEnemy < closestDistance)
            {
                closestEnemy = go;
                closestDistance = distanceToEnemy;
            }
        }

        return closestEnemy;
    }

    [Rpc]
    public void RPC_GetDownSound()
    {
        sfx.PlayOneShot(seenPlayerClip);
    }

    public void SpawnImpact(RayHit hit)
    {
        // The impact faces along the surface normal of the ray hit.
        Runner.Spawn(groundImpact, hit.Point, Quaternion.LookRotation(hit.Normal));
    }

    [Rpc]
    public void RPC_Gunshot()
    {
        sfx.PlayOneShot(gunshotClips[Random.Range(0, gunshotClips.Count)]);
    }

    /// <summary>
    /// Falls back to the current position if the ray hits nothing. A ground hit at y 2 gives y 12.
    /// </summary>
    public Vector3 GetGroundPosition()
    {
        groundSensor.Pulse();
        Vector3 result = transform.position;
        if (groundSensor.GetNearestDetection() != null)
        {
            result = groundSensor.GetDetectionRayHit(groundSensor.GetNearestDetection()).Point;
        }

        // Callers use only the y, adding it to the target's own height.
        result += new Vector3(0, 10f, 0);
        return result;
    }

    float nearestPlayerTimer;
    float distanceToPlayer;
    private void Update()
    {
        if (HasStateAuthority)
        {
            if (acceleration < 1)
            {
                // Acceleration approaches 1 without reaching it exactly, so this keeps running;
                // movement speed is 25 times acceleration per second.
                acceleration = Mathf.Lerp(acceleration, 1f, Time.deltaTime * .5f);
            }

            if (leaveArea)
            {
                // Distance is measured before this frame's move.
                float distance = Vector3.Distance(transform.position, spawnPos + new Vector3(0, GetGroundPosition().y, 0));
                transform.position = Vector3.MoveTowards(transform.position, spawnPos + new Vector3(0, GetGroundPosition().y, 0), Time.deltaTime * 25f * acceleration);
                LookAtPosition(spawnPos);
                if (distance < 10f)
                {
                    // The helicopter despawns once it is within 10 units of its raised spawn
                    // point.
                    Runner.Despawn(gameObject.GetComponent<NetworkObject>());
                }
                return;
            }

            // When the chase ends, LeaveArea is set and the leave branch takes over next frame.
            if (PM.currentChaseLevel <= 0 && !leaveArea)
            {
                LeaveArea();
                return;
            }

            GetNearestPlayer();

            if (nearestPlayer != null)
            {
                // Sight range scales with the player's detectionDistance.
                sightSensor.Length = nearestPlayer.detectionDistance * 2.5f;
                sightSensor.transform.LookAt(nearestPlayer.transform.position + new Vector3(0, 1, 0));

                if (sightSensor.GetNearestDetection() == nearestPlayer.gameObject)
                {
                    seesPlayer = true;
                }
                else
                if (sightSensor.GetNearestDetection() != null && sightSensor.GetNearestDetection().GetComponent<CarTrigger>() && sightSensor.GetNearestDetection().GetComponent<CarTrigger>().carScript.playerNickname == nearestPlayer.nickname)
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

            if (seesPlayer)
            {
                if (!sawPlayer)
                {
                    // The player gets meter progress as a 0 to 1 fraction until confirmed; a
                    // sightMeter of 15 sends 0.5.
                    nearestPlayer.RPC_SetSeenBySomething(true, sightMeter / 30);
                }
                else
                {
                    nearestPlayer.RPC_SetSeenBySomething(false, 0);
                }

                if (nearestPlayer == null || nearestPlayer.isDead) return;

                distanceToPlayer = Vector3.Distance(transform.position, nearestPlayer.transform.position);
                // Closer players fill the meter faster. At 15 units the clamp gives 1.5, at 25 it
                // gives 1.0, and at 35 or more it gives 0.5.
                float distanceModifier = (45f - distanceToPlayer) / 20f;
                if (distanceModifier < .5f) distanceModifier = .5f;
                if (distanceModifier > 1.5f) distanceModifier = 1.5f;

                sightMeter += Time.deltaTime * nearestPlayer.detectionSpeed * distanceModifier;
                lostTimer = 0;

                if (sightMeter > 50) sightMeter = 50;

                if (sightMeter > 30)
                {
                    // Reporting the position moves PM.lastSeenPosition, so the helicopter follows
                    // the player directly.
                    PM.RPC_UpdateLastPosition(nearestPlayer.transform.position, false);
                    extraRandomPosition = Vector3.zero;
                    if (!sawPlayer)
                    {
                        acceleration = 0;
                        sawPlayer = true;
                        RPC_GetDownSound();
                    }
                }
            }
            else
            {
                // Losing sight empties the meter at once; only sawPlayer waits out the 2.5 second
                // grace period.
                sightMeter = 0;
                lostTimer += Time.deltaTime;
                if (lostTimer >= 2.5f)
                {
                    sawPlayer = false;
                }
            }

            if (flyToArea)
            {
                if (lastSeenPosPrev != PM.lastSeenPosition)
                {
                    lastSeenPosPrev = PM.lastSeenPosition;
                    extraRandomPosition = Vector3.zero;
                    changeRandomPosTimer = 0;
                }

                Vector3 hit = GetGroundPosition();
                // The target height is the last-seen y plus the ground height plus 10.
                float distance = Vector3.Distance(transform.position, PM.lastSeenPosition + new Vector3(0, hit.y, 0) + extraRandomPosition);
                if (distance > 30f)
                {
                    // Beyond 30 units the helicopter flies at constant speed; inside it eases in
                    // with Lerp.
                    transform.position = Vector3.MoveTowards(transform.position, PM.lastSeenPosition + new Vector3(0, hit.y, 0) + extraRandomPosition, Time.deltaTime * 25f * acceleration);
                }
                else
                {
                    transform.position = Vector3.Lerp(transform.position, PM.lastSeenPosition + new Vector3(0, hit.y, 0) + extraRandomPosition, Time.deltaTime * .5f * acceleration);
                }

                LookAtPosition(PM.lastSeenPosition);

                // The search timer counts only while close and blind, and is not reset when out of
                // range.
                if (!seesPlayer && distance < 30f)
                {
                    changeRandomPosTimer += Time.deltaTime;
                    if (changeRandomPosTimer >= 5f)
                    {
                        acceleration = 0f;
                        changeRandomPosTimer = 0f;
                        // A new offset of -60 to 59 on x and z, with acceleration reset so the
                        // reposition eases in.
                        extraRandomPosition = new Vector3(Random.Range(-60, 60), 0, Random.Range(-60, 60));
                    }
                }

                if (seesPlayer && sightMeter >= 30f)
                {
                    shootTimer -= Time.deltaTime;
                    if (shootTimer <= 0)
                    {
                        // With the int overload this is always 2 seconds between shots.
                        shootTimer = Random.Range(2, 3);
                        TryShoot();
                    }
                }
            }
        }
    }
}
