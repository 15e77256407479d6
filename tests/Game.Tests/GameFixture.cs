using System;
using System.IO;
using System.Linq;
using System.Reflection;

using UnityEngine;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, in a fresh save folder, and runs its frames.
public static class Game
{
	public static string SavePath;

	// Static events outlive a start (Unity never reloads the scene): handlers of objects of an earlier start are
	// dropped, as they would throw; database entries kept in statics, of the earlier start's data, are dropped too.
	public static void Start(bool fresh = true)
	{
		EngineHost.Reset();
		foreach (Type type in typeof(GameStart).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && field.GetValue(null) is Delegate handlers)
					field.SetValue(null, Delegate.Combine(handlers.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object o) || o != null).ToArray()));
				else if (typeof(DatabaseEntry).IsAssignableFrom(field.FieldType) && !field.IsInitOnly)
					field.SetValue(null, null);
		// So are the savers that objects of an earlier start subscribed to the player's data.
		var savers = (System.Collections.IDictionary)typeof(PlayerData).GetField("CustomSerializers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		foreach (object key in new System.Collections.ArrayList(savers.Keys))
		{
			object wrap = ((Delegate)savers[key].GetType().GetField("Serialize").GetValue(savers[key]))?.Target;
			if (wrap != null && wrap.GetType().GetFields().Select(f => f.GetValue(wrap)).OfType<Delegate>().Any(d => d.Target is UnityEngine.Object o && o == null))
				savers.Remove(key);
		}
		if (fresh || SavePath == null)
			SavePath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		// A new run of the app: nothing loaded yet (a game without a save would read the last one loaded).
		Mimenia.SDK.Networking.ServerDataTransfer.lastLoadedData = null;
		typeof(Tutorials).GetField("current", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		((System.Collections.IList)typeof(Tutorials).GetField("Active", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		// The map objects' activation queue (and its coroutine, which an earlier start may have left midway) starts empty.
		typeof(MapObject).GetField("routine", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		((System.Collections.IList)typeof(MapObject).GetField("ActivationQueue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		Directory.CreateDirectory(SavePath);
		EngineHost.SetDataPath(SavePath);
		GameStart.Start(GameStart.FindDataFolder());
		Run(1f);
	}

	// A new city (or the saved one again) played beside the welcome tutorial, which is put aside with its dialog.
	public static void StartPlaying(bool fresh = true)
	{
		Start(fresh);
		foreach (var tutorial in Mimenia.SDK.Tutorial.TutorialBase.Active.OfType<Mimenia.SDK.Tutorial.Tutorial>().ToArray())
			tutorial.Stop();
		UITutorialInterface.Hide();
		Run(0.5f);
	}

	// The app closed (and saved) and started again on its save.
	public static void Reload()
	{
		EngineHost.Quit();
		StartPlaying(false);
	}

	// The player's ways in, as the host gives them: a click on a UI object or a tap on a world object, then half a
	// second of frames.
	public static void Click(string path)
	{
		Assert.True(UnityEngine.EventSystems.EventSystemStandIn.Click(EngineHost.Find(path)), path);
		Run(0.5f);
	}

	public static void Tap(string path)
	{
		GameCamera.instance.Tap(EngineHost.Find(path));
		Run(0.5f);
	}

	public static string Text(string path)
	{
		return EngineHost.Find(path).GetComponent<UnityEngine.UI.Text>().text;
	}

	public static int Count(string item)
	{
		return Mimenia.SDK.Player.Current.Items.ItemCount(ItemDatabase.instance.entries.Find(e => e.name == item).id);
	}

	public static void Run(float seconds)
	{
		for (float passed = 0f; passed < seconds - 0.0001f; passed += 0.05f)
			EngineHost.Step(0.05f);
	}
}
