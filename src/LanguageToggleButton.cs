/*
 * Switches a language button between its selected and unselected look by toggling a check mark, a
 * frame and a pair of text objects; the settings window calls it on every language button.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageToggleButton : MonoBehaviour
{
    [SerializeField]
    private GameObject okImage;
    [SerializeField]
    private Image frameImage;

    [SerializeField]
    private GameObject activeText;
    [SerializeField]
    private GameObject passiveText;

    /// <summary>
    /// Selected shows the mark and the active text and hides the frame; unselected does the
    /// reverse, so exactly one of each pair is visible.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            okImage.SetActive(true);
            frameImage.enabled = false;

            passiveText.SetActive(false);
            activeText.SetActive(true);
        }
        else
        {
            okImage.SetActive(false);
            frameImage.enabled = true;

            activeText.SetActive(false);
            passiveText.SetActive(true);
        }
    }
}
