/*
 * Sets every entity target of the owning stage to NewState, then completes straight away.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionChangeState: TutorialAction
{
	public const string Name = "Entities/ChangeState";

	public EntityState NewState;

	protected override void Begin()
	{
		foreach (var target in Owner.Targets)
		{
			target.CurrentEntityState = NewState;
		}
		Complete();
	}
}
