/*
 * Saves zone unlocks as a JSON array "o" holding the indices of zones unlocked beyond their
 * default. Loading resets every zone to its default, unlocks each listed index, then has the
 * manager apply all states.
 */
using System;
using Mimenia.SDK;
using Prime31;

public class AreaSavedata : PlayerStored {
	public const string NameShort = "zn";
	public const string NameFull = "Zones";

	public override void Deserialize (JsonObject _data) {
		foreach (var _area in AreaManager.instance.Areas) {
			_area.Set (_area.UnlockedByDefault, false);
		}

		var _jsonOpenAreas = JSONHelper.Get (_data, "o", (JsonArray) null);

		if (_jsonOpenAreas != null)
			for (int i = _jsonOpenAreas.Count - 1; i >= 0; i--) {
				int _index = _jsonOpenAreas[i].Cast (0);
				AreaManager.instance[_index].Set (true, false);
			}

		AreaManager.instance.Apply ();
	}

	public override JsonObject Serialize () {
		JsonArray _jsonOpenAreas = new JsonArray ();

		foreach (var _area in AreaManager.instance.Areas) {
			if (_area.Unlocked && !_area.UnlockedByDefault)
				_jsonOpenAreas.Add (_area.Index);
		}

		if (_jsonOpenAreas.Count == 0) {
			// Returns null when nothing beyond the defaults is unlocked.
			return null;
		}

		var _jsonData = new JsonObject ();
		_jsonData["o"] = _jsonOpenAreas;

		return _jsonData;
	}
}
