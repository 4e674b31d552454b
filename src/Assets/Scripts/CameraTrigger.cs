using UnityEngine;

public class CameraTrigger : MonoBehaviour
{
    public SecurityCamera camera;
    public SpotlightAngle angle;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        camera.playerInCameraRange = angle.playerInRange;
    }
}
