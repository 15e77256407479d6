/// <summary>
/// Four store parameter names, LEVEL first, numbered from zero.
/// </summary>
public enum StoreParamName
{
	LEVEL,
	USERID,
	USER_ID,
	KeyNotServer
}
