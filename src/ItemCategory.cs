/// <summary>
/// Item kind stored in one byte; None is zero, the default.
/// </summary>
public enum ItemCategory : byte
{
	None,
	Currency,
	Resource,
	Tool
}
