/*
 * Moves alpha toward 1 or 0 in unscaled time. Fading in reactivates a hidden object starting from
 * alpha 0, and reaching alpha 0 while fading out deactivates it. A delay counts down first.
 */
using UnityEngine;

public class S_GUIFadeInOut : MonoBehaviour
{
    public float fadeTime = 0.25f;
    public float alpha = 1;
    float targetAlpha = 1;
    float delay;

    public void FadeIn()
    {
        FadeInWithDelay(0);
    }

    public void FadeOut()
    {
        FadeOutWithDelay(0);
    }

    public void FadeInWithDelay(float seconds)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            alpha = 0;
        }
        targetAlpha = 1;
        delay = seconds;
    }

    public void FadeOutWithDelay(float seconds)
    {
        targetAlpha = 0;
        delay = seconds;
    }

    void Update()
    {
        //menus fade while the game is paused too
        if (delay > 0)
        {
            delay -= Time.unscaledDeltaTime;
            return;
        }
        // The step is elapsed time divided by fadeTime, so with 0.25 s a 0.1 s frame moves alpha
        // by 0.4.
        alpha = Mathf.MoveTowards(alpha, targetAlpha, Time.unscaledDeltaTime / fadeTime);
        if (alpha <= 0 && targetAlpha <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
