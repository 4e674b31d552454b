/*
 * One clickable slot in the symbol minigame: each CreateRandomSymbol call swaps in a random
 * symbol, and a click compares that symbol by name with the minigame's target at symbolIndex,
 * either marking the slot correct and asking for a win check or failing the whole minigame.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomSymbol : MonoBehaviour
{
    public SymbolMinigame minigame;
    public int symbolIndex;
    public List<GameObject> allSymbols;
    public GameObject spawnedSymbol;
    public bool isCorrect;

    //Previous asset index
    private int previousSymbolIndex = -1;

    private void Start()
    {
        
    }

    public void CreateRandomSymbol()
    {
        // A correct slot stops cycling, so its matching symbol stays shown until ResetMinigame
        // clears isCorrect.
        if (isCorrect)
            return;

        //Make sure to destroy current
        if (spawnedSymbol != null)
        {
            Destroy(spawnedSymbol);
        }

        int whichSymbol;
        // Rerolls to avoid showing the same symbol twice in a row; the count check stops an
        // endless loop when only one symbol exists.
        do
        {
            whichSymbol = UnityEngine.Random.Range(0, allSymbols.Count);
        } while (whichSymbol == previousSymbolIndex && allSymbols.Count > 1);

        GameObject spawnedPrefab = Instantiate(allSymbols[whichSymbol], transform);
        // Names are copied from the prefab because correctness is decided by comparing names.
        spawnedPrefab.transform.name = allSymbols[whichSymbol].name;

        spawnedPrefab.transform.localScale = Vector3.one;
        spawnedPrefab.GetComponent<RectTransform>().localPosition = Vector3.zero;

        spawnedPrefab.gameObject.SetActive(true);

        spawnedSymbol = spawnedPrefab;

        previousSymbolIndex = whichSymbol;
    }

    public void OnClicked()
    {
        if (isCorrect)
            return;

        gameObject.GetComponent<Animation>().Stop();
        gameObject.GetComponent<Animation>().Play();
        minigame.sfxSource.PlayOneShot(minigame.click);

        if (minigame.randomizedSymbols[symbolIndex].transform.name == spawnedSymbol.transform.name)
        {
            Debug.Log("Good symbol");
            isCorrect = true;
            minigame.CheckIfWon();
        }
        else
        {
            Debug.Log("Bad symbol");
            minigame.FailMinigame();
        }
    }

}
