/// <summary>
/// Animation phase of farm plants and animals.
/// </summary>
public enum FarmBarmAnimState
{
	idle,
	grow,
	harvest,
	ready
}
