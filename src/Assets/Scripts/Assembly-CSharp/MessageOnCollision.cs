/*
 * Shows a localized message to a player who collides with this object, then ignores further
 * collisions for five seconds, counted down in Update.
 */
using I2.Loc;
using UnityEngine;

public class MessageOnCollision : MonoBehaviour
{
    public string messageToShow;
    bool delay;
    float delayTimer;
    void Start()
    {

    }
    void OnCollisionEnter(Collision collision)
    {
        if (delay)
            return;

        if (collision.gameObject.tag == "Player")
        {
            // The 5-second cooldown outlasts the 4-second message, so this object cannot show it
            // again while it is still on screen.
            delayTimer = 5.0f;
            delay = true;
            collision.gameObject.GetComponent<FPP_Player>().ShowMessage(LocalizationManager.GetTranslation(messageToShow), 4.0f, "normal"); ;
        }
    }

    void Update()
    {
        if (delay)
        {
            delayTimer -= Time.deltaTime;
            if (delayTimer <= 0)
            {
                delay = false;
            }
        }
    }
}
