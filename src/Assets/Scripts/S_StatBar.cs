/*
 * Shows a value on an image's fill, clamped to 0 through 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_StatBar : MonoBehaviour
{
    public Image fill;

    public void SetValue(float value)
    {
        fill.fillAmount = Mathf.Clamp01(value);
    }
}
