/// <summary>
/// Two choices of space: the game world's or the UI canvas's.
/// </summary>
public enum UISpace
{
	WorldSpace,
	CanvasSpace
}
