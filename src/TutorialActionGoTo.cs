/*
 * Switches the owning controller to the Target stage; it does not call Complete.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionGoTo: TutorialAction
{
	public const string Name = "Misc/GoTo";
	public TutorialStage Target;

	protected override void Begin()
	{
		Owner.StateChange(Target);
	}
}
