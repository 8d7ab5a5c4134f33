/*
 * Swings the object along its local x axis as a sine wave of amplitude distance, keeping local y
 * and z at zero.
 */
using UnityEngine;

public class S_DragonTail : MonoBehaviour
{
    public float speed = 20;
    public float distance = 0.5f;

    void Update()
    {
        transform.localPosition = Vector3.right * distance * Mathf.Sin(Time.time * speed);
    }
}
