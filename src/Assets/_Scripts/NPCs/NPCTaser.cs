using Fusion;
using UnityEngine;

public class NPCTaser : MonoBehaviour
{
    public NPC npc;

    public NetworkObject dart;
    public Transform spawnPoint;

    private float shootTime;
    private float aimTime;
    public float shootTimeMulti = 1f;
    private float dist;
    private void OnEnable()
    {
        RandomShootTime();
    }

    public void ShootDart()
    {
        if (npc.ammoLeft <= 0)
        {
            npc.hasTaser = false;
            return;
        }

        //Makes random shoots by using the chosen NPC aim value.
        float num = (100 - npc.aimAccuracy) / 50;
        Vector3 target = Vector3.zero;

        target += new Vector3(0, Random.Range(-num, num), 0);

        //If the player is too close to the NPC, it will shoot lower.
        if (dist < 5f)
        {
            target *= 0.5f;
        }

        npc.GetNearestPlayer(true);

        //Extra random shoots based on player velocity.
        target *= npc.nearestPlayer.rigidVelocity * 0.3f;

        //Spawn the dart and aim it 
        spawnPoint.LookAt(npc.nearestPlayer.transform.position + target + new Vector3(0, 0.5f, 0f));
        npc.Runner.Spawn(dart, spawnPoint.transform.position, spawnPoint.transform.rotation);

        //Remove a point of ammo
        npc.ammoLeft--;
    }

    public void RandomShootTime()
    {
        float distValue = dist / 20;
        shootTime = Random.Range(0.5f, 1) + distValue;
    }

    private void Update()
    {
        if(npc.nearestPlayer != null)
        {
            dist = Vector3.Distance(npc.transform.position, npc.nearestPlayer.transform.position);
        }

        //Timers
        float multi = 1f;

        if (dist < 5f)
        {
            multi = 1.35f;
        }

        if (npc.shootTaser && npc.hasTaser && npc.HasStateAuthority)
        {
            aimTime += Time.deltaTime * multi;

            if (aimTime >= 0.3f)
            {
                if (npc.seesPlayer)
                {
                    shootTime -= Time.deltaTime * shootTimeMulti * multi;
                }

                if (shootTime <= 0f)
                {
                    ShootDart();
                    RandomShootTime();
                }
            }
        }
        else
        {
            aimTime = 0f;
        }
    }
}
