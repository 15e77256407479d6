using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using Prime31;

using UnityEngine;
using UnityEngine.UI;

// The scene's tutorials (data/tutorials.json): an object per tutorial holding its stages in their order, and the
// pool of the arrow and the hand that point the tutorials' targets out (FloatingGUI).
public static partial class GameStart
{
	private static void CreateTutorials(string dataFolder)
	{
		var pool = NewChild("gui", GUIManager.Instance.transform);
		pool.AddComponent<RectTransform>();
		var spawnPool = pool.AddComponent<SpawnPool>();
		spawnPool.CreatePrefabPool(new PrefabPool(Pointer<TutorialHand>("FT2Arrow", pool.transform)));
		spawnPool.CreatePrefabPool(new PrefabPool(Pointer<TutorialArrow>("TutorialArrow", pool.transform)));

		var root = new GameObject("Tutorials").transform;
		foreach (JsonObject json in ((JsonObject)Read(dataFolder, "tutorials.json")).Get<JsonArray>("tutorials"))
		{
			var go = NewChild((string)json["name"], root);
			go.SetActive(false);
			var tutorial = go.AddComponent<Tutorial>();
			Fill(tutorial, json, "name", "Stages");
			foreach (JsonObject stage in json.Get<JsonArray>("Stages"))
			{
				var component = (TutorialStage)go.AddComponent(FindType((string)stage["type"]));
				Fill(component, stage, "type");
				tutorial.Stages.Add(component);
			}
			go.SetActive(true);
		}
	}

	// A pointer's prefab is an inactive object in its pool; the arrow animates its first child.
	private static Transform Pointer<T>(string name, Transform pool) where T : FloatingElement
	{
		var prefab = NewChild(name, pool);
		prefab.SetActive(false);
		prefab.AddComponent<RectTransform>();
		prefab.AddComponent<Image>();
		prefab.AddComponent<TweenAlpha>();
		prefab.AddComponent<T>();
		NewChild("image", prefab.transform).AddComponent<Image>();
		return prefab.transform;
	}
}
