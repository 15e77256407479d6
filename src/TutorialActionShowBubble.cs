/*
 * Shows an icon bubble, or the CustomBubble prefab when one is set, above the current targets and
 * completes at once without waiting for it to vanish.
 */
using UnityEngine;
using Mimenia.SDK.GUI;
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialActionShowBubble : TutorialAction
{
	public const string Name = "Visual/Bubble";

	/// <summary>
	/// Иконка для показа стандартного иконного пузырька
	/// </summary>
	[Tooltip("Иконка для показа стандартного иконного пузырька")]
	public Sprite Icon;

	[Header("Нестандартный пузырек. Icon игнорируются когда он указан")]
	public Bubble CustomBubble;

	[Tooltip("Если не проставлена - иконки появяться над всеми указанными целями")]
	public bool FirstTargetOnly = true;

	[Tooltip("Время жизни пузырька")]
	public float Time = 5;

	protected override void Begin()
	{
		foreach (var item in Owner.Targets)
		{
			// Entities without a view are skipped, so FirstTargetOnly picks the first one that has
			// a view; if none has one, UI targets are tried next.
			if (item == null || item.ViewObject == null) continue;
			ApplyBubble(item.ViewObjectTransform);

			if (FirstTargetOnly)
			{
				Complete();
				return;
			}
		}

		foreach (var item in Owner.UITargets)
		{
			if (item == null) continue;
			ApplyBubble(item.transform);
			if (FirstTargetOnly)
			{
				Complete();
				return;
			}
		}
		Complete();
	}

	private void ApplyBubble(Transform target)
	{
		if (CustomBubble == null) {
			Bubbles.ShowIcon(Bubbles.GetBubbleNode(target), Icon, Time, null);
		} else {
			var bubble = Bubbles.ShowCustom(Bubbles.GetBubbleNode(target), new []{Bubbles.BPrefab(CustomBubble.gameObject)});
			// Custom bubbles are destroyed after Time seconds here, while the icon bubble receives
			// Time directly.
			Object.Destroy(bubble.gameObject, Time);
		}
	}
}
