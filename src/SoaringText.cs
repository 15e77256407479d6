/*
 * Shows a floating message, either a localized level-required notice or given text, and later
 * plays a scale and colour tween that ends by hiding it. The timer field holds the state: Init
 * sets it to 0, Update counts it up until it passes delay, and a camera pre-click can start the
 * animation earlier. Hide raises hideMessage before deactivating the text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;

public class SoaringText : MonoBehaviour
{
    private float duration = 1f;
    //floating", the longest, adjust the time so it dissapear when the floating is done
    [SerializeField]
    private Text text;
    [SerializeField]
    private TweenColor colorTweener;
    [SerializeField]
    private TweenScale scaleTweener;
    private const string needLevelKey = "Level_needed";
    /// <summary>
    /// Negative means no message is pending; AnimStart sets it back to -1, so the tweens start once
    /// per message.
    /// </summary>
    float timer = -1f;
    public float delay;
    int prevLvl;
    public static SoaringText instance;

    public delegate void HideMessage();
    public event HideMessage hideMessage;

    public void Init(int level, float duration = 1f)
    {
        if (!text.gameObject.activeSelf)
        {
            // Removing before adding keeps one subscription even if the handler is still attached
            // from an earlier message.
            GameCamera.instance.preClick -= AnimStart;
            GameCamera.instance.preClick += AnimStart;
            text.gameObject.SetActive(true);
            text.gameObject.transform.localScale = Vector3.one;
            text.color = Color.white;
            text.text = string.Format(Language.Get(needLevelKey), level);
            this.duration = duration;
            timer = 0;
        }
    }

    public void Init(string pText)
    {
        if (!text.gameObject.activeSelf)
        {
            GameCamera.instance.preClick -= AnimStart;
            GameCamera.instance.preClick += AnimStart;
            text.gameObject.SetActive(true);
            text.gameObject.transform.localScale = Vector3.one;
            text.color = Color.white;
            // This overload leaves duration as it was, so the last value set by the level-based
            // Init is used, or 1 if none was.
            text.text = pText;
            timer = 0;
        }
    }

    public void Hide()
    {
        if (hideMessage != null)
            hideMessage();

        text.gameObject.SetActive(false);
    }

    void Awake()
    {
        instance = this;
    }

    private void AnimStart()
    {
        // Needs the timer to have advanced past 0, so a click that comes before the first Update
        // after Init does not start the animation.
        if (timer > 0)
        {
            timer = -1;

            scaleTweener.onFinished = new List<EventDelegate>()
                    {new EventDelegate(
                        delegate ()
                        {
                            Hide();
                        }
                        )};

            colorTweener.duration = duration;
            scaleTweener.duration = duration;

            scaleTweener.ResetToBeginning();
            colorTweener.ResetToBeginning();

            colorTweener.PlayForward();
            scaleTweener.PlayForward();

            GameCamera.instance.preClick -= AnimStart;
        }
    }

    void Update()
    {
        if (timer >= 0)
        {
            timer += Time.deltaTime;
            if (timer > delay)
                AnimStart();
        }
    }
}
