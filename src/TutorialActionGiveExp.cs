/*
 * Grants experience to the current player. The base amount comes from GiveType: zero for
 * ExactValue, or the amount needed to reach Level or the next level. GiveExp is then added to it.
 * A positive total is added as the experience item with no checks; otherwise the action completes.
 * With WaitForAnim, completion waits until the item slider finishes animating the experience item,
 * and End unsubscribes.
 */
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionGiveExp: TutorialAction
{
	public const string Name = "Player/GiveEXP";

	public enum Type: int
	{
		ExactValue,
		ToLevel,
		ToNextLevel
	}

	public int GiveExp;
	public Type GiveType = Type.ToNextLevel;
	public int Level = -1;
	public bool WaitForAnim = true;

	protected override void Begin()
	{
		var exp = 0;
		switch (GiveType)
		{
			case Type.ToLevel:
				exp = _PlayerExperience.ExpNeedToLevel(Player.Current, Level);
				break;
			case Type.ToNextLevel:
				exp = _PlayerExperience.ExpNeedToLevel(Player.Current);
				break;
		}
		// For example, ToNextLevel with 120 needed and GiveExp 30 gives 150; ExactValue with
		// GiveExp 0 gives 0 and completes without adding anything.
		exp += GiveExp;

		if (exp > 0)
			Player.Current.Items.AddItem(ItemDatabase.instance.expId, exp, null, ProcessMethod.NoCheck);
		else
		{
			Complete();
			return;
		}

		if (WaitForAnim)
			UIItemCountSlider.OnAnimationEnd += WaitForEnd;
		else
			Complete();
	}

	private void WaitForEnd(Item _i)
	{
		// Animation ends for other items are ignored.
		if (_i.id == ItemDatabase.instance.expId)
			Complete();
	}

	protected override void End()
	{
		if (WaitForAnim)
			UIItemCountSlider.OnAnimationEnd -= WaitForEnd;
	}
}
