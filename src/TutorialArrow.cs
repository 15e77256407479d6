/*
 * Makes a floating pointer's first child bob back and forth indefinitely, interpolating its scale,
 * local position and image color along a curve. Each enable destroys any previous tweener, builds
 * a fresh one on the child and plays it forward. The finish callback then flips the direction, so
 * the tween ping-pongs.
 */
using UnityEngine;

/// <summary>
///     Animated floating element, that floats vertically
/// </summary>
public class TutorialArrow : FloatingElement {
    private FloatLinearTweener tweener;
    [SerializeField] private AnimationCurve tweenerCurve;
    [SerializeField] private Color fromColor;
    [SerializeField] private Color toColor;
    [SerializeField] private Vector3 fromScale = new Vector3(0.9f, 1.1f, 1f);
    [SerializeField] private Vector3 toScale = new Vector3(1.1f, 0.9f, 1f);
    [SerializeField] private Vector3 fromPosition = new Vector3(0f, -20f, 0f);
    [SerializeField] private Vector3 toPosition = new Vector3(0f, 20f, 0f);

    protected override void OnEnable() {
        base.OnEnable();
        if (tweener) {
            Destroy(tweener);
        }

        SetupTweener();
        tweener.PlayForward();
    }

    private void SetupTweener() {
        var child = transform.GetChild(0);
        var image = child.gameObject.GetComponent<UnityEngine.UI.Image>();
        tweener = child.gameObject.AddComponent<FloatLinearTweener>();
        // Tweens a value from 0 to 1. On each step the raw value goes through tweenerCurve before
        // the lerps, so the curve shapes the motion between the from and to settings.
        tweener.Set(0f, 0f, 1f, 3f, 3f,
            delegate(float value) {
                value = tweenerCurve.Evaluate(value);
                child.localScale = Vector3.Lerp(fromScale, toScale, value);
                child.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
                image.color = Color.Lerp(fromColor, toColor, value);
            }, delegate(bool a) {
                if (tweener.direction) {
                    tweener.PlayReverse();
                } else {
                    tweener.PlayForward();
                }
            });
    }
}
