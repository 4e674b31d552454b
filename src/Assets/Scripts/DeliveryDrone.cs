/*
 * Flies a networked delivery drone to a drop point, hovers while it levels out, releases a
 * package, then flies off and despawns itself. Begin sets the targets and starts the flight.
 * Update on the state authority then steps through three phases, marked by the flags begun,
 * droppingPackage and leaving. The networked lerpTime sets the engine pitch on every peer, and the
 * authority also uses it to scale the leaving speed. RPC_DropTime hides the carried box model
 * wherever it runs, and only the authority spawns the real box with the spawn list.
 */
using UnityEngine;
using Fusion;

public class DeliveryDrone : NetworkBehaviour
{
    public float moveSpeed = 8f;
    private Vector3 moveTo;
    private Vector3 leavePos;

    public AudioSource sound;
    public Rigidbody rigid;

    public GameObject[] toSpawnOnDrop;
    public GameObject fakeBox;
    public GameObject realBox;

    [Networked]
    [HideInInspector]
    public float lerpTime { get; set; }

    private bool begun;
    private bool droppingPackage;
    [HideInInspector]
    public bool leaving;
    private float droppingTimer;

    private void Start()
    {
        // In single-player the NetworkTransform is switched off, and the transform is moved only
        // by Update.
        if(Runner.IsSinglePlayer)
        {
            gameObject.GetComponent<NetworkTransform>().enabled = false;
        }
    }

    [Rpc]
    public void RPC_DropTime()
    {
        fakeBox.SetActive(false);

        if (HasStateAuthority == true)
        {
            NetworkObject go = Runner.Spawn(realBox, fakeBox.transform.position, fakeBox.transform.rotation);
            // Keeps only the yaw, so the spawned box sits upright even if the drone was still
            // tilted.
            go.transform.eulerAngles = new Vector3(0, go.transform.eulerAngles.y, 0);

            go.GetComponent<DropBox>().spawnOnBreak = toSpawnOnDrop;
        }
    }

    public void Begin(Vector3 moveToPos, Vector3 leavePosition, GameObject[] itemsToSpawn, float moveSpeedd = 8f)
    {
        moveSpeed = moveSpeedd;
        moveTo = moveToPos;
        leavePos = leavePosition;
        toSpawnOnDrop = itemsToSpawn;

        // From 0.1 this climbs 0.2 per second during the approach and stops near 1.25 after about
        // 5.75 s.
        lerpTime = 0.1f;
        begun = true;
    }

    public void RotateTowards(Vector3 target)
    {
        Vector3 moveDir = target - transform.position;
        moveDir.y = 0;
        moveDir.Normalize();
        // If the target is straight above or below, the flattened direction is zero and has no
        // heading, so no rotation is applied.
        if (moveDir != Vector3.zero)
        {
            Quaternion rotation = Quaternion.LookRotation(moveDir);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 0.5f);
        }
    }

    private void Update()
    {
        // Runs on every peer. Pitch eases toward 0.8 + 0.15 × lerpTime, so 1.25 gives about 0.99
        // and the hover value of 0 gives 0.8.
        sound.pitch = Mathf.Lerp(sound.pitch, 0.8f + (lerpTime * 0.15f), Time.deltaTime * 0.75f);
        if (!HasStateAuthority)
            return;

        if(begun == true)
        {
            float dist = Vector3.Distance(transform.position, moveTo);
            transform.position = Vector3.MoveTowards(transform.position, moveTo, Time.deltaTime * moveSpeed);
            RotateTowards(moveTo);
            if (lerpTime < 1.25f)
                lerpTime += Time.deltaTime * 0.2f;

            // The distance was taken before this frame's move, so the switch to hovering comes at
            // most one frame late.
            if (dist < 5f)
            {
                begun = false;
                droppingPackage = true;
            }
        }
        else if(droppingPackage)
        {
            transform.position = Vector3.Lerp(transform.position, moveTo, Time.deltaTime * 1.5f);
            transform.eulerAngles = Vector3.MoveTowards(transform.eulerAngles, new Vector3(0, transform.eulerAngles.y, 0), Time.deltaTime * 20);

            droppingTimer += Time.deltaTime;

            // Held at 0 while hovering, which lowers the pitch, and then reset to 0.2 as the
            // starting factor for leaving.
            lerpTime = 0f;
            if (droppingTimer > 1f)
            {
                // end
                lerpTime = 0.2f;
                droppingTimer = 0f;
                RPC_DropTime();

                droppingPackage = false;
                leaving = true;
            }
        }
        else if(leaving)
        {
            float dist = Vector3.Distance(transform.position, leavePos);
            // With moveSpeed 8, leaving starts at 1.6 units/s. The factor rises 0.5 per second,
            // reaching about 10 units/s after roughly 2.1 s.
            transform.position = Vector3.MoveTowards(transform.position, leavePos, Time.deltaTime * moveSpeed * lerpTime);
            RotateTowards(leavePos);
            if (lerpTime < 1.25f)
                lerpTime += Time.deltaTime * 0.5f;

            if (dist < 2f)
            {
                leaving = false;
                Runner.Despawn(gameObject.GetComponent<NetworkObject>());
            }
        }

    }

}
