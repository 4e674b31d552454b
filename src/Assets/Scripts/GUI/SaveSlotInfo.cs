/*
 * Shows a summary of one save slot in the menu and handles clicks on it. OnEnable builds the
 * slot's ES3 file name from its index, then GetData reads the mode, money, level and playtime from
 * that file and shows either the info panel or the empty placeholder. ClickOnSlot selects the
 * profile and opens the main page for an existing save or the new-game page otherwise.
 * DeleteSaveFile removes the file and redraws the slot through GetData.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SaveSlotInfo : MonoBehaviour
{
    public MainMenu menu;
    public RefreshLayoutUI refreshLayout;
    public TextMeshProUGUI modeNameTxt;
    public TextMeshProUGUI modeDescTxt;
    public Image modeColorBG;
    public GameObject modeInfoObj;
    public GameObject emptyObj, deleteObj;
    public GameModes gameModes;
    public int saveSlotIndex;
    string saveFile;

    private void OnEnable()
    {
        // For index 2 this gives the prefix followed by "2.es3". It must be set before GetData,
        // because every ES3 call in this class reads saveFile.
        saveFile =  BackupManager.MAIN_SAVE_FILE_PREFIX + saveSlotIndex + ".es3";
        GetData();
    }

    public void ClickOnSlot()
    {
        // While the delete confirmation object is visible, clicks on the slot are ignored, so the
        // profile is not opened mid-delete.
        if(deleteObj.activeInHierarchy)
        {
            return;
        }

        menu.SelectSaveProfile(saveSlotIndex);
        PlayerPrefs.SetInt("SlotWasSelected", 1);
        if (ES3.FileExists(saveFile))
        {
            menu.ActivatePage("MAIN");
        }
        else
        {
            menu.ActivatePage("NEW GAME");
        }
        
    }

    public void DeleteSaveFile()
    {
        ES3.DeleteFile(saveFile);
        GetData();
    }

    public void GetData()
    {
        deleteObj.SetActive(false);
        if (ES3.FileExists(saveFile))
        {
            // If a key is missing, these defaults apply: mode 0, playtime 0, money 0 and level 1.
            int selectedGameModeIndex = ES3.Load<int>("GameMode", saveFile, 0);
            float totalPlaytime = ES3.Load<float>("TotalPlaytime", saveFile, 0);
            int teamMoney = ES3.Load<int>("TeamMoney", saveFile, 0);
            int teamLevel = ES3.Load<int>("Level", saveFile, 1);

            modeInfoObj.SetActive(true);
            emptyObj.SetActive(false);

            // The stored mode index is used directly as a list index, so it must lie inside
            // gameModes.gameModes.
            modeNameTxt.text = I2.Loc.LocalizationManager.GetTranslation(gameModes.gameModes[selectedGameModeIndex].modeName);
            modeColorBG.color = gameModes.gameModes[selectedGameModeIndex].modeTextColor;

            modeDescTxt.text = I2.Loc.LocalizationManager.GetTranslation("credits") + ": ₡" + teamMoney 
                + "\n" + I2.Loc.LocalizationManager.GetTranslation("player level") + ": " + teamLevel + "\n" + I2.Loc.LocalizationManager.GetTranslation("game time") + ": " + FloatToTime(totalPlaytime);
        }
        else
        {
            modeInfoObj.SetActive(false);
            emptyObj.SetActive(true);
        }
        // Rebuilds the layout in the same frame, because toggling the panels changes the slot's
        // content size.
        refreshLayout.RefreshImmediately();
    }

    /// <summary>
    /// Formats hours and two-digit minutes. For example, 3725 seconds gives hrs 1 and min 2 (62.08
    /// % 60), which prints "1:02".
    /// </summary>
    public static string FloatToTime(float seconds)
    {
        float sec = Mathf.Floor((seconds % 60f) * 100f) / 100f;
        int min = (int)((seconds / 60f) % 60);
        int hrs = (int)(seconds / 3600f);
        return string.Format("{0}:{1:00}", hrs, min, sec);
    }
}
