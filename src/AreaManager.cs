/*
 * Acts as a singleton registry of zones: it hands out zone ids, resolves an index to a zone,
 * restores all unlock states in two passes and tracks the selected zone. A tap on a frontier zone
 * calls Activate. The first tap selects and highlights the zone and hooks the camera's pre-click.
 * A second tap on the same zone raises OnActivate, while a click on some other object deselects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Prime31;
using UnityEngine;

[ExecuteInEditMode]
public class AreaManager : MonoBehaviour {
	#region Properties

	public static AreaManager instance;

	[SerializeField]
	private int maxID = -1;
	public int MaxID {
		get { return maxID; }
	}

	public int GetFreeID () {
		// Pre-increments, so the first id issued is 0.
		return ++maxID;
	}

	[SerializeField]
	private List<Area> allAreas = new List<Area> ();
	public List<Area> Areas {
		get { return areas; }
	}

	[SerializeField]
	private List<Area> areas = new List<Area> ();
	[SerializeField]
	private Area[] areasOrdered = new Area[0];

	[SerializeField]
	private List<Area> blockers = new List<Area> ();
	public List<Area> Blockers {
		get { return blockers; }
	}

	public List<Area> AllAreas {
		get { return allAreas; }
	}

	public Area this[int _index] {
		get { return areasOrdered.IsInRange (_index) ? areasOrdered[_index] : null; }
	}

	public static Area GetArea (int _index) {
		return instance[_index];
	}

	public static bool GetUnlocked (int _index) {
		Area _area = instance[_index];
		// An index with no zone counts as unlocked.
		return _area == null || _area.Unlocked;
	}
	[NonSerialized]
	public List<Area> AreasUnlocked;

	#endregion

	#region Methods

	private void Awake () {
		instance    = this;
		AreasUnlocked = new List<Area> (AllAreas.Count);
	}

	public void Apply () {
		// All states are set first without touching colliders, so the final pass sees every
		// neighbour's final state. That pass is non-recursive because every area is visited
		// anyway.
		foreach (var _area in Areas) {
			_area.Set (_area.Unlocked || _area.UnlockedByDefault, false);
		}

		foreach (var _blocker in Blockers) {
			_blocker.Set (_blocker.Unlocked || _blocker.UnlockedByDefault, false);
		}

		foreach (var _areaBase in AllAreas) {
			_areaBase.Apply (false);
		}
	}

	public static System.Action OnActivate;

	private Area selectedArea = null;

	public void Activate (int areaIndex) {
		bool _alreadySelected = (selectedArea == this[areaIndex]);

		if (_alreadySelected) {
			if (OnActivate != null) OnActivate ();

			return;
		}

		Select (areaIndex);
	}

	private void Select (int areaIndex) {
		if (selectedArea != null)
			Deselect ();

		selectedArea = this[areaIndex];
		selectedArea.ToggleHighlight (true);

		// Removing before adding keeps a single subscription however often Select runs.
		GameCamera.instance.preClick -= OnClick;
		GameCamera.instance.preClick += OnClick;
	}

	private void Deselect () {
		if (selectedArea != null) {
			selectedArea.ToggleHighlight (false);
			selectedArea = null;
		}

		GameCamera.instance.preClick -= OnClick;
	}

	private void OnClick () {
		GameObject _instance = GameCamera.instance.GetScreenPointObject ();

		Transform _t = _instance != null ? _instance.transform : null;

		if (_t != null) {
			Transform _parent = _t.parent;

			// Only a hit object whose parent is not the selected zone deselects; a miss, or an
			// object with no parent, keeps the selection.
			if (_parent != null && _parent.gameObject != selectedArea.gameObject) {
				Deselect ();
			}
		}
	}

	private void OnDestroy () {
	}

	public static Area FindArea(Vector3 _position)
	{
		// Returns the first match in Areas order; blockers are not searched.
		foreach (var _area in instance.Areas) {
			bool _inside = _area.IsInside(_position);

			if (_inside) {
				return _area;
			}
		}

		return null;
	}
	#endregion
}
