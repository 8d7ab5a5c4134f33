/*
 * Shows a shield object; Explode plays a particle burst and hides the shield.
 */
using UnityEngine;

public class S_TurtleShield : MonoBehaviour
{
    public GameObject shield;
    public ParticleSystem burst;

    public void ShowShield()
    {
        shield.SetActive(true);
    }

    public void Explode()
    {
        burst.Play();
        shield.SetActive(false);
    }
}
