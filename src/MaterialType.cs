/// <summary>
/// Shared material kinds; Sprite uses the default sprite shader, others UI shaders.
/// </summary>
public enum MaterialType
{
	Sprite,
	Grayscale,
	Additive
}
