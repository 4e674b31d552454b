/*
 * Runs one bar of a timing minigame. A moving marker sweeps between x -19.5 and 19.5 while a
 * target marker sits at a random x. Pressing Use while the two are within minDistance calls the
 * tool's NextBar; pressing it anywhere else calls ResetBars. ResetBar restarts the sweep from the
 * left edge after a pause. When isActive is false the bar is only dimmed and skips both input and
 * movement.
 */
using UnityEngine;

public class HackBar : MonoBehaviour
{
    public RemoteHackTool toolScript;
    public RectTransform mainBar;
    public RectTransform movingBar;
    public float moveSpeed = 30f;
    public CanvasGroup myGroup;
    public bool isActive = true;
    private int direction = 0;
    public float distance;
    private float activeTimer = 0f;

    private bool moveDelay;
    private float moveDelayTimer;

    public float minDistance = 2f;

    void OnEnable()
    {
        // Enabling starts the sweep with no pause and moves the target to a fresh random position.
        ResetBar(0f);
    }

    public void ResetBar(float delay = 0.75f, bool randomize = true)
    {
        activeTimer = 0f;
        if (randomize)
        {
            mainBar.anchoredPosition = new Vector2(Random.Range(-19.5f, 19.5f), 0f);
        }
        movingBar.anchoredPosition = new Vector2(-19.5f, 0f);
        direction = 0;
        moveDelay = true;
        moveDelayTimer = delay;
    }

    void FixedUpdate()
    {
        // Distance is refreshed on the physics step, so the press check in Update reads the value
        // from the latest fixed step, which can trail the marker's current frame position.
        distance = Vector2.Distance(mainBar.anchoredPosition, movingBar.anchoredPosition);
    }

    void Update()
    {
        
        if(isActive)
        {
            myGroup.alpha = 1f;
            activeTimer += Time.deltaTime;

            // Presses made within 0.1 seconds of active time after ResetBar are ignored, because
            // activeTimer restarts at zero there.
            if (toolScript.player.rewiredPlayer.GetButtonDown("Use") && activeTimer > 0.1f)
            {
                if (distance <= minDistance)
                {
                    toolScript.NextBar();
                } else
                {
                    toolScript.ResetBars();
                }
            }
            
            if (!moveDelay)
            {
                if (direction == 0)
                {
                    movingBar.anchoredPosition = Vector2.MoveTowards(movingBar.anchoredPosition, new Vector2(19.5f, 0f), Time.deltaTime * moveSpeed);
                    // The direction flips at 19.4 rather than exactly 19.5, and MoveTowards never
                    // overshoots its target, so the marker turns on reaching the edge instead of
                    // stalling short of it.
                    if (movingBar.anchoredPosition.x >= 19.4f)
                    {
                        direction = 1;
                    }
                }
                else
                {
                    movingBar.anchoredPosition = Vector2.MoveTowards(movingBar.anchoredPosition, new Vector2(-19.5f, 0f), Time.deltaTime * moveSpeed);
                    if (movingBar.anchoredPosition.x <= -19.4f)
                    {
                        direction = 0;
                    }
                }
            }
            else
            {
                // During the pause set by ResetBar the marker holds at -19.5, but presses are
                // still checked against the distance.
                moveDelayTimer -= Time.deltaTime;
                if (moveDelayTimer <= 0f)
                {
                    moveDelay = false;
                }
            }
        } else
        {
            myGroup.alpha = 0.5f;
        }
    }
}
