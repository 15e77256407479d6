using System;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Quests;
using Prime31;

using UnityEngine;
using UnityEngine.UI;

// The orders as the scene held them (data/scene.json, by class): the settings of the player's quests, the rows of the
// delivery window (one per order slot, each button calling its row), and the train with its routes and its wagon.
// A route is a list of world points.
public static partial class GameStart
{
	private static void CreateOrders(Player player)
	{
		Fill(player.Quests, scene.Get<JsonObject>("CBQuestManager"));
		// Its text shows only while a message floats.
		if (SoaringText.instance == null)
			Value<Text>(Create<SoaringText>("SoaringText", GUIManager.Instance.transform, null), "text").gameObject.SetActive(false);

		// The station's car is the template of the car it sends.
		var station = ((EntityData)EntityDatabase.instance.entries.Find(e => e.name == "DeliveryStation")).prefab.GetComponent<DeliveryStation>();
		Fill(station, scene.Get<JsonObject>("DeliveryStation"));
		station.car.gameObject.SetActive(false);
		var rows = Value<GUIList>(GUIManager.Instance.GetWindow<UICarQuests>(), "CarQuestItems");
		for (int i = 0; i < player.Quests.MaxCarQuestCount; i++)
		{
			var row = (CarQuestItem)rows.getElement(i, false);
			row.name = "quest" + i;
			row.GetComponent<Button>().onClick.AddListener(row.OnClick);
		}

		CreateTrain();
		CreateTouristZone();
		CreateBoards(player);
		CreateTrader();
	}

	// The player's order boards (the plane's and the port's), with the data the scene's Player object held, and the
	// steamship that takes the port's crates along its route.
	private static void CreateBoards(Player player)
	{
		foreach (QuestManagerBasic board in new QuestManagerBasic[] { player.GetComponent<QuestManagerBoard>(), player.GetComponent<QuestManagerBoat>() })
		{
			Fill(board, scene.Get<JsonObject>(board.GetType().Name));
			Wire(board, 0);
		}
		Create<Steamship>("Steamship", null, s =>
		{
			s.gameObject.AddComponent<BoxCollider>();
			Assign(s, "path", Route("ShipRoute", scene.Get<JsonArray>("ShipRoute")));
		});
	}

	// The trader and the vehicle that brings its goods along its route; a tap on the vehicle opens the trader's window.
	private static void CreateTrader()
	{
		var vehicle = Create<Vehicle>("TraderVehicle", null, v =>
		{
			v.gameObject.AddComponent<BoxCollider>();
			Assign(v, "path", Route("TraderRoute", scene.Get<JsonArray>("TraderRoute")));
			v.gameObject.AddComponent<OnTapListener>().onTap = () => GUIManager.Instance.OpenWindow<UITraderInterface>();
		});
		Create<Trader>("Trader", null, t => Assign(t, "TargetObject", vehicle));
	}

	// The train copies its wagon for the others; each wagon's opening shows its reward and gives it.
	private static void CreateTrain()
	{
		var routes = scene.Get<JsonObject>("TrainRoutes");
		var train = Create<Train>("Train", null, t =>
		{
			t.gameObject.AddComponent<BoxCollider>();
			foreach (var route in routes)
				Assign(t, route.Key, Route(route.Key, (JsonArray)route.Value));
			var wagon = NewChild("wagon", t.transform).AddComponent<Carriage>();
			wagon.MyCollider = wagon.gameObject.AddComponent<BoxCollider>();
			wagon.MyAnimatror = wagon.gameObject.AddComponent<Animator>();
			var open = new AnimationClip { name = "Vagon_open_all", events = new[] { new AnimationEvent { functionName = "Open" } } };
			wagon.MyAnimatror.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { open } };
			var task = NewChild("task", wagon.transform);
			wagon.Icon = NewChild("icon", task.transform).AddComponent<Image>();
			wagon.Text = NewChild("count", task.transform).AddComponent<Text>();
			Wire(wagon, 1);
			t.defaultCarriage = wagon;
		});
		// Wagons are named by their place.
		Action<Player, bool> name = null;
		name = (p, first) =>
		{
			if (train == null)
				Player.OnLoaded -= name;
			else
				for (int i = 0; i < train.Carriages.Length; i++)
					train.Carriages[i].name = "wagon" + i;
		};
		Player.OnLoaded += name;
	}

	private static BezierPath Route(string name, JsonArray points)
	{
		var route = new GameObject(name).AddComponent<BezierPath>();
		route.nodes = new Transform[points.Count];
		for (int i = 0; i < points.Count; i++)
		{
			route.nodes[i] = NewChild("node" + i, route.transform).transform;
			route.nodes[i].position = (Vector3)ToValue(points[i], typeof(Vector3), null);
		}
		return route;
	}
}
