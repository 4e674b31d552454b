/*
 * Runs a timed matching puzzle: ResetMinigame spawns one random target per RandomSymbol slot,
 * Update rerolls every unfinished slot every 0.65 s, and slots report clicks through CheckIfWon or
 * FailMinigame. A wrong click plays fail feedback and rolls fresh targets; when every slot
 * matches, the object of interest is repaired or hacked and the minigame closes itself a second
 * later. BeginMinigame must run first, because Update and CheckIfWon rely on player and
 * objOfInterest.
 */
using System.Collections.Generic;
using UnityEngine;

public class SymbolMinigame : MonoBehaviour
{
    public RefreshLayoutUI refreshLayout;
    public List<GameObject> allSymbols;
    public Transform symbolsTopHolder;
    public List<GameObject> randomizedSymbols;
    public List<RandomSymbol> randomizers;
    float randomizeTimer;
    public Animation winAnim;
    public Animation failAnim;
    public AudioSource sfxSource;
    public AudioClip click;
    public AudioClip fail;
    public AudioClip win;

    FPP_Player player;
    GameObject objOfInterest;

    bool quitDelay;
    float quitTimer;

    void Start()
    {
        
    }

    public void BeginMinigame(FPP_Player playerr, GameObject objOfInterestt)
    {
        player = playerr;
        objOfInterest = objOfInterestt;

        ResetMinigame();
        UICursorManager.Instance.ActivateUICursor();
    }

    public void FailMinigame()
    {
        failAnim.Play();
        sfxSource.PlayOneShot(fail,0.5f);
        ResetMinigame();
    }

    public void CheckIfWon()
    {
        int symbolsCorrect = 0;

        for(int i = 0; i < randomizers.Count; i++)
        {
            // Targets and slots pair up by index, which holds because ResetMinigame spawns exactly
            // one target per randomizer in the same order.
            if(randomizers[i].spawnedSymbol.name == randomizedSymbols[i].name)
            {
                symbolsCorrect++;
            }
        }
        if (symbolsCorrect >= randomizers.Count)
        {
            // quitDelay keeps the reward from running twice if another check arrives during the
            // exit wait.
            if (!quitDelay)
            {
                quitDelay = true;
                quitTimer = 0;

                if (objOfInterest.GetComponent<RepairBench>())
                    objOfInterest.GetComponent<RepairBench>().RepairItems();

                if (objOfInterest.GetComponent<HackermansTable>())
                    objOfInterest.GetComponent<HackermansTable>().HackItems();

                winAnim.Play();
                sfxSource.PlayOneShot(win, 0.5f);
            }
        }
    }

    public void ResetMinigame()
    {
        // Old targets are destroyed before new ones are rolled; unlike a slot's consecutive
        // symbols, targets may repeat.
        if(randomizedSymbols.Count > 0)
        {
            foreach (GameObject g in randomizedSymbols)
            {
                Destroy(g.gameObject);
            }
            randomizedSymbols.Clear();
        }

        for (int i = 0; i < randomizers.Count; i++)
        {
            int whichSymbol = Random.Range(0, allSymbols.Count);

            GameObject spawnedPrefab = Instantiate(allSymbols[whichSymbol],symbolsTopHolder);
            spawnedPrefab.transform.name = allSymbols[whichSymbol].name;

            spawnedPrefab.transform.localScale = Vector3.one;

            spawnedPrefab.gameObject.SetActive(true);

            randomizedSymbols.Add(spawnedPrefab);
        }

        foreach (RandomSymbol r in randomizers)
        {
            // Clearing isCorrect makes every slot cycle again, so a failure wipes all progress.
            r.isCorrect = false;
        }

        randomizeTimer = 0;

        refreshLayout.RefreshImmediately();
    }

    public void QuitMinigame()
    {
        player.BlockPlayerMinigame(false);
        Destroy(this.gameObject);
    }

    void Update()
    {
        if (player.isDead)
        {
            Destroy(this.gameObject);
            return;
        }

        if (quitDelay)
        {
            quitTimer += Time.deltaTime;
            // The one-second wait lets the win animation and sound play before the object is
            // destroyed.
            if (quitTimer >= 1)
            {
                quitDelay = false;
                quitTimer = 0;
                QuitMinigame();
            }
        }
        else
        {
            randomizeTimer += Time.deltaTime;

            // All slots reroll together, then the layout is rebuilt so the new symbols are
            // positioned correctly.
            if (randomizeTimer > 0.65f)
            {
                randomizeTimer = 0;
                foreach (RandomSymbol r in randomizers)
                {
                    r.CreateRandomSymbol();
                }

                refreshLayout.RefreshImmediately();
            }

            if (player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Escape))
            {
                QuitMinigame();
            }
        }
    }
}
