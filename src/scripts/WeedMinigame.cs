/*
 * Runs a hold-to-grow timing game for harvesting a weed rack. `BeginMinigame` must set the player
 * and target before the first `Update`, which reads `player`. Holding the click grows the image.
 * Releasing it wins if the height is within 5% of the target image, and otherwise shows a failure
 * and resets. A win harvests the target and closes the game after one second. The object is
 * destroyed when the player quits or dies.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeedMinigame : MonoBehaviour
{
    private FPP_Player player;
    private GameObject objOfInterest;

    public Image imageToMatch;
    public Image weedImage;
    public AudioSource sfx;
    public AudioClip failClip;
    public AudioClip winClip;

    public Animation failAnimUI;
    public Animation winAnimUI;

    private bool quitDelay;
    private float quitTimer = 0f;

    // Call this to begin minigame
    public void BeginMinigame(FPP_Player playerr, GameObject objOfInterestt)
    {
        // Stores the player and the target object, which `Update`, `Victory` and `QuitMinigame`
        // later use.
        player = playerr;
        objOfInterest = objOfInterestt;
    }

    // Harvest weed
    public void Victory()
    {
        winAnimUI.Play();
        sfx.PlayOneShot(winClip, 0.8f);

        // Starts the one-second countdown in `Update`, which ignores input until the game closes.
        quitDelay = true;

        if (objOfInterest.GetComponent<WeedRack>())
        {
            objOfInterest.GetComponent<WeedRack>().Harvest();
        }
    }


    // Show failure and reset minigame
    public void Fail()
    {
        // Shrinks the image to zero, so the next attempt starts from empty.
        weedImage.rectTransform.sizeDelta = Vector2.zero;

        failAnimUI.Stop();
        failAnimUI.Play();
        sfx.PlayOneShot(failClip, 0.8f);

    }

    public void QuitMinigame()
    {
        // Releases the player's minigame block before the object is destroyed.
        player.BlockPlayerMinigame(false);
        Destroy(gameObject);
    }

    void Update()
    {
        if (player.isDead)
        {
            Destroy(gameObject);

            return;
        }

        if (quitDelay)
        {
            quitTimer += Time.deltaTime;
            if (quitTimer >= 1f)
            {
                quitDelay = false;
                quitTimer = 0f;

                QuitMinigame();
            }

            return;
        }

        // The image is hidden while its width is effectively zero, for example right after a
        // failure.
        weedImage.enabled = weedImage.rectTransform.sizeDelta.x > 0.01f;

        // Do not allow player to modify rectangle size while fail anim
        if (failAnimUI.isPlaying)
        {
            // While the failure animation plays, holding or releasing the click does nothing.
            return;
        }

        if (player.rewiredPlayer.GetButton("Minigame click"))
        {
            // The image moves at most 150 units per second toward 1.5 times the target size, so
            // overshooting is possible.
            weedImage.rectTransform.sizeDelta = Vector2.MoveTowards(weedImage.rectTransform.sizeDelta, imageToMatch.rectTransform.sizeDelta * 1.5f, Time.deltaTime * 150);
        }

        if (player.rewiredPlayer.GetButtonUp("Minigame click"))
        {
            // Check if the image we made is within the limits
            if (weedImage.rectTransform.sizeDelta.y <= imageToMatch.rectTransform.sizeDelta.y * 1.05f && weedImage.rectTransform.sizeDelta.y >= imageToMatch.rectTransform.sizeDelta.y * 0.95f)
            {
                Victory();
            }
            else
            {
                Fail();
            }
        }

        // Leave
        if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
    }
}
