using UnityEngine;

public class ThrownRotate : MonoBehaviour
{
    public float rotateSpeed = 25.0f;
    public Vector3 rotation;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Turns at rotateSpeed times 50 degrees per second, so the default 25 gives 1250.
        transform.Rotate(rotation, rotateSpeed * Time.deltaTime * 50);
    }
}
