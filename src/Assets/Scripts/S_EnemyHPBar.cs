/*
 * A health bar for one player that shrinks a mask to the target's HP ratio, then fades out once
 * the target is dead or gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_EnemyHPBar : MonoBehaviour
{
    RectTransform maskRT;
    Text nameText;
    S_GUIFadeInOut fio;
    S_PlayerController target;
    float startDeltaX;

    void Start()
    {
        // Reads maskRT, which Setup assigns, so Setup must run before this Start.
        startDeltaX = maskRT.sizeDelta.x;
    }

    public void Setup(string name, float showDelay, S_PlayerController target)
    {
        fio = GetComponent<S_GUIFadeInOut>();
        maskRT = transform.GetChild(0).GetComponent<RectTransform>();
        nameText = transform.GetChild(1).GetComponent<Text>();
        nameText.text = name;
        fio.FadeInWithDelay(showDelay);
        this.target = target;
        enabled = true;
    }

    void Update()
    {
        if (target != null && target.Alive)
        {
            // A 200-wide mask at an HP ratio of 0.25 becomes 50 wide.
            maskRT.sizeDelta = new Vector2(Mathf.Lerp(0, startDeltaX, target.GetHPRatio()), maskRT.sizeDelta.y);
        }
        else
        {
            maskRT.sizeDelta = new Vector2(0, maskRT.sizeDelta.y);
            // Turning itself off stops updates until Setup is called again and re-enables it.
            enabled = false;
            fio.FadeOut();
        }
    }
}
