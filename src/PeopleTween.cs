/*
 * Plays a half-second colour tween on its own object, adding a TweenColor if none exists, and
 * refreshes the population display when the tween finishes.
 */
using UnityEngine;
using Mimenia.SDK;

public class PeopleTween : MonoBehaviour {

	TweenColor tweenColor;

    void Awake()
    {
        if (!tweenColor)
            tweenColor = gameObject.AddComponent<TweenColor>();
    }

    public void StartTween(Color color)
    {

        if (!tweenColor)
            return;

        // Clearing first keeps a single finish callback no matter how often the tween is
        // restarted.
        tweenColor.onFinished.Clear();
        tweenColor.onFinished.Add(
                                    new EventDelegate(
                                        delegate()
                                        {
                                            UIMainInterface.MainInterface.Population_OnValuesGlobalChanged();
                                        }));

        TweenColor.Begin(gameObject, 0.5f, color);

    }
}
