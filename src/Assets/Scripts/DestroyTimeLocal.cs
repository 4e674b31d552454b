using UnityEngine;

/// <summary>
/// Counts down in Update and destroys this object when time reaches zero or below.
/// </summary>
public class DestroyTimeLocal : MonoBehaviour
{
    public float time = 10;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        time -= Time.deltaTime;

        if(time <= 0)
        {
            Destroy(gameObject);
        }
    }
}
