/*
 * Blinks a mesh by swapping its material: ActivateBlink starts a coroutine that alternates between
 * lightMat and normalMat.
 */
using UnityEngine;
using System.Collections;

public class FuseLight : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so Blink needs Start to have run first.
    /// </summary>
    private MeshRenderer renderer;
    public Material normalMat;
    public Material lightMat;

	private bool current;

    private void Start()
    {
        renderer = gameObject.GetComponent<MeshRenderer>();
    }

    public void ActivateBlink()
    {
        StartCoroutine(Blink());
    }

    public IEnumerator Blink()
    {
        // The coroutine makes six toggles 0.2 s apart, and the even count leaves current as it was
        // before the blink.
        for (int i = 0; i < 6; i++)
        {
            current = !current;
            if (current)
                renderer.material = lightMat;
            else
                renderer.material = normalMat;

            if (i == 6)
                renderer.material = normalMat;

            yield return new WaitForSeconds(0.2f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
