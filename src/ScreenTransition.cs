/*
 * Base for screen transitions. Awake caches the GameObject and hides it. StartTransition
 * reactivates it and runs the subclass coroutine, which must call onSwap while the screen is
 * covered and set done.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Provides a skeleton for a screen transition effect to be used when changing between main and secondary game modes.
/// There would be an OnSwap callback to perform the mode change.
/// To use, create a prefab from this script/class, set appropriate Show and Hide behaviors, add a Canvas and so on
/// in the editor.
/// </summary>
public abstract class ScreenTransition : MonoBehaviour
{
	/// <summary>
	/// Hides Component.gameObject; subclasses use this cached reference.
	/// </summary>
	protected GameObject gameObject;

	protected abstract IEnumerator TransitionRoutine(EventHandler onSwap);

	public bool done { get; protected set; }

	protected virtual void Awake ()
	{
		// Cache the GameObject in case it gets destroyed before we need it
		gameObject = base.gameObject;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Triggers the transition to change the mode
	/// </summary>
	/// <param name="onSwap">On swap: the callback for just after the screen is covered</param>
	public void StartTransition (EventHandler onSwap)
	{
		// The object must be active before StartCoroutine, because Unity cannot start coroutines
		// on an inactive GameObject.
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		StopAllCoroutines();
		StartCoroutine(TransitionRoutine(onSwap));

	}

	public delegate void EventHandler();
}
