/*
 * Fades a full-screen image's alpha between zero and the alpha it had at startup, using a tweener
 * whose applied values are written back into the image colour. The first instance to wake becomes
 * the static target of Show and Hide, which do nothing when no instance exists. Hiding disables
 * the image once the fade ends, and showing re-enables it before fading in.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIVignette : MonoBehaviour
{

    public Image Image;
    public FloatLinearTweener Alpha;

    public static GUIVignette Main;

    private float visibleAlpha;

    private void Awake()
    {
        if (Main == null)
        {
            Main = this;
        }
        // The alpha set in the editor becomes the target of every later show.
        visibleAlpha = Image.color.a;
        if (!Image.enabled)
        {
            Color c = Image.color;
            c.a = 0;
            Image.color = c;
        }
        Alpha.from = Image.color.a;
        Alpha.onApplyValue += delegate(float _value)
        {
            Color c = Image.color;
            c.a = _value;
            Image.color = c;
        };
    }

    public static void Show(float _speed = 1)
    {
        if (Main != null)
        {
            Main.DoShow(_speed);
        }
    }

    public static void Hide(float _speed = 1)
    {
        if (Main != null)
        {
            Main.DoHide(_speed);
        }
    }

    public void DoShow(float _speed = 1)
    {
        Image.enabled = true;
        Alpha.from = Alpha.value;
        Alpha.to = visibleAlpha;
        // Clears any pending disable left by an earlier hide, so a show that interrupts a hide
        // keeps the image enabled.
        Alpha.onFinished = null;
        Alpha.forwardSpeed = _speed;
        Alpha.reverseSpeed = _speed;
        Alpha.ResetToBeginning();
        Alpha.PlayForward();
    }

    public void DoHide(float _speed = 1)
    {
        if (!Image.enabled)
        {
            return;
        }

        Image.enabled = true;
        Alpha.from = Alpha.value;
        Alpha.to = 0;
        Alpha.forwardSpeed = _speed;
        Alpha.reverseSpeed = _speed;
        Alpha.onFinished += delegate
        {
            Image.enabled = false;
        };
        Alpha.ResetToBeginning();
        Alpha.PlayForward();
    }

    private void Reset()
    {
        Image = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
        Alpha = GetComponent<FloatLinearTweener>() ?? gameObject.AddComponent<FloatLinearTweener>();
    }
}
