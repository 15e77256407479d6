/*
 * Drop target that hands out its GameObject, animator and a trigger name.
 */
using UnityEngine;

namespace Mimenia.SDK.GUI
{
	public interface IDropTarget
	{
		GameObject GetTarget();

		Animator GetAnimator();

		string GetAnimatorDropTriggerName();
	}
}
