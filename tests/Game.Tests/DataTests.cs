/*
 * Checks the formula evaluator with K and L bound through Expression.Arg, and the data tables
 * loaded at start, whose lookup of an unknown id gives null.
 */
using System.Linq;

using Xunit;

public class DataTests
{
	/// <summary>
	/// With K = 2 and L = 3: 2 + 15 = 17; 5 * 5 = 25; 8 - 0.5 = 7.5; ceil(1.5) + round(1.6) = 2 + 2
	/// = 4. Results are compared to 5 decimal places.
	/// </summary>
	[Theory]
	[InlineData("K + L * 5", 17)]
	[InlineData("(K + L) * 5", 25)]
	[InlineData("2 ^ L - K / 4", 7.5)]
	[InlineData("ceil(L / 2) + round(K * 0.8)", 4)]
	public void ExpressionEvaluatesOperatorsAndVariables(string formula, double expected)
	{
		var expression = new Expression(formula);
		Assert.Equal(expected, expression.Evaluate(new Expression.Arg("K", 2), new Expression.Arg("L", 3)), 5);
	}

	[Fact]
	public void DataLoadsAndUnknownIdsGiveNull()
	{
		Game.Start();
		Assert.True(DataManager.items.count > 0);
		Assert.True(DataManager.entities.count > 0);
		Assert.Null(DataManager.entities[9999]);
		Assert.Null(DataManager.items[9999]);
	}

	[Fact]
	public void NewsOfALevelListsTheEntitiesThatOpenAtIt()
	{
		Game.Start();
		// The chosen entity's first pack opens above level 1, so level - 1 is at least 1 and must
		// not list it.
		var entity = DataManager.entities.entries.OfType<EntityData>().First(e => e.shopPacks != null && e.shopPacks.Length > 0 && e.shopPacks[0].level > 1);
		int level = entity.shopPacks[0].level;
		Assert.Contains(entity, EntityDatabase.GetNews(level).NewEntities);
		Assert.DoesNotContain(entity, EntityDatabase.GetNews(level - 1).NewEntities);
	}
}
