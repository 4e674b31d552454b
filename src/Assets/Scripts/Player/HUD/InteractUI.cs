/*
 * Runs the interaction HUD: clones a template into prompt rows, toggles named custom prompts,
 * fills the crosshair for hold-to-interact and plays a click animation. Changing prompts requests
 * an end-of-frame rebuild of every child layout, and Update fades the crosshair group in while any
 * spawned prompt exists or the click animation runs, and out otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InteractUI : MonoBehaviour
{
    public FPP_Player player;
    public InteractPrompt prompt;
    public List<GameObject> spawnedPrompts = new List<GameObject>();
    public CanvasGroup interactCrosshairGroup;
    public Animation interactCrosshairAnim;
    public Image interactCrosshairImg;
    public bool interactCrosshairFilled;
    public bool fillingInteract;
    bool interactAnimation;
    float interactAnimationTime;
    public List<GameObject> customPrompts = new List<GameObject>();

    public void ActivateCustomPrompt(string promptName, string customText = "")
    {
        foreach (GameObject obj in customPrompts)
        {
            if (obj.transform.name == promptName)
            {
                obj.gameObject.SetActive(true);

                // An empty customText leaves the prompt's existing label unchanged.
                if (customText != "")
                {
                    if (obj.GetComponentInChildren<TextMeshProUGUI>())
                    {
                        obj.GetComponentInChildren<TextMeshProUGUI>().text = customText;
                    }
                }
            }
        }

        ForceRefresh();
    }

    public void DisableCustomPrompt(string promptName)
    {
        foreach (GameObject obj in customPrompts)
        {
            if (obj.transform.name == promptName)
            {
                obj.SetActive(false);
            }
        }

        ForceRefresh();
    }

    public void StopInteractFill()
    {
        // Fill returns to 1 so the crosshair looks whole while idle; with fillingInteract false,
        // the next FillInteract restarts from 0.
        interactCrosshairFilled = false;
        interactCrosshairImg.fillAmount = 1;
        fillingInteract = false;
    }

    /// <summary>
    /// The first call after a stop restarts the fill at 0; each call adds Time.deltaTime * speed,
    /// so per-frame calls at speed 2 fill in about half a second, and interactCrosshairFilled turns
    /// true only on a call that finds the fill already at 1.
    /// </summary>
    public void FillInteract(float speed = 1)
    {
        if (!fillingInteract)
        {
            interactCrosshairImg.fillAmount = 0;
        }

        if (interactCrosshairImg.fillAmount < 1)
        {
            interactCrosshairImg.fillAmount += Time.deltaTime * speed;
            interactCrosshairFilled = false;
        }
        else
        {
            interactCrosshairFilled = true;
        }

        fillingInteract = true;
    }

    public void Interacted()
    {
        interactAnimation = true;
        interactAnimationTime = 0;
        interactCrosshairAnim.Play("interactClick");
    }

    public void ForceRefresh()
    {
        if (gameObject.activeInHierarchy)
        {
            // Unity cannot start a coroutine on an inactive object, so no rebuild is scheduled
            // while the HUD is hidden.
            StartCoroutine(RefreshLayout());
        }
    }

    public IEnumerator RefreshLayout()
    {
        // Waiting until end of frame lets this frame's activations and text changes apply before
        // every RectTransform below is rebuilt.
        yield return new WaitForEndOfFrame();

        RectTransform[] rts = GetComponentsInChildren<RectTransform>();

        foreach (RectTransform rt in rts)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
        }
    }

    public string GetAndReturnKey(string key)
    {
        return DisplayKeyManager.GetAndReturnKey(key);
    }

    public void DestroyPrompts()
    {
        if (spawnedPrompts.Count > 0)
        {
            for (int i = 0; i < spawnedPrompts.Count; i++)
            {
                Destroy(spawnedPrompts[i].gameObject);
            }

            spawnedPrompts.Clear();
        }
    }

    public void SpawnPrompt(string button, string text, bool hold = false, Sprite optionalSprite = null)
    {
        GameObject g = Instantiate(prompt.gameObject, prompt.transform.parent);
        g.transform.localScale = prompt.transform.localScale;
        g.GetComponent<InteractPrompt>().DisplayPrompt(button, text, hold, optionalSprite);

        interactCrosshairAnim.Play("interactIdle");

        // Tracked so DestroyPrompts can remove it and Update keeps the crosshair visible while it
        // exists.
        spawnedPrompts.Add(g.gameObject);

        g.SetActive(true);
    }

    void Update()
    {
        if (spawnedPrompts.Count > 0 || interactAnimation)
        {
            // Lerp with t = deltaTime * 15 closes about a quarter of the remaining gap per frame
            // at 60 fps.
            interactCrosshairGroup.alpha = Mathf.Lerp(interactCrosshairGroup.alpha, 1, Time.deltaTime * 15);
        }
        else
        {
            interactCrosshairGroup.alpha = Mathf.Lerp(interactCrosshairGroup.alpha, 0, Time.deltaTime * 15);
        }

        if (interactAnimation)
        {
            interactAnimationTime += Time.deltaTime;

            // After 0.3 seconds the click gives way to the idle animation, letting the crosshair
            // fade if no prompts remain.
            if (interactAnimationTime > 0.3f)
            {
                interactAnimationTime = 0;
                interactAnimation = false;

                interactCrosshairAnim.Play("interactIdle");
            }

        }
    }
}
