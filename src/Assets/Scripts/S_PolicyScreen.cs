/*
 * A consent panel whose two checkboxes load and write the AcceptedPolicy and Collectdata flags on
 * DataManager.player. The play button is interactable only while the first checkbox is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_PolicyScreen : MonoBehaviour
{
    [SerializeField] S_GUIFadeInOut holder;
    [SerializeField] S_Checkbox[] checkboxes;
    [SerializeField] Button playButton;

    public void Show()
    {
        holder.FadeIn();
        // Index 0 is the policy checkbox and index 1 the data checkbox; both are loaded from the
        // saved values before the listeners are attached.
        checkboxes[0].OverrideState(DataManager.player.AcceptedPolicy);
        checkboxes[1].OverrideState(DataManager.player.Collectdata);

        checkboxes[0].OnToggle.AddListener(delegate { UpdateState(); });
        checkboxes[1].OnToggle.AddListener(delegate { UpdateState(); });
        UpdateState();
    }

    /// <summary>
    /// Runs on every toggle and writes the checkbox states straight into the saved player data.
    /// </summary>
    public void UpdateState()
    {
        DataManager.player.AcceptedPolicy = checkboxes[0].Active;
        DataManager.player.Collectdata = checkboxes[1].Active;
        playButton.interactable = DataManager.player.AcceptedPolicy;
    }

    public void Hide()
    {
        holder.FadeOut();
    }

    public void Accept()
    {
        S_GUIManager.instance.AcceptedPolicy();
    }

    public void ShowPolicy()
    {
        // Opens the privacy policy page in the system browser.
        Application.OpenURL("https://gamestudio.example/privacy-policy/");
    }

    public void ShowTerms()
    {
        Application.OpenURL("https://gamestudio.example/terms-of-service/");
    }
}
