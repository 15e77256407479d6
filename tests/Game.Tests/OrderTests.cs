using System;
using System.Linq;
using Mimenia.SDK;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

public class OrderTests
{
	private readonly ITestOutputHelper output;
	public OrderTests(ITestOutputHelper o) { output = o; }

	private void Screen(string path, int depth = 0)
	{
		var go = path == null ? null : EngineHost.Find(path);
		if (go == null) { output.WriteLine("no " + path); return; }
		Print(go, 0);
	}
	private void Print(GameObject t, int d)
	{
		if (!t.activeInHierarchy) return;
		var l = t.GetComponent<UnityEngine.UI.Text>();
		output.WriteLine(new string(' ', d * 2) + t.name + (l != null && !string.IsNullOrEmpty(l.text) ? " \"" + l.text + "\"" : ""));
		for (int i = 0; i < t.transform.childCount; i++) Print(t.transform.GetChild(i).gameObject, d + 1);
	}

	[Fact]
	public void Scratch()
	{
		Game.Start();
		var q = Player.Current.Quests;
		output.WriteLine("coins " + Player.Current.Items.Coins.Count);
		GameCamera.instance.Tap(EngineHost.Find("Players/Player/Entities/DeliveryStation"));
		Game.Run(0.1f);
		Screen("GUI/UIRepairDelivery");
		output.WriteLine("click ok " + EventSystemStandIn.Click(EngineHost.Find("GUI/UIRepairDelivery/okButton")));
		Game.Run(1f);
		output.WriteLine("repaired " + q.DeliveryRepaired + " coins " + Player.Current.Items.Coins.Count + " quests " + q.CarQuests.Count);
		GameCamera.instance.Tap(EngineHost.Find("Players/Player/Entities/DeliveryStation"));
		Game.Run(0.1f);
		Screen("GUI/UICarQuests");
	}
}
