public enum FileType
{
	NONE,
	PICTURE,
	SETTINGS
}
