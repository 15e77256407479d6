/*
 * Makes the recipe entry for Data in the open production window the only UI target; if none is
 * found, the UI target list stays empty.
 */
using UnityEngine;
using Mimenia.SDK.Tutorial;


public class TutorialActionSelectReceipe : TutorialAction
{
	public const string Name = "Targets/UISelectReceipe";
	public const string Description = "Указывает рецепт интерфейса в качетсве цели. Окно производства уже должно быть открыто на этот момент";

	public ItemData Data;

	protected override void Begin()
	{
		Owner.UITargets.Clear();
		var item = UIFeedBase.GetItemObject(Data);
		if (item == null)
		{
			Debug.LogWarning("No recepie for item found! Abort!");
		}
		else
		{
			Owner.UITargets.Add(item);
		}
		GameCamera.UpdateRestrictions();
		Complete();
	}
}
