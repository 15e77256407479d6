using System.Collections;
using System.Reflection;

using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Prime31;

using UnityEngine;

// The tourist zone as the scene held it (data/scene.json, "TouristZone"): the spawner that sends each tourist (a
// customer entity) to the tourist shop (PlayerBase) and along its own walk. A path is a list of world points, each a
// box the tourists stand in.
public static partial class GameStart
{
	private static void CreateTouristZone()
	{
		var zone = scene.Get<JsonObject>("TouristZone");
		Create<CustomerSpawner>("CustomerSpawner", null, s =>
		{
			s.PlayerBase = Walk("PlayerBase", zone.Get<JsonArray>("PlayerBase"));
			typeof(CustomerSpawner).GetMethod("AddLackingNPC", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, null);
			foreach (object info in Value<IList>(s, "Pathes"))
			{
				var unit = Value<EntityData>(info, "Unit");
				Assign(info, "Path", Walk(unit.name, zone.Get<JsonArray>(unit.name)));
			}
		});
	}

	private static UnitPath Walk(string name, JsonArray points)
	{
		var path = new UnitPath();
		var holder = new GameObject(name);
		foreach (object point in points)
		{
			var box = NewChild("node" + path.Nodes.Count, holder.transform).AddComponent<BoxCollider>();
			box.transform.position = (Vector3)ToValue(point, typeof(Vector3), null);
			path.Nodes.Add(new UnitPath.NodeData { Point = box });
		}
		return path;
	}
}
