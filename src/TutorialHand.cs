/*
 * Animates a tutorial hand that fades in, sweeps across its targets while showing the pointing
 * sprite, then fades out, and repeats this while enabled. The alpha tweener is created once, on
 * first enable, and reused afterwards. Showing restarts the Animate coroutine; hiding or disabling
 * stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     A little hand that shows on target
///     Added to any UI item for tutorial purposes
/// </summary>
public class TutorialHand : FloatingElement {
    private Image img; //object's sprite
    private TweenAlpha tweener;

    protected override void OnEnable() {
        base.OnEnable();
        img = GetComponent<Image>();
        if (tweener == null) {
            tweener = gameObject.AddComponent<TweenAlpha>();
            tweener.from = 0f;
            tweener.to = 1f;
            tweener.duration = 0.5f;
        }

        OnShow();
    }

    protected override void OnDisable() {
        base.OnDisable();
        OnHide();
    }

    protected override void OnShow() {
        StopCoroutine("Animate");
        // Coroutines only run on active objects, so the animation starts only when this object is
        // itself active.
        if (gameObject.activeSelf) {
            StartCoroutine("Animate");
        }
    }

    protected override void OnHide() {
        StopCoroutine("Animate");
    }

    private IEnumerator Animate() {
        while (true) {
            img.sprite = Icons.hand.GetSprite();
            CurrentTarget = 0f;
            tweener.PlayForward();
            // After this, the loop polls tweener.enabled until the fade-in completes.
            yield return new WaitForEndOfFrame();
            while (tweener.enabled) {
                yield return null;
            }

            img.sprite = Icons.handPoint.GetSprite();
            var time = -0.1f;
            // CurrentTarget runs from -0.1 until it passes Targets.Count - 0.9, rising at 1.5
            // units per second. For example, with 2 targets it goes from -0.1 to 1.1, which takes
            // about 0.8 seconds.
            while (time <= Targets.Count - 0.9f) {
                CurrentTarget = time;
                time += Time.deltaTime * 1.5f;
                yield return null;
            }

            img.sprite = Icons.hand.GetSprite();
            tweener.PlayReverse();
            while (tweener.enabled) {
                yield return null;
            }
        }
    }
}
