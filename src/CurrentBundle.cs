/// <summary>
/// Holds the build's version string and application identifier as static read-only values.
/// </summary>
public static class CurrentBundle
{
	public static readonly string version = "1.22";
	public static readonly string identifier = "com.mimenia.cartooncity";
}
