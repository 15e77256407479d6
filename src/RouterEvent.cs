/// <summary>
/// Byte-backed enum of eight router event names, NONE first.
/// </summary>
public enum RouterEvent : byte
{
	NONE,
	FIRST,
	CLICK,
	LOGIN,
	SHOWB,
	LevelUp,
	SEX,
	BDATE
}
