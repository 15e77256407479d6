using System;
using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.Entities;

using UnityEngine;
using UnityEngine.EventSystems;

using Xunit;
using Xunit.Abstractions;

public class MapFeatureTests
{
	private readonly ITestOutputHelper output;
	public MapFeatureTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Scratch()
	{
		Game.Start();
		var mill = (EntityRepairable)Player.Current.Entities.GetEntities().First(e => e.EntityData.name == "OldMill");
		GameCamera.instance.Tap(EngineHost.Find("Players/Player/Entities/OldMill"));
		Game.Run(0.1f);
		EventSystemStandIn.Click(EngineHost.Find("GUI/UIDefaultNeedItem/okButton"));
		Game.Run(0.1f);
		var job = mill.GetData<ComponentJobQueueData>();
		output.WriteLine("repairing " + mill.IsRepairing + " gotjob " + job.GotJob() + " drop " + job.GotDrop() + " view " + mill.ViewGameObject);
		Game.Run(25f);
		output.WriteLine("repairing " + mill.IsRepairing + " gotjob " + job.GotJob() + " drop " + job.GotDrop() + " repaired " + mill.IsRepaired);
	}
}
