/*
 * Tells a player when they enter or leave a possession's trigger volume. Only colliders that carry
 * a PlayerPosessionCollider count. An info trigger sets or clears the player's current possession
 * info, and any other trigger reports entry and exit to the player.
 */
using UnityEngine;

public class PosessionTrigger : MonoBehaviour
{
    public Posession possesion;

    public GameObject customMusicSource;

    public bool isInfo;
    void OnTriggerEnter(Collider other)
    {
        
        if (other.gameObject.GetComponent<PlayerPosessionCollider>())
        {
            if (isInfo)
            {
                other.gameObject.GetComponent<PlayerPosessionCollider>().player.SetPosessionInfo(this);
            }
            else
            {
                other.gameObject.GetComponent<PlayerPosessionCollider>().player.EnteredPosessionTrigger(this);
            }
        }
       
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.GetComponent<PlayerPosessionCollider>())
        {
            if (isInfo)
            {
                // Leaving an info trigger clears the player's info to null, whichever trigger set
                // it.
                other.gameObject.GetComponent<PlayerPosessionCollider>().player.SetPosessionInfo(null);
            }
            else
            {
                other.gameObject.GetComponent<PlayerPosessionCollider>().player.ExitedPosessionTrigger(this);
            }
        }
    }
}
