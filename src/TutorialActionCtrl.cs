/*
 * Applies camera control limits on behalf of Owner. Block sets Restrictions, then Allow grants
 * Permissions, scoped to the current entity and UI targets when the matching flags are set and
 * passed null otherwise. It then completes.
 */
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionCtrl: TutorialAction
{
	public const string Name = "Camera/SetRestrictions";
	public const string Description = "Устанавливает ограничения на управление, привязанные к данному туториалу. Они автоматически отменяются в конце туториала.";
	public GameCamera.Restrictions Restrictions = GameCamera.Restrictions.Everything;
	public GameCamera.Restrictions Permissions;

	public bool AllowTargets = true;
	public bool AllowUITargets = true;

	protected override void Begin()
	{
		GameCamera.Block(Owner, Restrictions);
		GameCamera.Allow(Owner, Permissions, AllowTargets ? Owner.Targets : null, AllowUITargets ? Owner.UITargets : null);
		Complete();
	}
}
