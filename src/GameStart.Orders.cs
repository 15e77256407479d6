using System;
using System.Reflection;

using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Prime31;

using UnityEngine;
using UnityEngine.UI;

// The orders as the scene held them (data/scene.json, by class): the settings of the player's quests, and the
// rows of the delivery window, one per order slot, each button calling its row.
public static partial class GameStart
{
	private static void CreateOrders(Player player)
	{
		Fill(player.Quests, scene.Get<JsonObject>("CBQuestManager"));
		if (SoaringText.instance == null)
			Create<SoaringText>("SoaringText", GUIManager.Instance.transform, null);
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
	}
}
