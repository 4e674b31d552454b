/*
 * Applies one explosion impulse, centred on explosionPos, to every listed rigidbody when the
 * object starts; Explode can also be called again later.
 */
using UnityEngine;

public class ExplosionForce : MonoBehaviour
{
    public Rigidbody[] addForceTo;
    public float radius = 3f;
    public float power = 200f;
    public Transform explosionPos;

    void Start()
    {
        Explode();
    }

    public void Explode()
    {
        foreach (Rigidbody rigidbody in addForceTo)
        {
            rigidbody.AddExplosionForce(power, explosionPos.position, radius, 0f);
        }
    }

    void Update()
    {
        
    }
}
