/*
 * An animated on/off switch. Toggle and OverrideState set the logical state, and Update moves
 * alpha toward 1 or 0 at 8 per second. UpdateState then redraws the background color, the knob
 * position and the icon fades.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class S_Checkbox : MonoBehaviour
{
    [SerializeField] Color offBackgroundColor;
    [SerializeField] Color onBackgroundColor;
    [SerializeField] Image background;

    [SerializeField] RectTransform switchRT;
    [SerializeField] Image yesIcon, noIcon;

    bool active;
    public bool Active { get { return active; } }

    /// <summary>
    /// An alpha of 0 draws the off look and 1 draws the on look; a full change takes 1/8 of a
    /// second.
    /// </summary>
    float alpha;

    public UnityEvent OnToggle = new UnityEvent();

    void Update()
    {
        if (active)
        {
            if (alpha < 1)
            {
                alpha += Time.deltaTime * 8;
                if (alpha > 1)
                    alpha = 1;

                UpdateState();
            }
        }
        else
        {
            if (alpha > 0)
            {
                alpha -= Time.deltaTime * 8;
                if (alpha < 0)
                    alpha = 0;

                UpdateState();
            }
        }
    }

    void UpdateState()
    {
        Color bgColor = Color.Lerp(offBackgroundColor, onBackgroundColor, alpha);
        background.color = bgColor;

        // The knob's x runs from -25 at alpha 0 to 25 at alpha 1.
        switchRT.anchoredPosition = Vector2.left * 25 + Vector2.right * 50 * alpha;

        yesIcon.color = new Color(yesIcon.color.r, yesIcon.color.g, yesIcon.color.b, alpha);
        noIcon.color = new Color(noIcon.color.r, noIcon.color.g, noIcon.color.b, 1 - alpha);
    }

    /// <summary>
    /// Sets the state without invoking OnToggle. It starts alpha at the opposite end, so the switch
    /// first draws the old look and then animates into the new one.
    /// </summary>
    public void OverrideState(bool state)
    {
        active = state;

        if (active)
        {
            alpha = 0;
        }
        else
        {
            alpha = 1;
        }
        UpdateState();
    }

    /// <summary>
    /// OnToggle fires after the flip, so listeners reading Active see the new value; the visual
    /// change follows in Update.
    /// </summary>
    public void Toggle()
    {
        active = !active;
        if (OnToggle != null)
            OnToggle.Invoke();
    }
}
