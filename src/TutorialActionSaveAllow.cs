/*
 * Allows or blocks saving through a static Player.CanSave handler that forces the flag to false.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionSaveAllow : TutorialAction
{
	public const string Name = "Misc/SaveAllow";

	public bool IsAllowed;

	protected override void Begin()
	{
		// Removing first keeps a single subscription however often this runs.
		Player.CanSave -= BlockSave;

		if (!IsAllowed) {
			Player.CanSave += BlockSave;
		}

		Complete();
	}

	static void BlockSave(ref bool _canSave)
	{
		_canSave = false;
	}
}
