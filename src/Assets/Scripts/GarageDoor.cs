/*
 * Syncs a garage door's open state over the network and plays its animation on each peer. RPC_Open
 * toggles isOpen on the state authority, and RPC_ForceOpen sets both isOpen and forcedOpen. Update
 * turns each change of isOpen into one Open or Close animation with a sound.
 */
using Fusion;
using UnityEngine;

public class GarageDoor : NetworkBehaviour
{
    public Animator animator;

    [Networked]
    public bool isOpen { get; set; }

    [Networked]
    public bool forcedOpen { get; set; }

    public NetworkObject alertNPCSound;

    public AudioSource sound;

    [HideInInspector]public WorldManager WM;
    /// <summary>
    /// Tracks which animation this peer last played, so each change of isOpen plays once.
    /// </summary>
    bool openedLocally;

    void Start()
    {
        WM = WorldManager.Instance;
    }

    [Rpc]
    public void RPC_ForceOpen()
    {
        forcedOpen = true;
        isOpen = true;
    }

    [Rpc]
    public void RPC_Open(bool byNPC = false)
    {
        if (HasStateAuthority)
        {
            // Toggle requests are dropped while the door is still animating.
            if (IsAnimatorPlaying())
                return;

            isOpen = !isOpen;
            if(!byNPC)
                Runner.Spawn(alertNPCSound, transform.position);
        }
    }

    public bool IsAnimatorPlaying()
    {
        return (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f || animator.IsInTransition(0));
    }

    // Update is called once per frame
    void Update()
    {
        if (!WM.isReadyToPlay())
        {
            return;
        }

        if (IsAnimatorPlaying())
            return;

        if (isOpen && !openedLocally)
        {
            openedLocally = true;

            sound.PlayOneShot(sound.clip);
            animator.Play("Open");
        }
        else if (!isOpen && openedLocally)
        {
            openedLocally = false;

            sound.PlayOneShot(sound.clip);
            animator.Play("Close");
        }
    }
}
