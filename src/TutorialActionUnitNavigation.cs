/*
 * Sets whether target units move around with the navigator; TownUnit is looked up on the object
 * itself rather than its children, and entities without a view are skipped.
 */
using UnityEngine;
using Mimenia.SDK.Tutorial;


public class TutorialActionUnitNavigation : TutorialAction
{
	public const string Name = "Misc/UnitNavigationMode";

	public bool UseNavigator = true;

	protected override void Begin()
	{
		foreach (var item in Owner.Targets)
		{
			if (item.ViewObject == null) continue;
			var unit = item.ViewObject.GetComponent<TownUnit>();
			if (unit != null)
			{
				unit.MoveAroundWithNavigator = UseNavigator;
			}
		}
		foreach (var item in Owner.UITargets)
		{
			if (item == null) continue;
			var unit = item.GetComponent<TownUnit>();
			if (unit != null)
			{
				unit.MoveAroundWithNavigator = UseNavigator;
			}
		}
		Complete();
	}
}
