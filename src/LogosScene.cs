/*
 * Plays a startup sequence of logos one after another, then loads the scene at build index 1.
 * Start resets several PlayerPrefs keys and hides every logo. After a short real-time pause it
 * either goes straight to the menu or calls ShowLogo. ShowLogo arms a fade-in for the logo at
 * currentLogo. Update fades that logo in for its time, fades it out, advances currentLogo and
 * calls ShowLogo again until the list runs out. Pressing Escape or B at any point hides all logos
 * and loads the menu at once.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogosScene : MonoBehaviour
{
    public List<CanvasGroup> logos;

    /// <summary>
    /// Seconds each logo spends in its fade-in phase, indexed like logos, so it needs at least as
    /// many entries as logos.
    /// </summary>
    public List<float> timePerLogo;

    public int currentLogo;

    private bool logoAppear;

    private float logoAppearTimer;

    private bool logoDisappear;

    private Player rewiredPlayer;

    private IEnumerator Start()
    {
        rewiredPlayer = ReInput.players.GetPlayer(0);
        Time.timeScale = 1f;
        Cursor.visible = false;
        PlayerPrefs.SetString("QuitReason", "");
        PlayerPrefs.SetInt("SetOnlineOffline", -1);
        PlayerPrefs.SetInt("SlotWasSelected", 0);
        PlayerPrefs.SetInt("CE_Check", 0);
        foreach (CanvasGroup logo in logos)
        {
            logo.alpha = 0f;
        }
        yield return new WaitForSecondsRealtime(0.15f);
        if (GameSettings.Instance.gameSettingsData.skipIntroLogos)
        {
            LoadMenu();
        }
        else
        {
            ShowLogo();
        }
    }

    public void ShowLogo()
    {
        if (currentLogo >= logos.Count)
        {
            LoadMenu();
            return;
        }
        logoAppear = true;
        logoAppearTimer = timePerLogo[currentLogo];
    }

    public void LoadMenu()
    {
        SceneManager.LoadScene(1);
    }

    private void Update()
    {
        if (rewiredPlayer.GetButtonDown("Escape") || rewiredPlayer.GetButtonDown("B Button"))
        {
            foreach (CanvasGroup logo in logos)
            {
                logo.alpha = 0f;
            }
            logoAppear = false;
            logoDisappear = false;
            LoadMenu();
        }
        else
        {
            if (logoAppear)
            {
                logos[currentLogo].alpha = Mathf.Lerp(logos[currentLogo].alpha, 1f, Time.deltaTime * 10f);
                logoAppearTimer -= Time.deltaTime;
                if (logoAppearTimer <= 0f)
                {
                    logoAppear = false;
                    logoDisappear = true;
                }
            }
            if (!logoDisappear)
            {
                return;
            }
            // Fades out at 10 alpha units per second, so a fully shown logo reaches 0 after 0.1 s
            // and then the next logo starts.
            logos[currentLogo].alpha = Mathf.MoveTowards(logos[currentLogo].alpha, 0f, Time.deltaTime * 10f);
            if (logos[currentLogo].alpha <= 0f)
            {
                logoDisappear = false;
                currentLogo++;
                ShowLogo();
            }
        }
    }
}
