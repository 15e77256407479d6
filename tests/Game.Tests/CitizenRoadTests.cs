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

	private static void Click(string path)
	{
		Assert.True(UnityEngine.EventSystems.EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Game.Run(0.5f);
	}

	private static void Tap(string path)
	{
		GameCamera.instance.Tap(EngineHost.Find(path));
		Game.Run(0.5f);
	}

	private static void Start(bool fresh = true)
	{
		foreach (var key in new[] { "fence", "path", "road" })
			PlayerData.SerializationUnsubscribe(key);
		Game.Start(fresh);
	}

	private static void Tutorial()
	{
		EngineHost.Find("Tutorials/Welcome").GetComponent<Mimenia.SDK.Tutorial.Tutorial>().Stop();
		Game.Run(0.5f);
	}

	[Fact]
	public void Explore4()
	{
		Start();
		Tutorial();
		var citizens = Player.Current.Entities.GetEntities<EntityCitizen>();
		for (int k = 0; k < 30; k++)
		{
			Game.Run(1f);
			foreach (var c in citizens) output.WriteLine(k + "  " + c.ViewObject + " " + (c.ViewObject != null ? c.ViewObjectPosition.ToString() + " moving " + c.ViewObject.GetComponent<TownUnit>().IsMoving + " nav " + c.ViewObject.GetComponent<NavAgent>().IsMoving() : "") + " target " + c.Target + " quest " + c.Quest);
		}
	}

	[Fact]
	public void Explore3()
	{
		Start();
		Tutorial();
		var fence = (EntityData)EntityDatabase.instance.entries.Find(e => e.name == "Fence");
		var house = EngineHost.Find("Players/Player/Entities/House");
		var builder = EntityBuilder.CreateDraggable(fence, true);
		Game.Run(0.1f);
		GameCamera.instance.Drag(builder.ViewGameObject, house.transform.position + new Vector3(1.5f, 0, 0));
		Game.Run(0.5f);
		var hfb = EngineHost.Find("HouseFenceBuilder");
		output.WriteLine("fence tiles " + hfb.transform.childCount);
		EngineHost.Quit();
		Start(false);
		Game.Run(1f);
		hfb = EngineHost.Find("HouseFenceBuilder");
		output.WriteLine("after reload fence tiles " + hfb.transform.childCount);
		Tap("HouseFenceBuilder/Fence(Clone)");
		output.WriteLine("delete active " + EngineHost.Find("HouseFenceBuilder/DeleteButton").activeSelf);
		output.WriteLine("click delete " + UnityEngine.EventSystems.EventSystemStandIn.Click(EngineHost.Find("HouseFenceBuilder/DeleteButton/delete")));
		Game.Run(0.5f);
		output.WriteLine("confirm open " + UIConfirmAction.Instance.IsOpened);
		var yes = EngineHost.Find("GUI/UIConfirmAction/yesButton");
		output.WriteLine("click yes " + UnityEngine.EventSystems.EventSystemStandIn.Click(yes));
		Game.Run(0.5f);
		output.WriteLine("after delete fence tiles " + hfb.transform.childCount);
	}

	[Fact]
	public void Explore2()
	{
		Start();
		Tutorial();
		output.WriteLine("restr0 " + GameCamera.GetRestrictions());
		var fence = (EntityData)EntityDatabase.instance.entries.Find(e => e.name == "Fence");
		var house = EngineHost.Find("Players/Player/Entities/House");
		output.WriteLine("house at " + house.transform.position);
		var builder = EntityBuilder.CreateDraggable(fence, true);
		Game.Run(0.1f);
		GameCamera.instance.Drag(builder.ViewGameObject, house.transform.position + new Vector3(1.5f, 0, 0));
		Game.Run(0.5f);
		output.WriteLine("coins " + Player.Current.Items.Coins.Count);
		var hfb = EngineHost.Find("HouseFenceBuilder");
		output.WriteLine("fence tiles " + hfb.transform.childCount);
		for (int i = 0; i < hfb.transform.childCount; i++) output.WriteLine("  " + hfb.transform.GetChild(i).name + " " + hfb.transform.GetChild(i).position + " active " + hfb.transform.GetChild(i).gameObject.activeSelf);
		var citizens = Player.Current.Entities.GetEntities<EntityCitizen>();
		output.WriteLine("citizens " + citizens.Count);
		foreach (var c in citizens) output.WriteLine("  " + c.ViewObject + " " + (c.ViewObject != null ? c.ViewObjectPosition.ToString() : "") + " target " + c.Target);
		Game.Run(5f);
		foreach (var c in citizens) output.WriteLine("  " + c.ViewObject + " " + (c.ViewObject != null ? c.ViewObjectPosition.ToString() : "") + " target " + c.Target);
		Game.Run(20f);
		foreach (var c in citizens) output.WriteLine("  " + c.ViewObject + " " + (c.ViewObject != null ? c.ViewObjectPosition.ToString() : "") + " target " + c.Target);
		output.WriteLine("population " + Player.Current.Population.Value);
	}

	[Fact]
	public void Explore()
	{
		Start();
		Tutorial();
		output.WriteLine("restr0 " + GameCamera.GetRestrictions());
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
