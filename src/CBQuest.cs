/// <summary>
/// Whether the story quests of the current player are restored and can be shown.
/// </summary>
public static class CBQuest
{
	public static bool available;
}
