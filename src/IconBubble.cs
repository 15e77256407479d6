using System;
using UnityEngine;

/// <summary>
/// A bubble showing one icon; tapping it runs its action.
/// </summary>
public class IconBubble : BubbleButton
{
	[SerializeField]
	private SpriteRenderer icon;

	public void Set(Sprite _icon, Action _onClick)
	{
		if (icon == null)
			icon = GetComponentInChildren<SpriteRenderer>() ?? gameObject.AddComponent<SpriteRenderer>();
		icon.sprite = _icon;
		onClick = _onClick;
	}
}
