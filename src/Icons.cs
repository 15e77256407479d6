using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icons the code asks for by name rather than through a data entry.
/// </summary>
public enum Icons
{
	hand,
	handPoint,
	citizen,
	area,
	basket,
	people,
	coinIcon,
	goodsIcon,
	zzz,
	smile
}

public static class _Icons
{
	private static readonly Dictionary<Icons, Sprite> sprites = new Dictionary<Icons, Sprite>();

	/// <summary>
	/// The game has no art for these, so each icon is a blank sprite named after it, made once.
	/// </summary>
	public static Sprite GetSprite(this Icons _icon)
	{
		Sprite sprite;
		if (!sprites.TryGetValue(_icon, out sprite))
		{
			sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			sprite.name = _icon.ToString();
			sprites[_icon] = sprite;
		}
		return sprite;
	}
}
