/*
 * Runs a networked sniper that, once the world manager is ready and whenever the quota has failed,
 * shows a flare on every peer. On the peer with state authority it also periodically picks a
 * visible living player and fires at them. Update drives the shot timer, GetNearestPlayer chooses
 * the target by aiming the sight sensor at each player, and Shoot turns the sniper sensor's ray
 * result into damage or an impact effect.
 */
using Micosmo.SensorToolkit;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class NPC_Sniper : NetworkBehaviour
{
    public FPP_Player nearestPlayer;
    float nearestPlayerTimer;

    WorldManager WM;

    IEnumerator Start()
    {
        // Polls every quarter second because the world manager may not exist yet; Update does
        // nothing until WM is set.
        while (WorldManager.Instance == null)
        {
            yield return new WaitForSeconds(0.25f);
        }
        WM = WorldManager.Instance;

        nearestPlayerTimer = 0.5f;
        // The first shot comes 5 to 6.5 seconds after the world manager is found.
        shootTimer = UnityEngine.Random.Range(5f, 6.5f);
    }
    public void GetNearestPlayer()
    {
        nearestPlayerTimer += Time.deltaTime;
        if (nearestPlayerTimer > 1f)
        {
            nearestPlayerTimer = 0;

            List<GameObject> playerList = new List<GameObject>();
            foreach (GameObject player in WM.allPlayers)
            {
                playerList.Add(player);
            }
            if (playerList.Count <= 0)
            {
                nearestPlayer = null;
                return;
            }

            // Stepping i back after RemoveAt makes sure the element that shifted into the removed
            // slot is also checked.
            for (int i = 0; i < playerList.Count; i++)
            {
                if (playerList[i] == null || playerList[i].GetComponent<FPP_Player>().isDead)
                {
                    playerList.RemoveAt(i);
                    i--;
                }
            }

            if (WM != null && playerList.Count > 0)
            {
                foreach (GameObject player in playerList)
                {
                    sightSensor.transform.LookAt(player.transform.position + new Vector3(0, 1, 0));
                    sightSensor.Pulse();

                    // The first player in list order that the sight ray hits directly becomes the
                    // target, even if another player is closer; if no player is hit, the previous
                    // target is kept.
                    if(sightSensor.GetNearestDetection() != null && sightSensor.GetNearestDetection() == player.gameObject)
                    {
                        nearestPlayer = player.GetComponent<FPP_Player>();
                        return;
                    }
                }
            }
            else
            {
                nearestPlayer = null;
            }
        }
    }

    public AudioSource shootSource;
    public List<AudioClip> shootClips;
    public GameObject sniperFlare;
    float shootTimer;
    float reduceBadAim = 1;
    public RaySensor sniperSensor, sightSensor;
    public GameObject impactObj;
    public Vector3 lookAtPos;
    public void SpawnImpact(RayHit hit)
    {
        Runner.Spawn(impactObj, hit.Point, Quaternion.LookRotation(hit.Normal));
    }
    [Rpc]
    public void RPC_Sound()
    {
        shootSource.PlayOneShot(shootClips[UnityEngine.Random.Range(0, shootClips.Count)]);
    }
    public void KillPlayer(FPP_Player player)
    {
        // Integer Random.Range excludes the maximum, so the damage is 90 to 199.
        player.RPC_DealDamage(UnityEngine.Random.Range(90, 200));
        RPC_Sound();
    }
    public void Shoot()
    {
        // A hit on a player deals damage and plays the shot sound; any other hit plays the sound
        // and spawns an impact facing along the surface normal.
        if(sniperSensor.GetNearestDetection() != null && sniperSensor.GetNearestDetection().GetComponent<FPP_Player>())
        {
            KillPlayer(sniperSensor.GetNearestDetection().GetComponent<FPP_Player>());
            return;
        }

        if (sniperSensor.GetNearestDetection() != null)
        {
            var hit = sniperSensor.GetDetectionRayHit(sniperSensor.GetNearestDetection());
            RPC_Sound();

            SpawnImpact(hit);
        }
    }

    private void Update()
    {
        if (WM == null || !WM.isReadyToPlay())
        {
            return;
        }
        sniperFlare.SetActive(WM.quotaFailed);

        if (HasStateAuthority && WM.quotaFailed)
        {
            shootTimer -= Time.deltaTime;

            GetNearestPlayer();

            if (shootTimer <= 0)
            {
                // This is reset before the target check, so a missing or dead target waits a full
                // interval.
                shootTimer = UnityEngine.Random.Range(0.75f, 2.5f); //next shot
                if (nearestPlayer == null || nearestPlayer.isDead)
                {
                    return;
                }

                lookAtPos = nearestPlayer.transform.position + new Vector3(0, 1, 0);
                // The aim error shrinks by a quarter on each attempted shot: 1, then 0.75, then
                // 0.5625, and so on.
                reduceBadAim *= 0.75f;

                //make sure the player is visible
                sightSensor.transform.LookAt(nearestPlayer.transform.position + new Vector3(0, 1, 0));
                sightSensor.Pulse();
                // Fires only if a fresh sight pulse still hits the target. The vertical aim offset
                // then uses integer Random.Range, which gives -2 to 1, scaled by reduceBadAim, so
                // after three shots -2 becomes about -0.84 units.
                if(sightSensor.GetNearestDetection() == nearestPlayer.gameObject)
                {
                    //shoot
                    sniperSensor.transform.LookAt(lookAtPos + new Vector3(0, UnityEngine.Random.Range(-2, 2) * reduceBadAim, 0));
                    sniperSensor.Pulse();
                    Shoot();
                }
            }
        }
    }
}
