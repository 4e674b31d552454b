/*
 * Calls mainScript.Trigger when a Player-tagged collider whose FPP_Player has state authority
 * enters this trigger.
 */
using UnityEngine;

public class OutOfMapTrigger : MonoBehaviour
{
    public KillOutOfMap mainScript;

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.tag == "Player" && other.GetComponent<FPP_Player>().HasStateAuthority)
        {
            mainScript.Trigger();
        }
    }

}
