/*
 * Fade-to-black transition and global instance. The coroutine fades the CanvasGroup alpha up until
 * it reaches 1, calls onSwap while fully black, sets done, fades back to 0 and deactivates itself.
 * StartTransition activates it again on the next use.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A class inheriting the ScreenTransition class to change gamemode between main and secondary with a black out.
/// </summary>
public class BlackoutScreenTransition : ScreenTransition
{
	public static BlackoutScreenTransition instance;

	private CanvasGroup canvasGroup;
	FloatLinearTweener alphaTweener;

	protected override void Awake ()
	{
		base.Awake ();

		instance = this;
		canvasGroup = GetComponent<CanvasGroup>();
		alphaTweener = gameObject.AddComponent<FloatLinearTweener>();
		alphaTweener.Set(0.0f, 0.0f, 1.0f, 2.5f, 0.0f + 1.5f, delegate(float value)
		{
			// The tweener drives the canvas opacity directly each update.
			canvasGroup.alpha = value;
		});

		alphaTweener.ResetToBeginning();
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		instance = null;
	}

	protected override IEnumerator TransitionRoutine (EventHandler onSwap)
	{
		done = false;
		alphaTweener.PlayForward();

        // Wait for fade to end
        while (alphaTweener.value < 1.0f)
        {
            yield return null;
        }

		// Wait a frame
		yield return null;

		// Runs only after alpha has reached 1 and one more frame has passed, so the mode change is
		// never visible.
		if (onSwap != null)
		{
			onSwap();
		}

		yield return null;
        done = true;
		alphaTweener.PlayReverse();

        // Wait for fade to end
        while (alphaTweener.value > 0.0f)
        {
            yield return null;
        }

        // Hidden once alpha is back to 0, matching the state Awake leaves.
        gameObject.SetActive(false);
	}
}
