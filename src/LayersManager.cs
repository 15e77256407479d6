/// <summary>
/// Indices of the physics layers used for taps.
/// </summary>
public static class LayersManager
{
	public const int clickableLayer = 8;
	public const int clickerLayer = 9;
}
