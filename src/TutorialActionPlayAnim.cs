/*
 * Plays AnimationName on every entity view and UI target, preferring a Mecanim Animator and
 * falling back to a Spine SkeletonAnimation found in children; missing components or states only
 * log warnings.
 */
using UnityEngine;
using Mimenia.SDK.Tutorial;

public class TutorialActionPlayAnim : TutorialAction
{
	public const string Name = "Visual/PlayAnim";

	public string AnimationName = "idle";

	protected override void Begin()
	{
		foreach (var entity in Owner.Targets)
		{
			PlayOn(entity.ViewGameObject);
		}
		foreach (var target in Owner.UITargets)
		{
			PlayOn(target);
		}
		Complete();
	}

	private void PlayOn(GameObject _target)
	{
		if (_target == null) return;
		var animator = _target.GetComponentInChildren<Animator>();
		if (animator != null)
		{
			int hash = Animator.StringToHash(AnimationName);
			// Only layer 0 is checked, so a state that exists solely on another layer is reported
			// as missing.
			if (animator.HasState(0, hash))
			{
				animator.Play(AnimationName);
			}
			else
			{
				Debug.LogWarning("Object " + _target.name + " does not have animaion with name " + AnimationName);
			}
		} else {
			var animSpine = (_target.GetComponentInChildren<SkeletonAnimation>());
			if (animSpine != null)
			{
				animSpine.AnimationName = AnimationName;
			}
			else
			{
				Debug.LogWarning("Object " + _target.name + " does not have MechAnim/Spine animator components!");
			}
		}
	}
}
