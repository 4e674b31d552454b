/*
 * Tracks which bushes a player stands in. A collider tagged Player adds this bush to the player's
 * bushesInfo list on entering and plays a bush sound, then removes it on leaving.
 */
using System.Collections.Generic;
using UnityEngine;

public class BushHide : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.GetComponent<FPP_Player>().bushesInfo.Add(this);
            other.GetComponent<FPP_Player>().BushSound();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.GetComponent<FPP_Player>().bushesInfo.Remove(this);
        }
    }
}
