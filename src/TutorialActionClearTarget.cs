/*
 * Empties the owning stage's entity and/or UI target lists as the flags select, calls
 * GameCamera.UpdateRestrictions, and completes.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionClearTarget: TutorialAction
{
	public const string Name = "Targets/Clear";
	public const string Description = "Сбрасывает список целей.";
	
	public bool ClearEntities = true;
	public bool ClearUIs = true;

	protected override void Begin()
	{
		if (ClearEntities)
			Owner.Targets.Clear();
		if (ClearUIs)
			Owner.UITargets.Clear();
		// Called even when both flags are false.
		GameCamera.UpdateRestrictions();
		Complete();
	}
}
