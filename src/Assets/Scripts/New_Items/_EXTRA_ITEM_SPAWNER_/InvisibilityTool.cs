/*
 * A held tool that, when the Use button is pressed, makes the player invisible for 60 and starts a
 * 240-second cooldown. The cooldown is shown by a red emission color and a countdown text.
 * `OnDisable` and `OnEnable` subtract the play time that passed while the tool was disabled,
 * because `Update` does not tick the cooldown during that time.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class InvisibilityTool : MonoBehaviour
{
    public FPP_Player player;

    public TextMeshPro timeTxt;
    public Color emissionBaseColor = Color.white;
    public MeshRenderer myRenderer;
    public Material currentMat;

    bool isOnCooldown = false;
    public float cooldownTime = 0;

    float timeDisabled;

    public void Activate()
    {
        // The cooldown message comes before the early return, so a press during cooldown still
        // tells the player. It is shown only when no messages are queued, so repeated presses do
        // not stack messages.
        if (isOnCooldown && player.queuedMessageList.Count == 0)
            player.ShowMessage(LocalizationManager.GetTranslation("item on cooldown"), 3.5f, "bad", false);

        if (player.isInvisible == true || isOnCooldown == true)
            return;

        player.RPC_ActivateInvisibility(true, 60);
        player.inventory.AddDamageToCurrentItem(5);

        isOnCooldown = true;
        cooldownTime = 60 * 4;

        // `.material` gives this renderer its own material instance. It is stored so that
        // `ResetColor` later changes the same instance.
        currentMat = myRenderer.material;
        SetRedColor();
    }

    private void OnDisable()
    {
        timeDisabled = WorldManager.Instance.totalPlaytime;
    }

    public void ResetColor()
    {
        Color desiredEmissionColor = emissionBaseColor * 1;
        currentMat.SetColor("_EmissionColor", desiredEmissionColor);
    }
    public void SetRedColor()
    {
        Color desiredEmissionColor = Color.red * 4;
        currentMat.SetColor("_EmissionColor", desiredEmissionColor);
    }

    private void OnEnable()
    {
        if (isOnCooldown == true)
        {
            // Example: 200 s left when disabled at play time 1000, enabled at 1050, gives 150 s. A
            // negative result is clamped to 0 by `Update`, which then resets the color.
            cooldownTime = cooldownTime - (WorldManager.Instance.totalPlaytime - timeDisabled);
            SetRedColor();
            timeDisabled = 0;
        }
    }

    private void Update()
    {
        if (player.rewiredPlayer.GetButtonDown("Use") && Time.timeScale >= 1 && player.CheckIfCanInteract() == true)
        {
            Activate();
        }

        // The invisibility timer takes priority in the text over the cooldown countdown.
        if (player.isInvisible == true)
        {
            timeTxt.gameObject.SetActive(true);
            timeTxt.text = Mathf.RoundToInt(player.invisibilityTimer) + "";
        }
        else if (isOnCooldown == true)
        {
            timeTxt.gameObject.SetActive(true);
            timeTxt.text = Mathf.RoundToInt(cooldownTime) + "";
        }
        else
            timeTxt.gameObject.SetActive(false);

        if (isOnCooldown == true)
        {
            cooldownTime -= Time.deltaTime;

            if (cooldownTime <= 0)
            {
                cooldownTime = 0;
                ResetColor();
                isOnCooldown = false;
            }
        }
    }
}
