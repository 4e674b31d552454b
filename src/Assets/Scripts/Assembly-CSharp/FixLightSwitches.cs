using com.cyborgAssets.inspectorButtonPro;
using ES3Internal;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FixLightSwitches : MonoBehaviour
{

    void Start()
    {
        
    }

    [ProButton]
    public void FixSwitches()
    {
    }
}
