/*
 * Per-player record of the clicks spent on each clicker group; each click comes back after
 * RestoreSpeed minutes. AddClick records a spend and GetClicks reports it. The periodic check
 * returns clicks that are due and reactivates the group through ClickerManager. Save and load keep
 * the counts across sessions, and loading deducts the time spent away. Player load and level-up
 * events reactivate the manager, and a level-up or a date change clears all counts.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Prime31;
using UnityEngine;

public class ClickerSavedata : PlayerStored
{
	public const string NameShort = "cms";
	public const string NameFull = "Clickers";
	
	/// <summary>
	/// Clicks is the number of spent clicks still waiting to return. NextDecrease is the Time.time
	/// at which the next one returns.
	/// </summary>
	private class ClickInfo
	{
		public ClickerManager.ClickerGroup Group;
		public int Clicks;
		public float NextDecrease;

		public ClickInfo(ClickerManager.ClickerGroup _group, int _clicks, float _nextDecrease)
		{
			Group = _group;
			Clicks = _clicks;
			NextDecrease = _nextDecrease;
		}

		public ClickInfo(ClickerManager.ClickerGroup _group, float _nextDecrease)
		{
			Group = _group;
			Clicks = 1;
			NextDecrease = _nextDecrease;
		}

		public void AddClick()
		{
			Clicks++;
		}

		public void FreeClick()
		{
			Clicks--;
			// Each returned click moves the next return one RestoreSpeed period later: with
			// RestoreSpeed 5, NextDecrease grows by 300 seconds.
			NextDecrease += (int) Group.RestoreSpeed * 60;
		}
	}

	static ClickerSavedata()
	{
		Player.OnLoaded += (_player, b) =>
		{
			if (_player.IsCurrent())
				ClickerManager.Instance.Activate();
		};
		
		Player.OnLevelUp += _player =>
		{
			if (!_player.IsCurrent())
				return;

			_player.Clickers.BeforeDeserialize();
			ClickerManager.Instance.Activate();
		};
	}

	private readonly Dictionary<ClickerManager.ClickerGroup, ClickInfo> clicksDict = new Dictionary<ClickerManager.ClickerGroup, ClickInfo>();
	private readonly List<ClickInfo> clicksList = new List<ClickInfo>();

	public override void BeforeDeserialize()
	{
		clicksDict.Clear();
		clicksList.Clear();
	}

	public void AddClick(ClickerManager.ClickerGroup _group)
	{
		if (_group == null)
			return;

		if (clicksDict.ContainsKey(_group))
		{
			// Another click on a group that already owes clicks leaves its NextDecrease unchanged.
			clicksDict[_group].AddClick();
		}
		else
		{
			var info = new ClickInfo(_group, Time.time + (int)_group.RestoreSpeed*60);

			clicksDict.Add(_group, info);
			clicksList.Add(info);
		}
	}

	public int GetClicks(ClickerManager.ClickerGroup _group)
	{
		var info = clicksDict.GetOrDefault(_group);
		return info?.Clicks ?? 0;
	}

	private float lastCheck;

	private void Update()
	{
		if (!Player.IsCurrent())
			return;
		
		var time = Time.time;
		// Scans at most once every 60 seconds of Time.time. lastCheck starts at 0, so the first
		// scan comes after one minute.
		if (time - lastCheck < 60)
			return;

		lastCheck = time;
		
		for (var i = clicksList.Count - 1; i >= 0; i--)
		{
			var itm = clicksList[i];
			var hasChanges = false;
			while (itm.Clicks > 0 && time >= itm.NextDecrease)
			{
				hasChanges = true;
				itm.FreeClick();
			}

			if (!hasChanges) continue;
			
			ClickerManager.Instance.ActivateAuto(itm.Group);
				
			if (itm.Clicks > 0) continue;
	
			// Walking the list backwards lets fully restored groups be removed without skipping
			// entries.
			clicksList.RemoveAt(i);
			clicksDict.Remove(itm.Group);
		}
	}

	public override JsonObject Serialize()
	{
		var json = new JsonObject();
		
		json["t"] = DateTime.Now.ToBinary();
		if (Player.IsDateChangedNow)
		{
			Player.Clickers.BeforeDeserialize();
			ClickerManager.Instance.Activate();
		}
		else if (clicksList.Count > 0)
		{
			var arr = new JsonArray(clicksList.Count);
			foreach (var itm in clicksList)
			{
				var info = new JsonObject();
				info["i"] = itm.Group.Index;
				info["c"] = itm.Clicks;
				
				arr.Add(info);
			}

			json["c"] = arr;
		}
		
		return json;
	}

	public override void Deserialize(JsonObject _data)
	{
		clicksDict.Clear();
		clicksList.Clear();
		
		if (Player.IsDateChanged)
			return;
		
		var info = _data.Get<JsonArray>("c");
		if (info == null)
			return;

		var spanTime = DateTime.Now - Player.LastSave;
		
		foreach (JsonObject j in info)
		{
			var group = ClickerManager.Instance.FindGroup<ClickerManager.ClickerGroup>(j.Get<int>("i", -1));
			if (group == null) continue;

			var spm = group.RestoreSpeed.Value;
			// Deducts at least one click for the time away. With 5 saved clicks, RestoreSpeed 10
			// and 30 minutes away, 5 - 3 = 2 clicks remain. A speed of zero or less drops the
			// group.
			var clicks = spm > 0 ? j.Get<int>("c") - Math.Max(1, (int) spanTime.TotalMinutes / spm) : 0;
			if (clicks <= 0) continue;
			
			var itm = new ClickInfo(group, clicks, Time.time + (int) group.RestoreSpeed*60);

			clicksDict.Add(group, itm);
			clicksList.Add(itm);
		}
	}
}
