/*
 * Drives the customization website on the in-game computer. Players use it to step through walk
 * and run animations, the nickname icon, truck stickers per side, the truck color, and material
 * variants of their tools. Most controls call a Change method with a step such as +1 or -1. That
 * method wraps the index within its list, writes the result onto the local player or the
 * TruckCustomization manager, then calls a refresh method to redraw labels. Truck changes are
 * pushed with RPC_CheckCustomization and saved. Tool changes go through a ToolCustomization
 * matched by pref and are previewed on a UIObject3D model.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UI.ThreeDimensional;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationWebsite : MonoBehaviour
{
    public List<GameObject> pages;

    public TruckCustomization truckCustomizationManager;
    FPP_Player player;
    public Button leftStickerButton;
    /// <summary>
    /// Makes the left sticker button be clicked automatically only on the first enable, so the
    /// sticker panel starts on a side.
    /// </summary>
    bool onStartClick;

    public TextMeshProUGUI truckCustomHeader;
    public TextMeshProUGUI stickerIndexTxt;
    public RefreshLayoutUI truckHeaderRefresh;

    public int stickerSide;
    public RawImage stickerImg;
    public TextMeshProUGUI noStickerTxt;

    public Color32 customTruckColor;
    public Image truckColorImg;
    public Toggle customColorToggle;

    public Slider r_slider;
    public TextMeshProUGUI r_txt;
    public Slider g_slider;
    public TextMeshProUGUI g_txt;
    public Slider b_slider;
    public TextMeshProUGUI b_txt;

    public TextMeshProUGUI toolHeaderTxt;
    public TextMeshProUGUI toolIndexTxt;
    public RefreshLayoutUI toolHeaderRefresh;

    public UIObject3D uiObjectDisplay;
    public List<ToolCustomization> toolCustomScripts;
    public CanvasGroup rightPanelTools;

    ToolCustomization currentCustom;

    CustomizationButton currentButton;

    public Image noIconImg;
    public TextMeshProUGUI currentIconTxt;
    public TMP_SpriteAsset nicknameIconsAsset;

    public TextMeshProUGUI walkAnimTxt;
    public List<string> walkAnimNames;
    public TextMeshProUGUI runAnimTxt;
    public List<string> runAnimNames;

    private void OnEnable()
    {
        if (player == null)
        {
            player = WorldManager.Instance.localPlayer;
        }

        ActivatePage("MainPage");

        // Keeps the tool detail panel hidden until a tool is clicked.
        rightPanelTools.alpha = 0;

        toolHeaderTxt.text = LocalizationManager.GetTranslation("customize tools");

        customTruckColor = truckCustomizationManager.customColor;
        // The WithoutNotify setters fill the controls from saved truck data without triggering
        // their change callbacks.
        customColorToggle.SetIsOnWithoutNotify(truckCustomizationManager.isCustomColor);
        r_slider.SetValueWithoutNotify(customTruckColor.r);
        g_slider.SetValueWithoutNotify(customTruckColor.g);
        b_slider.SetValueWithoutNotify(customTruckColor.b);
        RefreshTruckColor();

        CheckOthers();

        if (!onStartClick)
        {
            onStartClick = true;
            leftStickerButton.onClick.Invoke();
        }

        // Tool customization scripts are collected from the local player once, only if none were
        // assigned.
        if(toolCustomScripts.Count <= 0)
        {
            foreach (var item in WorldManager.Instance.localPlayer.GetComponentsInChildren<ToolCustomization>())
            {
                toolCustomScripts.Add(item);
            }
        }
    }

    public void CheckOthers()
    {
        // A negative vipIcon means no icon; otherwise it is a sprite index shown through a
        // TextMeshPro sprite tag.
        if(player.vipIcon >= 0)
        {
            noIconImg.enabled = false;
            currentIconTxt.enabled = true;
            currentIconTxt.text = "<sprite="+player.vipIcon.ToString()+">";
        }
        else
        {
            currentIconTxt.enabled = false;
            noIconImg.enabled = true;
        }

        walkAnimTxt.text = LocalizationManager.GetTranslation(walkAnimNames[player.walkAnimType]);
        runAnimTxt.text = LocalizationManager.GetTranslation(runAnimNames[player.runAnimType]);
    }

    public void ChangeWalkAnim(int nr)
    {
        int newAnim = player.walkAnimType;
        newAnim += nr;

        // Wraps at both ends, e.g. with 3 names, 2 + 1 becomes 0 and 0 - 1 becomes 2.
        if (newAnim >= walkAnimNames.Count)
        {
            newAnim = 0;
        }
        else if (newAnim < 0)
        {
            newAnim = walkAnimNames.Count - 1;
        }

        player.walkAnimType = newAnim;

        CheckOthers();
    }

    public void ChangeRunAnim(int nr)
    {
        int newAnim = player.runAnimType;
        newAnim += nr;

        if (newAnim >= runAnimNames.Count)
        {
            newAnim = 0;
        }
        else if (newAnim < 0)
        {
            newAnim = runAnimNames.Count - 1;
        }

        player.runAnimType = newAnim;

        CheckOthers();
    }

    public void ChangeIcon(int nr)
    {
        int newAnim = player.vipIcon;
        newAnim += nr;

        // The range is -1 for no icon through the last sprite index. Stepping past the last gives
        // -1, and stepping back from -1 reaches -2, which wraps to the last sprite. Other
        // negatives clamp to -1.
        if (newAnim >= nicknameIconsAsset.spriteCharacterTable.Count)
        {
            newAnim = -1;
        }
        else if (newAnim == -2)
        {
            newAnim = nicknameIconsAsset.spriteCharacterTable.Count - 1;
        }
        else if (newAnim < 0)
        {
            newAnim = -1;
        }

        player.vipIcon = newAnim;

        CheckOthers();
    }

    public void ClickOnTool(CustomizationButton button)
    {
        currentButton = button;

        rightPanelTools.alpha = 1;

        uiObjectDisplay.GetComponent<Animation>().Play();

        //ASSIGN NEW ITEM
        uiObjectDisplay.Cleanup();
        uiObjectDisplay.ObjectPrefab = button.itemShopButton.displayPrefab.transform;
        uiObjectDisplay.TargetRotation = button.itemShopButton.displayRot;
        // The button's extraOffset is added on top of the shop display offset.
        uiObjectDisplay.TargetOffset = button.itemShopButton.displayOffset + button.extraOffset;
        uiObjectDisplay.CalculatedTargetScaleOverride = button.itemShopButton.displayScale;

        float newIntensity = button.itemShopButton.lightIntensity;

        if (WorldManager.Instance.enviro.isNight)
        {
            newIntensity += 0.2f;
        }

        uiObjectDisplay.LightIntensity = newIntensity;

        uiObjectDisplay.Render(false);

        //FIND CORRECT TOOLCUSTOM
        currentCustom = null;

        // Picks the first ToolCustomization whose pref matches the button; the preview recolor and
        // index label need one.
        foreach (ToolCustomization go in toolCustomScripts)
        {
            if (go.pref == button.toolPref)
            {
                currentCustom = go;
                break;
            }
        }

        if (currentCustom == null)
        {
            Debug.LogError("ToolCustomization NOT FOUND for pref: " + button.toolPref);
            return;
        }

        //COLLECT OLD MESHES TO COMPARE
        HashSet<Mesh> assignedMeshes = new();

        // The meshes used by the tool's own renderers identify which parts of the preview model
        // take the custom material.
        foreach (Transform renderer in currentCustom.renderers)
        {
            if (renderer == null) continue;

            var meshFilter = renderer.GetComponent<MeshFilter>();

            if (meshFilter && meshFilter.sharedMesh)
            {
                assignedMeshes.Add(meshFilter.sharedMesh);
            }

            var skinnedRenderer = renderer.GetComponent<SkinnedMeshRenderer>();

            if (skinnedRenderer && skinnedRenderer.sharedMesh)
            {
                assignedMeshes.Add(skinnedRenderer.sharedMesh);
            }
        }

        if (assignedMeshes.Count == 0)
        {
            return;
        }

        //CHANGE PREVIEW MESH WHEN FINDING CORRECT IN CUST
        GameObject targetInstance = uiObjectDisplay.GetTargetInstance().gameObject;

        if (targetInstance == null)
        {
            return;
        }

        foreach (var renderer in targetInstance.GetComponentsInChildren<Renderer>(true))
        {
            if (renderer == null) continue;

            Mesh rendererMesh = null;

            if (renderer is MeshRenderer)
            {
                var meshFilter = renderer.GetComponent<MeshFilter>();
                if (meshFilter)
                {
                    rendererMesh = meshFilter.sharedMesh;
                }
            }
            else if (renderer is SkinnedMeshRenderer skinnedRenderer)
            {
                rendererMesh = skinnedRenderer.sharedMesh;
            }

            if (rendererMesh != null && assignedMeshes.Contains(rendererMesh))
            {
                // The materials array is edited as a copy and assigned back, because changing the
                // returned array alone does not update the renderer; the slot is skipped if the
                // renderer has too few materials.
                var currentMaterials = renderer.sharedMaterials;
                if (currentCustom.materialIndex < currentMaterials.Length)
                {
                    currentMaterials[currentCustom.materialIndex] = currentCustom.materials[currentCustom.currentMaterial];
                    renderer.sharedMaterials = currentMaterials;
                }
            }
        }


        toolHeaderTxt.text = LocalizationManager.GetTranslation(button.itemShopButton.assignedItem.itemName);
        // Shown one-based, e.g. material index 0 of 4 reads "1/4".
        toolIndexTxt.text = (currentCustom.currentMaterial + 1) + "/" + currentCustom.materials.Count;
        toolHeaderRefresh.RefreshImmediately();
    }

    public void ChangeToolCustomization(int nr)
    {
        if (currentButton == null || currentCustom == null) return;

        int newMat = currentCustom.currentMaterial;
        newMat += nr;

        // Wraps like the animation lists, then ClickOnTool is rerun to repaint the preview and
        // index label with the new material.
        if (newMat >= currentCustom.materials.Count)
        {
            newMat = 0;
        }
        else if (newMat < 0)
        {
            newMat = currentCustom.materials.Count - 1;
        }

        currentCustom.SetNewMaterial(newMat);

        ClickOnTool(currentButton);

        SteamAchievementManager.UnlockAchievement("CUSTOMIZE");
    }

    public void ActivatePage(string pageName)
    {
        foreach (GameObject page in pages)
        {
            // Pages are matched by GameObject name; every page not named is hidden.
            if (page.name == pageName)
            {
                page.SetActive(true);
            }
            else
            {
                page.SetActive(false);
            }
        }
    }

    public void RefreshTruckColor()
    {
        r_slider.interactable = customColorToggle.isOn;
        g_slider.interactable = customColorToggle.isOn;
        b_slider.interactable = customColorToggle.isOn;

        r_txt.text = "R (" + r_slider.value.ToString() + ")";
        g_txt.text = "G (" + g_slider.value.ToString() + ")";
        b_txt.text = "B (" + b_slider.value.ToString() + ")";

        // Slider values are clamped to 0 to 255 and cast to bytes; the preview alpha is fixed at
        // 100.
        customTruckColor = new Color32((byte)Mathf.Clamp(r_slider.value, 0, 255), (byte)Mathf.Clamp(g_slider.value, 0, 255),
            (byte)Mathf.Clamp(b_slider.value, 0, 255), 100);

        truckColorImg.color = customTruckColor;
    }

    public void ChangeTruckColor()
    {
        if (customColorToggle.isOn)
        {
            truckCustomizationManager.isCustomColor = true;
            truckCustomizationManager.customColor = customTruckColor;

            truckCustomizationManager.RPC_CheckCustomization();
            truckCustomizationManager.SaveCustomization();
        }
        else
        {
            // Switching the custom color off keeps the stored customColor, so it returns if the
            // toggle is turned back on.
            truckCustomizationManager.isCustomColor = false;
            truckCustomizationManager.RPC_CheckCustomization();

            truckCustomizationManager.SaveCustomization();
        }

        WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("truck color applied"), 3.5f, "good", false);

        RefreshTruckColor();

        SteamAchievementManager.UnlockAchievement("CUSTOMIZE");
    }

    public void SetTruckHeader(string txt)
    {
        truckCustomHeader.text = txt;
        truckHeaderRefresh.RefreshImmediately();
    }

    public void RefreshSticker()
    {
        int currentSticker = -1;

        // Side 0 is the left sticker; any other value reads the right one. A sticker index of -1
        // means none is applied.
        if (stickerSide == 0)
        {
            currentSticker = truckCustomizationManager.leftSticker;
        }
        else
        {
            currentSticker = truckCustomizationManager.rightSticker;
        }

        if (currentSticker < 0)
        {
            stickerImg.enabled = false;
            noStickerTxt.enabled = true;
            stickerIndexTxt.enabled = false;
            return;
        }

        stickerImg.enabled = true;
        noStickerTxt.enabled = false;
        stickerIndexTxt.enabled = true;
        stickerIndexTxt.text = (currentSticker + 1).ToString() + "/" + truckCustomizationManager.allStickers.Count.ToString();

        stickerImg.texture = truckCustomizationManager.allStickers[currentSticker].material.mainTexture;
        FitStickerTexture(true);
    }

    public void SetSide(int nr)
    {
        stickerSide = nr;
        RefreshSticker();
    }

    void FitStickerTexture(bool fitToWidth = true)
    {
        var rawImage = stickerImg;
        if (rawImage.texture == null)
            return;

        var rt = rawImage.rectTransform;

        float texWidth = rawImage.texture.width;
        float texHeight = rawImage.texture.height;
        // E.g. a 512 by 256 texture has aspect 2, so a width of 200 gets a height of 100.
        float aspect = texWidth / texHeight;

        if (fitToWidth)
        {
            // Keep width fixed, adjust height
            float width = rt.sizeDelta.x;
            rt.sizeDelta = new Vector2(width, width / aspect);
        }
        else
        {
            // Keep height fixed, adjust width
            float height = rt.sizeDelta.y;
            rt.sizeDelta = new Vector2(height * aspect, height);
        }
    }


    public void ChangeSticker(int nr)
    {
        int currentSticker = -1;

        if (stickerSide == 0)
        {
            currentSticker = truckCustomizationManager.leftSticker;
        }
        else
        {
            currentSticker = truckCustomizationManager.rightSticker;
        }

        currentSticker += nr;

        // Same wrap as the icon: -1 means no sticker, and stepping back from -1 wraps to the last
        // sticker.
        if (currentSticker >= truckCustomizationManager.allStickers.Count)
        {
            currentSticker = -1;
        }
        else if (currentSticker == -2)
        {
            currentSticker = truckCustomizationManager.allStickers.Count - 1;
        }
        else if (currentSticker < 0)
        {
            currentSticker = -1;
        }

        if (stickerSide == 0)
        {
            truckCustomizationManager.leftSticker = currentSticker;
        }
        else
        {
            truckCustomizationManager.rightSticker = currentSticker;
        }

        RefreshSticker();

        // The new index is pushed to other players and saved immediately.
        truckCustomizationManager.RPC_CheckCustomization();
        truckCustomizationManager.SaveCustomization();

        SteamAchievementManager.UnlockAchievement("CUSTOMIZE");
    }

    private void OnDisable()
    {
        uiObjectDisplay.Cleanup();
    }
}
