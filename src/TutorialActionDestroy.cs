/*
 * Removes the stage's targets, entities first and then non-UI objects. This happens either at once
 * or after a shrink animation run as a coroutine on the current Player. With FirstTargetOnly, only
 * the first valid target is shrunk and destroyed. WaitForAnimation holds completion until the
 * coroutine ends; otherwise the action completes right after starting it.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionDestroy: TutorialAction
{
	public const string Name = "Entities/Destroy";

	public bool WaitForAnimation;
	public bool FirstTargetOnly = true;
	public bool UseAnimation = true;

	protected override void Begin()
	{
		if (!UseAnimation)
		{
			DestroyTargets();
			Complete();
		}
		else
		{
			// Capacity covers every entity and UI target.
			var targets = new List<Transform>(Owner.Targets.Count + Owner.UITargets.Count);
			foreach (var entity in Owner.Targets)
			{
				if (entity == null || entity.ViewObject == null) continue;
				targets.Add(entity.ViewObjectTransform);
				if (FirstTargetOnly) break;
			}
			// UI targets are collected only when all targets are wanted or no entity with a view
			// was found.
			if (!FirstTargetOnly || targets.Count==0)
				foreach (var ui in Owner.UITargets)
				{
					if (ui == null || ui.transform is RectTransform) continue;
					targets.Add(ui.transform);
					if (FirstTargetOnly) break;
				}

			if (targets.Count >= 0)
			{
				Player.Current.StartCoroutine(ShrinkAndDestroy(targets));
				if (!WaitForAnimation) Complete();
			}
			else Complete();
		}
	}

	private IEnumerator ShrinkAndDestroy(List<Transform> _targets)
	{
		// The first yield waits one frame before shrinking starts.
		yield return null;
		var time = 0.0f;
		while (time < 1.0f)
		{
			var i = _targets.Count - 1;
			while (i >= 0)
			{
				var trg = _targets[i];
				if (trg != null)
					trg.localScale *= 1.0f - 0.05f * Time.deltaTime * 60;
				i--;
			}
			time += Time.deltaTime;
			yield return null;
		}

		DestroyTargets();
		Complete();
	}

	private void DestroyTargets()
	{
		foreach (var entity in Owner.Targets)
		{
			if (entity == null) continue;
			entity.Destroy();
			// With FirstTargetOnly, returning after the first non-null entity means UI targets are
			// destroyed only when no entity is present.
			if (FirstTargetOnly) return;
		}

		foreach (var ui in Owner.UITargets)
		{
			if (ui == null || ui.transform is RectTransform) continue;
			// Destroys the UI target object itself; RectTransform targets are skipped as in
			// collection.
			Object.Destroy(ui);
			if (FirstTargetOnly) return;
		}
	}
}
