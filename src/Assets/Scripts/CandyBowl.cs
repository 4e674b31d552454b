/*
 * Lets the local player use a candy bowl once per in-game day for 25 HP and 10 XP. The day of last
 * use is stored in the ES3 cache under one fixed key. Update polls once a second and loads it as
 * soon as the world is ready and all players have spawned.
 */
using UnityEngine;

public class CandyBowl : MonoBehaviour
{
    bool tryLoad;
    float loadTimer;

    public int usedOnDay;

    // Start is called before the first frame update
    void Start()
    {
        tryLoad = true;
    }

    public void LoadBowl()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
      
        usedOnDay = ES3.Load<int>("CandyBowlDay", 0, settings);

        // A saved day later than the current one, such as 12 while the world is on day 3, is
        // treated as coming from another world.
        if (WorldManager.Instance.currentDay < usedOnDay)
        {
            usedOnDay = 0; //world was changed, reset the bowl
        }
    }

    public void UseBowl()
    {
        // The check compares against the exact current day, so the bowl works again as soon as the
        // day number changes.
        if (usedOnDay == WorldManager.Instance.currentDay)
        {
            WorldManager.Instance.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("candy bowl used today"), 3.5f, "bad", false);
            return;
        }

        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        usedOnDay = WorldManager.Instance.currentDay;

        ES3.Save<int>("CandyBowlDay", usedOnDay, settings);

        WorldManager.Instance.localPlayer.Heal(25);
        WorldManager.Instance.localPlayer.skillManager.ReceiveXP(10);

        WorldManager.Instance.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("you receive") + ": 25HP; 10XP", 3f, "good", false);
    }

    // Update is called once per frame
    void Update()
    {
        if (tryLoad)
        {
            loadTimer += Time.deltaTime;

            if (loadTimer >= 1f)
            {
                loadTimer = 0;

                if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {

                    tryLoad = false;
                    LoadBowl();
                }
            }
        }
    }
}
