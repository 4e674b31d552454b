/*
 * Shows a feed from spy cameras, found among objects tagged Pickupable that carry a SpyCamera
 * component. On enable it scans for cameras and activates one; only the chosen camera object stays
 * active, and a loading panel covers the view for 1.25 seconds after each switch. Disabling the
 * component switches every camera object off.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marks an object as a spy camera; cameraObj is switched on to produce its feed.
/// </summary>
public class SpyCamera : MonoBehaviour
{
    public GameObject cameraObj;
}

public class SpyCameraManager : MonoBehaviour
{
    public List<SpyCamera> allCameras;
    public RawImage camRenderImg;
    public TextMeshProUGUI currentCamTxt;
    public TextMeshProUGUI timeTxt;
    public GameObject nextCamButton;
    public GameObject prevCamButton;
    public GameObject mainObj;
    public GameObject loadingFeedObj;
    public GameObject camViewObj;
    public GameObject noCamerasObj;
    WorldManager WM;
    int index;
    bool loadingFeed;
    float loadFeedTimer;

    /// <summary>
    /// WorldManager is found by tag once and then cached.
    /// </summary>
    private void OnEnable()
    {
        if (WM == null)
        {
            WM = GameObject.FindGameObjectWithTag("WorldManager").GetComponent<WorldManager>();
        }

        GetCameras();
        ActivateCamera();
    }

    private void OnDisable()
    {
        DisableAllCameras();
    }

    /// <summary>
    /// Rescans before disabling, so cameras added since the last scan are switched off too.
    /// </summary>
    public void DisableAllCameras()
    {
        GetCameras();
        foreach (var item in allCameras)
        {
            item.cameraObj.SetActive(false);
        }
    }

    /// <summary>
    /// Resets index to 0 on each scan, so it can't point past a shorter list.
    /// </summary>
    public void GetCameras()
    {
        index = 0;
        allCameras.Clear();

        foreach (var item in GameObject.FindGameObjectsWithTag("Pickupable"))
        {
            if (item.GetComponent<SpyCamera>())
            {
                allCameras.Add(item.GetComponent<SpyCamera>());
            }
        }
    }

    /// <summary>
    /// The index isn't clamped here. ActivateCamera shows the next button only when index+1 is
    /// below Count and the previous button only when index is above 0.
    /// </summary>
    public void ChangeIndex(int i)
    {
        index += i;
        ActivateCamera();
    }

    public void ActivateCamera()
    {
        if (allCameras.Count <= 0)
        {
            mainObj.SetActive(false);
            noCamerasObj.SetActive(true);
            return;
        }
        else
        {
            mainObj.SetActive(true);
            noCamerasObj.SetActive(false);
            // The label is one-based, so index 0 shows "CAM 1".
            currentCamTxt.text = "CAM " + (index + 1).ToString();

            if (index + 1 < allCameras.Count)
            {
                nextCamButton.SetActive(true);
            }
            else
            {
                nextCamButton.SetActive(false);
            }

            if (index > 0)
            {
                prevCamButton.SetActive(true);
            }
            else
            {
                prevCamButton.SetActive(false);
            }
        }

        // Every camera is switched off first, so only the chosen one renders. The 1.25-second
        // timer then counts down in Update.
        foreach (var item in allCameras)
        {
            item.cameraObj.SetActive(false);
        }

        allCameras[index].cameraObj.SetActive(true);
        camViewObj.SetActive(false);
        loadingFeedObj.SetActive(true);
        loadingFeed = true;
        loadFeedTimer = 1.25f;
    }

    private void Update()
    {
        if (WM.localPlayer != null)
        {
            timeTxt.text = WM.enviro.Time.GetTimeString();
        }

        // A destroyed camera at the current index triggers a rescan, which falls back to the first
        // camera.
        if (allCameras.Count > 0)
        {
            if (allCameras[index] == null)
            {
                GetCameras();
                ActivateCamera();
            }

            if (loadingFeed)
            {
                loadFeedTimer -= Time.deltaTime;
                if (loadFeedTimer <= 0f)
                {
                    loadingFeed = false;
                    camViewObj.SetActive(true);
                    loadingFeedObj.SetActive(false);
                }
            }
        }
    }
}
