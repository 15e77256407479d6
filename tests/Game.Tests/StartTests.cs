/*
 * Checks that a plain game start loads item data and a loaded current player.
 */
using Mimenia.SDK;

using Xunit;

public class StartTests
{
	[Fact]
	public void StartLoadsDataAndCity()
	{
		Game.Start();
		Assert.True(DataManager.items.count > 0);
		Assert.NotNull(Player.Current);
		Assert.True(Player.Current.Loaded);
	}
}
