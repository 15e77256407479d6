/*
 * Hides the tutorial dialog, passing Weak, which stays false unless set in code since it is not
 * serialized, and then completes at once.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialStageDialogClose : TutorialAction {

	public const string Name = "Windows/DialogClose";
	public const string Description = "Скрывает окно диалогов.";

    [System.NonSerialized]
    public bool Weak = false;

	protected override void Begin() {
        UITutorialInterface.Hide(Weak);
		Complete();
	}
}
