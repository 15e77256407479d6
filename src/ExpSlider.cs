/*
 * Wraps an Image's fill amount as a value clamped to 0..1, so setting 1.5 stores 1 and -0.2 stores
 * 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;

public class ExpSlider : MonoBehaviour {
    public Image fillImage;

    private float fillAmount;

    public float value
    {
        get
        {
            return fillAmount;
        }
        //max 1.0
        set
        {
            fillAmount = value <= 0 ? 0 : (value > 1.0f ? 1.0f : value);
            fillImage.fillAmount = fillAmount;
        }
    }
}
