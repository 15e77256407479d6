using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CitizenRoadTests
{
	private readonly ITestOutputHelper output;
	public CitizenRoadTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Explore()
	{
		Game.Start();
		var highway = (EntityData)EntityDatabase.instance.entries.Find(e => e.name == "Highway" && ((EntityData)e).Category == EntityCategory.Road);
		int coins = Player.Current.Items.Coins.Count;
		var builder = EntityRoadBuilder.CreateDraggable(highway);
		Game.Run(0.1f);
		var view = builder.ViewGameObject;
		output.WriteLine("view " + view + " at " + view.transform.position);
		GameCamera.instance.Drag(view, new Vector3(3, 0, 8));
		Game.Run(0.1f);
		output.WriteLine("after drag at " + view.transform.position + " dragged " + Map.instance.CurrenltyDragged);
		var mo = view.GetComponentInParent<MapObject>();
		output.WriteLine("mo " + mo + " clickable " + (mo != null ? mo.IsClickable.ToString() : "-") + " canplace " + Map.instance.CanPlace(mo));
		output.WriteLine("restr " + GameCamera.GetRestrictions());
		GameCamera.instance.Tap(view);
		output.WriteLine("after tap dragged " + Map.instance.CurrenltyDragged);
		Game.Run(0.5f);
		var graph = AstarPath.active.astarData.gridGraph;
		output.WriteLine("tags: " + Enumerable.Count(graph.nodes, n => n.Tag == 1) + " coins " + coins + " to " + Player.Current.Items.Coins.Count);
		output.WriteLine("TheRoad children " + Mimenia.SDK.Road.TheRoad.Instance.transform.childCount);
	}
}
