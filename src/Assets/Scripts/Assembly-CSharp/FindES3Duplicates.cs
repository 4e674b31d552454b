/*
 * Editor button that lists every prefab registered with the active scene's ES3 reference manager
 * and reports which prefab IDs occur more than once.
 */
using com.cyborgAssets.inspectorButtonPro;
using ES3Internal;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FindES3Duplicates : MonoBehaviour
{
    public List<string> prefabNames;
    public List<string> es3Ids;
    public List<int> amountInList;
    public List<ES3Prefab> duplicates;

    void Start()
    {
        
    }

    [ProButton]
    public void FindDuplicates()
    {
        // Any exception while clearing is swallowed, and the scan continues.
        try
        {
            prefabNames.Clear();
            es3Ids.Clear();
            amountInList.Clear();
            duplicates.Clear();
        }
        catch
        {

        }

        List<ES3Prefab> prefabs = ES3ReferenceMgrBase.GetManagerFromScene(SceneManager.GetActiveScene(), true).prefabs;
        for (int i = 0; i < prefabs.Count; i++)
        {
            prefabNames.Add(prefabs[i].name);
            es3Ids.Add(prefabs[i].prefabId.ToString());
        }
        // Each prefab is counted against the full ID list, so an ID shared by two prefabs gives
        // both of them a count of 2 and adds both to duplicates.
        for (int l = 0; l < prefabs.Count; l++)
        {
            int num = Count(es3Ids, prefabs[l].prefabId.ToString());
            amountInList.Add(num);
            if (num > 1)
            {
                duplicates.Add(prefabs[l]);
            }
        }
    }

    int Count(List<string> list, string NameSearch) => list.Count(n => n == NameSearch);


    void Update()
    {
        
    }
}
