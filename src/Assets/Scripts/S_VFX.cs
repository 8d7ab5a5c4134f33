/*
 * Plays a particle effect at a position for duration seconds, then Update stops it and deactivates
 * the object until the next Setup.
 */
using UnityEngine;

public class S_VFX : MonoBehaviour
{
    public ParticleSystem effect;
    public float duration = 2;
    float timer;

    public void Setup(Vector3 position)
    {
        transform.position = position;
        gameObject.SetActive(true);
        effect.Play();
        timer = duration;
    }

    void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            effect.Stop();
            gameObject.SetActive(false);
        }
    }
}
