/// <summary>
/// Three sprite keys: People, Timer and MaxPeople, numbered from zero.
/// </summary>
public enum SpritesEnum
{
	People,
	Timer,
	MaxPeople
}
