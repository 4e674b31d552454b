/*
 * Grows a UI rectangle with its distance from the object tagged MainCamera, easing its size toward
 * the starting size plus distance times increaseMagnitude on both axes. While no active camera is
 * held, it searches by tag every quarter second rather than every frame.
 */
using UnityEngine;

public class UISizeByDistance : MonoBehaviour
{
    RectTransform rect;

    Vector2 normalSize;

    public float increaseMagnitude = 2.5f;

    public float currentDistance;

    Vector2 lerpSize;

    float extraSize;

    float getCamTimer;
    Transform playerCamera;

    // Start is called before the first frame update
    void Start()
    {
        rect = gameObject.GetComponent<RectTransform>();

        normalSize = rect.sizeDelta;

        lerpSize = normalSize;
    }

    // Update is called once per frame
    void Update()
    {
        if(playerCamera == null || !playerCamera.gameObject.activeInHierarchy)
        {
            getCamTimer += Time.deltaTime;
            if(getCamTimer > 0.25f)
            {
                getCamTimer = 0f;

                if(GameObject.FindGameObjectWithTag("MainCamera"))
                {
                    playerCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;
                }
            }
        } else
        {
            currentDistance = Vector3.Distance(transform.position, playerCamera.transform.position);

            // Example: a 100 by 50 base at distance 4 with magnitude 2.5 targets 110 by 60,
            // closing a deltaTime times 10 share of the gap each frame.
            lerpSize = Vector2.Lerp(lerpSize, normalSize + new Vector2(currentDistance * increaseMagnitude, currentDistance * increaseMagnitude), Time.deltaTime * 10f);

            rect.sizeDelta = lerpSize;
        }
    }
}
