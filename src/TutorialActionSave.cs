/*
 * Saves the current player's game right away, then completes.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialActionSave : TutorialAction
{
	public const string Name = "Misc/SaveGame";

	protected override void Begin()
	{
		Player.Current.Save(true, false);
		Complete();
	}
}
