using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

public class QuestTests
{
	private readonly ITestOutputHelper output;
	public QuestTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Scratch()
	{
		Game.Start();
		EngineHost.Find("Tutorials/Welcome").GetComponent<Tutorial>().Stop();
		Game.Run(0.5f);
		Player.Current.Quests.QuestPendingBegin();
		Game.Run(0.5f);
		output.WriteLine("restr " + GameCamera.GetRestrictions() + " windows " + GUIManager.Instance.AnyWindowsOpened());
		EventSystemStandIn.Click(EngineHost.Find("GUI/UIMainInterface/shopButton"));
		Game.Run(0.5f);
		GameCamera.instance.OnDragStart += t => output.WriteLine("dragstart " + t + " mouse " + Input.mousePosition);
		output.WriteLine("restr " + GameCamera.GetRestrictions() + " active " + string.Join(",", TutorialBase.Active));
		GUIManager.OnWindowOpened += w => output.WriteLine("OPEN " + w.name + " " + Environment.StackTrace.Split('\n').Skip(2).Take(12).Aggregate((a, b) => a + "\n" + b));
		GUIManager.OnWindowClosed += w => output.WriteLine("CLOSE " + w.name);
		Program.Drag(EngineHost.Find("GUI/ShopWindow/scroller/items/Shop: House"), new Vector3(2f, 0f, -6f));
		output.WriteLine("dragged " + Map.instance.CurrenltyDragged + " coins " + Player.Current.Items.Coins.Count + " mouse " + Input.mousePosition);
		Game.Run(0.5f);
		output.WriteLine("windows " + string.Join(",", GUIManager.Instance.GetComponentsInChildren<WindowBase>().Where(w => w.IsOpened).Select(w => w.name)));
		output.WriteLine("coins " + Player.Current.Items.Coins.Count + " builders " + Player.Current.Entities.GetEntities<EntityBuilder>().Count);
	}
}
