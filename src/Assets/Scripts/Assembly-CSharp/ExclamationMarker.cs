/*
 * Fades a marker sprite between its authored color and a disabled color. The marker shows only
 * while the local player is alive, has an active camera and stands between closeDistance and
 * disableDistance from it. The player is fetched lazily from WorldManager, and the visibility
 * check runs every half second while the fade runs every frame.
 */
using UnityEngine;

public class ExclamationMarker : MonoBehaviour
{
    FPP_Player player;

    public string display;
    public float disableDistance = 30;
    public float closeDistance = 1.5f;
    public bool active;
    public SpriteRenderer mainSprite;
    Color32 mainColor;
    public Color32 disabledColor;

    float checkDistTimer;

    // Start is called before the first frame update
    void Start()
    {
        // The sprite's authored color is saved as the target for fading in, and the sprite starts
        // in the disabled color.
        mainColor = mainSprite.color;
        mainSprite.color = disabledColor;
    }

    // Update is called once per frame
    void Update()
    {

        checkDistTimer += Time.deltaTime;

        if (active)
        {
            mainSprite.color = Color.Lerp(mainSprite.color, mainColor, Time.deltaTime * 5f);
        }
        else
        {
            // Fading out is three times as fast as fading in.
            mainSprite.color = Color.Lerp(mainSprite.color, disabledColor, Time.deltaTime * 15f);
        }

        if (checkDistTimer >= 0.5f)
        {
            checkDistTimer = 0;
            if (player != null)
            {
                float dist = Vector3.Distance(transform.position, player.transform.position);
                if (dist > disableDistance || dist < closeDistance)
                {
                    active = false;
                }
                else if (player.isDead)
                {
                    active = false;
                }
                else if (player.cameraObject.activeInHierarchy == false)
                {
                    active = false;
                }
                else
                {
                    active = true;
                }
            }
            else
            {
                // The marker stays hidden until a local player exists to measure against.
                active = false;
                if (WorldManager.Instance != null)
                {
                    if (WorldManager.Instance.localPlayer != null)
                    {
                        player = WorldManager.Instance.localPlayer;
                    }
                }
            }
        }
    }
}
