using System.Collections.Generic;

using Mimenia.SDK;
using Prime31;

using UnityEngine;

// The map's areas under the AreaManager and the clicker areas under the ClickerManager, as the scene held them
// (data/map.json). An area is a box (its zone border) around its position; its other values set the Area's fields.
public static partial class GameStart
{
	private static void CreateAreas(string dataFolder, AreaManager manager)
	{
		var areas = new List<Area>();
		var json = ((JsonObject)Read(dataFolder, "map.json")).Get<JsonArray>("areas");
		foreach (JsonObject data in json)
		{
			var go = NewChild(data.Get<string>("name"), manager.transform);
			go.transform.position = (Vector3)ToValue(data["position"], typeof(Vector3), null);
			var border = go.AddComponent<BoxCollider>();
			border.size = (Vector3)ToValue(data["size"], typeof(Vector3), null);
			var area = go.AddComponent<Area>();
			area.ZoneBorder = border;
			Assign(area, "index", areas.Count);
			Fill(area, data, "name", "position", "size", "Neighbours");
			areas.Add(area);
		}
		for (int i = 0; i < areas.Count; i++)
			foreach (var name in ((JsonObject)json[i]).Get<JsonArray>("Neighbours") ?? new JsonArray())
				areas[i].Neighbours.Add(areas.Find(a => a.name == (string)name));
		manager.AllAreas.AddRange(areas);
		manager.Areas.AddRange(areas);
		Assign(manager, "areasOrdered", areas.ToArray());
	}

	// Clickers spawn from the "clickers" pool; a group without its own clicker object uses the default one.
	private static void CreateClickers(string dataFolder, ClickerManager manager)
	{
		var map = (JsonObject)Read(dataFolder, "map.json");
		Fill(manager, map.Get<JsonObject>("clickers"));
		manager.DefaultObject = EngineHost.CreatePrefab("Clicker");
		var clicker = manager.DefaultObject.AddComponent<ClickerObject>();
		Assign(clicker, "cldr", manager.DefaultObject.AddComponent<BoxCollider>());
		PoolManager.Pools.Create("clickers").CreatePrefabPool(new PrefabPool(manager.DefaultObject.transform));
		foreach (JsonObject data in map.Get<JsonArray>("clickerAreas"))
		{
			var area = NewChild(data.Get<string>("name"), manager.transform).AddComponent<ClickerArea>();
			Assign(area, "owner", manager);
			area.MaxCount = data.Get("MaxCount", area.MaxCount);
			foreach (var group in data.Get<JsonArray>("Groups"))
				area.Groups.Add(new ClickerArea.ClickerGroup(area, group.Cast(0), null));
		}
	}

	// The puff of a collected clicker.
	private static void AddPuff(SpawnPool particles)
	{
		var puff = EngineHost.CreatePrefab("Puff");
		puff.AddComponent<ParticleSystem>();
		particles.CreatePrefabPool(new PrefabPool(puff.transform));
	}
}
