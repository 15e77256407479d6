using System;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class QuestTests
{
	private readonly ITestOutputHelper output;
	public QuestTests(ITestOutputHelper o) { output = o; }

	void Dump()
	{
		var q = Player.Current.Quests;
		foreach (var list in q.AllQuests)
			foreach (var o in list.Orders)
			{
				output.WriteLine(o.OwnerQuest.name + " active=" + o.Active + " stage=" + (o.Active != null ? o.Active.currentStage + "" : "-"));
				if (o.Active != null)
				foreach (var ob in o.Active.GetObjectives())
					output.WriteLine("  " + ob.Text + " " + ob.Progress + "/" + ob.MaxProgress);
			}
		output.WriteLine("pending rewards " + q.GetRewardsPending().Count + " coins " + Player.Current.Items.Coins.Count + " quests window " + GUIManager.Instance.GetWindow<QuestsInterface>().IsOpened);
	}

	[Fact]
	public void Scratch()
	{
		Game.Start();
		Dump();
		var order = Player.Current.Quests.AllQuests[0].Orders[0];
		((QuestLogic)order.Active.AllObjectives[0]).Skip();
		Game.Run(1f);
		Dump();
		GUIManager.Instance.GetWindow<QuestsInterface>().Close();
		Game.Run(6f);
		Dump();
		Game.Run(6f);
		Dump();
	}
}
