/*
 * Keeps the chosen gloves in PlayerPrefs under "CurrentGloves" and shows only the renderer at that
 * index; SetGloves saves first and then reloads.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomizeGloves : MonoBehaviour
{

    public List<SkinnedMeshRenderer> glovesRenderers;
    public int currentGloves;
    public void LoadGloves(){
        // GetInt returns 0 when the key is unset, so the first pair shows by default; an index
        // outside the list hides them all.
        currentGloves = PlayerPrefs.GetInt("CurrentGloves");

        for(int i = 0; i<glovesRenderers.Count; i++){
            if(i == currentGloves){
                glovesRenderers[i].gameObject.SetActive(true);
            }else glovesRenderers[i].gameObject.SetActive(false);
        }
    }
    public void SetGloves(int nr){
         PlayerPrefs.SetInt("CurrentGloves", nr);
         LoadGloves();
    }
}
