/*
 * Plays a random impact clip on this object's AudioSource when a collision's relative speed
 * exceeds 2. Further impact sounds are then blocked for 0.25 seconds, counted down in Update, so a
 * burst of contacts gives one sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundOnImpact : MonoBehaviour
{
    public float volumeModifier = 1;
    private Rigidbody rigid;
    public List<AudioClip> clips;

    private bool soundDelay;
    private float delayOff;

    void Start()
    {
        rigid = gameObject.GetComponent<Rigidbody>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.relativeVelocity.magnitude > 2)
        {
            if (!soundDelay)
            {
                // Needs an AudioSource on the same GameObject.
                gameObject.GetComponent<AudioSource>().PlayOneShot(clips[UnityEngine.Random.Range(0, clips.Count)], volumeModifier);

                soundDelay = true;
                delayOff = 0.25f;
            }
        }
    }

    void Update()
    {
        if (soundDelay)
        {
            delayOff -= Time.deltaTime;
            if (delayOff <= 0)
            {
                soundDelay = false;
            }
        }
    }
}
