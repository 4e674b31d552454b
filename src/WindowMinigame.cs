/*
 * Hosts the window-cutting minigame view and handles its start, success and exit. The cutting
 * itself is done by WindowCutAngle strokes, which call Success when finished. BeginMinigame
 * records the player and the target window, and hides the frame when the window has no Openable.
 * After Success, the knife and camera ease to their win poses and the minigame closes one second
 * later. Escape, B, Tab or the player's death end it earlier.
 */
using UnityEngine;

public class WindowMinigame : MonoBehaviour
{
    public Camera mainCam;

    public Transform knife;

    public MeshRenderer windowFrame;

    public AudioSource sfx;

    public AudioClip goodClickClip;

    private bool success;

    private float exitTimer;

    private FPP_Player player;

    private GameObject window;

    /// <summary>
    /// Written by the active WindowCutAngle each time it reads mouse input.
    /// </summary>
    public float currentAxisPower;

    public Transform moveKnifeOnWin;

    public Transform moveCamOnWin;

    public Animation glassAnim;

    public void QuitMinigame()
    {
        player.BlockPlayerMinigame(truee: false, blockCursor: false);
        Object.Destroy(base.gameObject);
    }

    public void Success()
    {
        // Tutorial-locked windows skip the knife damage and the Destroyable call, but still play
        // the win animation.
        if (!(bool)window.GetComponent<Openable>() || !window.GetComponent<Openable>().isTutorialLock)
        {
            player.inventory.AddDamageToCurrentItem(7.5f);
            window.GetComponent<Destroyable>().RPC_DisableNoDestruction();
        }
        success = true;
        exitTimer = 0f;
        glassAnim.Play();
    }

    public void BeginMinigame(FPP_Player playerr, GameObject windoww)
    {
        mainCam.fieldOfView = 75f;
        player = playerr;
        window = windoww;
        if (!window.GetComponent<Openable>())
        {
            windowFrame.enabled = false;
        }
    }

    private void Update()
    {
        // The field of view starts at 75 from BeginMinigame and eases towards 60, giving a short
        // zoom-in.
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60f, Time.deltaTime * 5f);
        if (player.isDead)
        {
            Object.Destroy(base.gameObject);
            return;
        }
        if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
        if (success)
        {
            exitTimer += Time.deltaTime;
            if (exitTimer >= 1f)
            {
                exitTimer = 0f;
                QuitMinigame();
            }
            knife.transform.position = Vector3.Lerp(knife.transform.position, moveKnifeOnWin.position, Time.deltaTime * 2f);
            knife.transform.rotation = Quaternion.Lerp(knife.transform.rotation, moveKnifeOnWin.rotation, Time.deltaTime * 3f);
            mainCam.transform.position = Vector3.Lerp(mainCam.transform.position, moveCamOnWin.position, Time.deltaTime * 5f);
            mainCam.transform.rotation = Quaternion.Lerp(mainCam.transform.rotation, moveCamOnWin.rotation, Time.deltaTime * 5f);
        }
    }
}
