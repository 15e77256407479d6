/*
 * Divides the map into purchasable zones, each bounded by a box collider, owning a set of map
 * entities and a patch of pathfinding grid nodes. Set records the unlock state, fetches the zone's
 * nodes once and stamps them with the zone index. Apply refreshes the border of this zone and its
 * neighbours. A locked zone shows its border and tap handler only while some neighbour is
 * unlocked. Every refresh raises the per-zone and static unlock events, and the static one updates
 * clickability of the owned entities.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Pathfinding;
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
[ExecuteInEditMode]
public class Area : MonoBehaviour {
	#region Statics

	/// <summary>
	/// Filled from OwnedEntities in each area's Awake and read by GetDefaultArea.
	/// </summary>
	public static readonly Dictionary<ushort, Area> entity2area = new Dictionary<ushort, Area> (200);

	public static Area GetDefaultArea (ushort _entityId) {
		return entity2area.GetOrDefault (_entityId);
	}

	public enum AreaMode {
		Normal,
		Frozen,
		Blocker
	}

	public static event Action<Area, bool> OnGlobalUnlocked;

	#endregion

	#region Properties

	/// <summary>
	/// Subscribed once for the type, so every ApplyUnlockStatus call on any area runs
	/// ReenableEntities for that area.
	/// </summary>
	static Area () {
		OnGlobalUnlocked += ReenableEntities;
	}

	public static AreaManager AreaManager {
		get { return AreaManager.instance; }
	}

	[SerializeField]
	private int index = -1;

	public int Index {
		// While the serialized value is still -1, this takes the manager's next free id; because
		// the field is serialized, the id then persists in the scene.
		get { return index == -1 ? index = AreaManager.instance.GetFreeID () : index; }
	}

	public AreaMode Mode;

	[Tooltip ("Если проставлена, то зона будет открыта по-умолчанию.")]
	public bool UnlockedByDefault;

	public bool Unlocked { get; private set; }

	[Tooltip ("Минимальный уровень для покупки")]
	public byte Level = 1;

	[Tooltip ("Стоимость разблокирования зон в монетах")]
	public int Price = 100;

	public Item[] ItemPrice {
		get { return new Item[] { new Item (ItemDatabase.instance.basicCurrency, Price) }; }
	}

	[SerializeField]
	[Tooltip ("Связанные зоны, которые не контактируют напрямую")]
	private Area[] CustomNeighbours = new Area[0];

	public List<Area> Neighbours = new List<Area> (0);

	public ushort[] OwnedEntities = new ushort[0];

	public event Action<bool> OnUnlocked;

	private List<GraphNode> nodes;
	public List<GraphNode> Nodes {
		get { return nodes; }
	}

	[HideInInspector]
	[SerializeField]
	private BoxCollider zoneBorder;
	public BoxCollider ZoneBorder {
		get { return zoneBorder; }
		set { zoneBorder = value; }
	}

	#endregion

	#region Methods

	private void Awake () {
		foreach (var _entityId in OwnedEntities) {
			entity2area.Replace (_entityId, this);
		}
	}

	private static void ReenableEntities (Area _area, bool _b) {
		EntitiesController _controller = Player.Active.Entities;
		foreach (ushort _entity in _area.OwnedEntities) {
			EntityBase _entityBase = _controller.GetEntityByID (_entity);
			if (_entityBase == null)
				continue;
			ComponentMapObjectData _data = _entityBase.GetData<ComponentMapObjectData> ();
			if (_data == null)
				continue;

			_data.IsClickableSet (_area, _b);
			// Frozen zones leave their entities undraggable, and nothing here turns dragging back
			// on.
			if (_area.Mode == AreaMode.Frozen)
				_data.IsDraggable = false;
		}
	}

	public void Set (bool _unlocked, bool _applyColliders = true) {
		Unlocked = _unlocked;

		// Nodes are fetched and stamped only on the first Set, and the stamp uses the raw field
		// rather than Index.
		if (nodes == null) {
			GetNodes ();
			ApplyNavArea (index);
		}

		// Bulk callers pass false and run Apply afterwards, once every state is set, since a
		// border depends on its neighbours' states.
		if (_applyColliders)
			Apply ();
	}

	public void ToggleHighlight (bool show) {
		if (show)
			AreaHighlight.instance.ShowHighlight (nodes);
		else
			AreaHighlight.instance.HideHighlight ();
	}

	public void Apply (bool _recursive = true) {
		ApplyUnlockStatus ();

		// Neighbours are refreshed because their visibility depends on whether this zone is
		// unlocked.
		if (_recursive) {
			foreach (var _area in Neighbours) {
				_area.ApplyUnlockStatus ();
			}
		}
	}

	private void ApplyUnlockStatus () {
		// The border shows only on the frontier: this zone is locked but has an unlocked
		// neighbour, and Find's result converts to bool as a non-null Unity object. E.g. A
		// unlocked, B locked next to A: B shows; C locked and next only to B stays hidden.
		bool _show = !Unlocked && Neighbours.Find (_a => _a.Unlocked);

		zoneBorder.enabled = _show;

		var _listener = zoneBorder.GetComponent<OnTapListener> ();

		// The tap listener exists only while the border shows, and a tap is ignored unless the
		// viewed player is the current one.
		if (!_listener && _show) {
			_listener = zoneBorder.gameObject.AddComponent<OnTapListener> ();
			_listener.onTap = () => {
				if (!Player.Active.IsCurrent ()) return;
				AreaManager.instance.Activate (index);
				Mimenia.SDK.GUI.GUIManager.Instance.OnAreaSelect (this);
			};
		} else if (_listener && !_show)
			Destroy (_listener);

		gameObject.SetActive (_show);

		// Only Normal zones enter the manager's unlocked list; Frozen and Blocker zones are left
		// out.
		if (Mode == AreaMode.Normal) {
			if (Unlocked)
				AreaManager.instance.AreasUnlocked.AddOnce (this);
			else
				AreaManager.instance.AreasUnlocked.Remove (this);
		}

		OnUnlocked.Execute (Unlocked);
		OnGlobalUnlocked.Execute (this, Unlocked);
	}

	private void GetNodes () {
		nodes = AstarPath.active.astarData.gridGraph.GetNodesInArea (zoneBorder.bounds);
	}

	private void ApplyNavArea (int index) {
		foreach (var _node in nodes) {
			_node.area = index;
		}
	}

	public bool IsInside (Vector3 _position) {
		BoxCollider _border = ZoneBorder;
		// The bounds use the collider's size around the transform position plus its center,
		// without the transform's rotation or scale.
		return _border != null && _position.IsInside (new Bounds (transform.position + _border.center, _border.size));
	}

	#endregion
}
