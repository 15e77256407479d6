namespace Mimenia.SDK.Fences
{
	/// <summary>
	/// Side of a fence tile and the neighbour it looks at.
	/// </summary>
	public enum Direction
	{
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
}
