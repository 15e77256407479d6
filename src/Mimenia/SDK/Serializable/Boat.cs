namespace Mimenia.SDK.Serializable
{
	/// <summary>
	/// The ship that takes the crates of the boat quests: the steamship on its route.
	/// </summary>
	public static class Boat
	{
		public static Steamship instance
		{
			get { return Steamship.instance; }
		}
	}
}
