/*
 * Logs when it begins and ends but never completes itself, so it holds the tutorial until another
 * step moves on.
 */
using UnityEngine;

public class TutorialActionPause : Mimenia.SDK.Tutorial.TutorialAction {

	protected override void Begin() {
        Debug.Log("Tutorial Paused...");
	}

    protected override void End() {
        Debug.Log("Tutorial Unpaused");
    }
}
