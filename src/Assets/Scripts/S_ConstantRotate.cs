/*
 * Spins the object about its own up axis at speed degrees per second. After SlowDown, speed eases
 * toward zero each frame, so the spin decays but never reaches exactly zero.
 */
using UnityEngine;

public class S_ConstantRotate : MonoBehaviour
{
    bool spin = true;
    public float speed = 1500;
    void Start()
    {

    }

    void Update()
    {
        transform.RotateAround(transform.position, transform.up, Time.deltaTime * speed);
        if (!spin)
        {
            speed = Mathf.Lerp(speed, 0, Time.deltaTime);
        }
    }

    public void SlowDown()
    {
        spin = false;
    }
}
