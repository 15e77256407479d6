using UnityEngine;

public static class SpriteTools
{
	/// <summary>
	/// Size of the sprite's rectangle in pixels.
	/// </summary>
	public static Vector2 Size(Sprite _sprite)
	{
		return _sprite.rect.size;
	}
}
