public enum FileParam : byte
{
	PERCENT,
	WIDTH,
	HEIGHT,
	DESCR,
	FILETYPE,
	CHECK,
	LINK,
	URL
}
