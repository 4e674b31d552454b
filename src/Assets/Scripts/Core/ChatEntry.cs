/*
 * Shows a chat line that plays its sound once on start, fades in, stays for timer seconds (60 by
 * default), then fades out and destroys its own GameObject.
 */
using UnityEngine;

public class ChatEntry : MonoBehaviour
{

    public CanvasGroup group;
    public AudioSource sound;

    private bool playedSound;

    public float timer = 60f;
    private bool fadingOut;

    // Start is called before the first frame update
    void Start()
    {
        if(playedSound == false){
            playedSound = true;
            sound.Play();
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        // Both fades close a share of the gap each frame, so alpha only nears 0; the 0.025
        // threshold is what ends the fade-out.
        if (fadingOut == false)
        {
            group.alpha = Mathf.Lerp(group.alpha, 1f, Time.deltaTime * 5f);

            timer -= Time.deltaTime;

            if (timer <= 0f)
            {
                fadingOut = true;
            }
        }
        else
        {
            group.alpha = Mathf.Lerp(group.alpha, 0f, Time.deltaTime * 5f);

            if (group.alpha <= 0.025f)
            {
                Destroy(gameObject);
            }
        }


    }
}
