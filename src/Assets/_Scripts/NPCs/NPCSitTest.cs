using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class NPCSitTest : MonoBehaviour
{
    public Transform sitPosition;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// ProButton exposes this method as a clickable button in the Unity inspector.
    /// </summary>
    [ProButton]
    public void MoveToSitPosition()
    {
    }

    [ProButton]
    public void UpdateSitTransformToNPC()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
