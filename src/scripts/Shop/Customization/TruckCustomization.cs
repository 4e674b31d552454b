/*
 * Syncs truck paint and side stickers. Update polls every 0.25 s until the world is ready. The
 * state authority then loads the saved color flag, color and sticker indices from the ES3 cache
 * into networked properties, sets loadedOnHost and applies them. Other peers apply once
 * loadedOnHost is true. SaveCustomization writes the same four keys back, and
 * RPC_CheckCustomization makes every peer reapply at the end of the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fusion;

public class TruckCustomization : NetworkBehaviour
{
    public List<MeshRenderer> truckRenderers;
    public Material standardMat;
    public Material customMat;

    [Networked]
    public bool isCustomColor { get; set; }
    [Networked]
    public Color32 customColor { get; set; }

    /// <summary>
    /// Sticker indices point into allStickers; -1 or any negative value hides that sticker.
    /// </summary>
    [Networked]
    public int leftSticker { get; set; } = -1;
    [Networked]
    public int rightSticker { get; set; } = -1;

    public MeshRenderer leftStickerRenderer;
    public MeshRenderer rightStickerRenderer;
    public List<TruckSticker> allStickers;

    /// <summary>
    /// Tells clients that the authority has filled in the networked values.
    /// </summary>
    [Networked]
    public bool loadedOnHost { get; set; }

    bool loaded = false;
    float loadTimer;

    public void LoadCustomization()
    {
        if (HasStateAuthority)
        {
            ES3Settings settings = new ES3Settings();
            settings.location = ES3.Location.Cache;

            isCustomColor = ES3.Load<bool>("IsCustomColor", false, settings);
            // A missing key keeps the current networked color.
            customColor = ES3.Load<Color32>("CustomColor", customColor, settings);
            leftSticker = ES3.Load<int>("LeftSticker", -1, settings);
            rightSticker = ES3.Load<int>("RightSticker", -1, settings);
            loadedOnHost = true;

            CheckCustomization();
        }
    }

    public void SaveCustomization()
    {
        if (HasStateAuthority)
        {
            ES3Settings settings = new ES3Settings();
            settings.location = ES3.Location.Cache;

            ES3.Save<bool>("IsCustomColor", isCustomColor, settings);
            ES3.Save<Color32>("CustomColor", customColor, settings);
            ES3.Save<int>("LeftSticker", leftSticker, settings);
            ES3.Save<int>("RightSticker", rightSticker, settings);
        }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_CheckCustomization()
    {
        StartCoroutine(CheckCustomizationDelay());
    }

    public IEnumerator CheckCustomizationDelay()
    {
        // Waiting until the end of the frame before reapplying.
        yield return new WaitForEndOfFrame();
        CheckCustomization();
    }

    public void CheckCustomization()
    {
        if (isCustomColor)
        {
            foreach (MeshRenderer item in truckRenderers)
            {
                item.material = customMat;
            }
            // All truck renderers share customMat, so changing its color once recolors every one
            // of them.
            customMat.color = customColor;
        }
        else
        {
            foreach (MeshRenderer item in truckRenderers)
            {
                item.material = standardMat;
            }
        }

        // Example: extraScale (1, 0, 0) gives a sticker scale of (10, 2, 1).
        Vector3 stickerDefaultSize = new Vector3(9, 2, 1);
        if (leftSticker >= 0)
        {
            leftStickerRenderer.enabled = true;
            leftStickerRenderer.transform.localScale = stickerDefaultSize + allStickers[leftSticker].extraScale;
            leftStickerRenderer.material = allStickers[leftSticker].material;
        }
        else
        {
            leftStickerRenderer.enabled = false;
        }

        if (rightSticker >= 0)
        {
            rightStickerRenderer.enabled = true;
            rightStickerRenderer.transform.localScale = stickerDefaultSize + allStickers[rightSticker].extraScale;
            rightStickerRenderer.material = allStickers[rightSticker].material;
        }
        else
        {
            rightStickerRenderer.enabled = false;
        }
    }

    void Update()
    {
        if(!loaded)
        {
            loadTimer += Time.deltaTime;

            if (loadTimer >= 0.25f)
            {
                loadTimer = 0;

                if (Object && WorldManager.Instance.isReadyToPlay())
                {
                    // The authority loads and applies once; clients keep polling until
                    // loadedOnHost arrives.
                    if (HasStateAuthority)
                    {
                        LoadCustomization();
                        loaded = true;
                    }
                    else
                    {
                        // Any exception is ignored and loaded stays false, so the check runs again
                        // on the next 0.25 s tick.
                        try
                        {
                            if (loadedOnHost)
                            {
                                loaded = true;
                                CheckCustomization();
                            }
                        }
                        catch { }
                    }
                }
            }
        }
    }
}

/// <summary>
/// Sticker entry: its material and a scale offset added to the default sticker size.
/// </summary>
[Serializable]
public class TruckSticker
{
    public Material material;
    public Vector3 extraScale;
}
