using UnityEngine;

// Waits for preset amount of seconds.
public class TutorialActionWait : Mimenia.SDK.Tutorial.TutorialAction {
	public const string Name = "Misc/Wait";

	public float Seconds;

	protected override void Begin() {
        CompleteDelayed(Seconds);
	}
}
