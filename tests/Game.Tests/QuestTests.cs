using System.Linq;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.GUI.Window;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Xunit;

// Story quests, citizens' requests and achievements, driven as the player does.
public class QuestTests
{
	static System.Text.StringBuilder Log = new System.Text.StringBuilder();
	private const string Farm = "Players/Player/Entities/WheatFarm";
	private const string Citizen = "Players/Player/Entities/Citizen";
	private const string Objective = "GUI/QuestsInterface/questItem/prefab(Clone)/countText";

	// A new city (or the saved one again) with the welcome tutorial put aside and its dialog closed.
	private static void Start(bool fresh = true)
	{
		Game.Start(fresh);
		GUIManager.OnWindowOpened += w => Log.Append("OPEN " + w.name);
		GUIManager.OnWindowClosed += w => Log.Append("CLOSE " + w.name + " any " + GUIManager.Instance.AnyWindowsOpened() + " active " + Player.Active.IsCurrent());
		EngineHost.Find("Tutorials/Welcome").GetComponent<Tutorial>().Stop();
		GUIManager.Instance.CloseAllWindows(true);
		Game.Run(0.5f);
	}

	private static int Count(string item)
	{
		return Player.Current.Items.ItemCount(ItemDatabase.instance.entries.Find(e => e.name == item).id);
	}

	private static string Text(string path)
	{
		return EngineHost.Find(path).GetComponent<Text>().text;
	}

	private static void Click(string path)
	{
		Assert.True(EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Game.Run(0.5f);
	}

	private static void Tap(string path)
	{
		GameCamera.instance.Tap(EngineHost.Find(path));
		Game.Run(0.5f);
	}

	private static void Drag(string path, Vector3 point)
	{
		Program.Drag(EngineHost.Find(path), point);
		Game.Run(0.5f);
	}

	// Two wheat from the farm: start its job, wait and collect.
	private static void Harvest()
	{
		Tap(Farm);
		Drag("GUI/UIProductionInterface/RecieptItems/prefab(Clone)", new Vector3(0f, 0f, 6f));
		Game.Run(16f);
		Tap(Farm);
	}

	private static string ObjectiveOfActiveQuest()
	{
		Click("GUI/UIActiveQuest/questGuiList/prefab(Clone)/button");
		string progress = Text(Objective);
		Click("GUI/QuestsInterface/closeButton");
		return progress;
	}
}
