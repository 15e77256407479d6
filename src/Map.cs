using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Fences;
using Pathfinding;
using UnityEngine;

/// <summary>
/// The city grid over the A* graph: snapping, node occupancy of map objects, and dragging objects to a new place.
/// </summary>
public class Map : MonoBehaviour
{
	public delegate void DragCancelHandler(ref bool _isAllowed, bool _failedToAccept);

	public delegate void DragEndHandler(ref bool _showConfirm);

	public static Map instance;

	/// <summary>
	/// Raised before a drag is cancelled; a handler may forbid it. _failedToAccept: the object was let go where it
	/// cannot stand.
	/// </summary>
	public static event DragCancelHandler BeforeDragCancel;

	/// <summary>
	/// Raised when a new object is let go on a free place; without a confirmation it is placed at once, otherwise
	/// a tap on it places it.
	/// </summary>
	public static event DragEndHandler BeforeDragEnd;

	public MapObject CurrenltyDragged { get; private set; }

	private Action onConfirm;
	private Action onCancel;
	private Vector3 startPosition;
	private bool isNew;
	private bool awaitingConfirm;

	private static GridGraph Graph
	{
		get { return AstarPath.active != null ? AstarPath.active.astarData.gridGraph : null; }
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	#region Grid

	/// <summary>
	/// Puts a footprint of the given size onto whole nodes: odd sizes centre on a node, even sizes between two.
	/// </summary>
	public static Vector3 SnapToNavGrid(Vector3 _position, Vector3 _size)
	{
		return new Vector3(Snap(_position.x, _size.x), _position.y, Snap(_position.z, _size.z));
	}

	private static float Snap(float _value, float _size)
	{
		return Mathf.Max(1, Mathf.RoundToInt(_size)) % 2 == 0 ? Mathf.FloorToInt(_value) + 0.5f : Mathf.FloorToInt(_value + 0.5f);
	}

	/// <summary>
	/// Lets the object take the nodes inside the bounds (nodes of other objects are left to them) and, for
	/// NormalWithSafety, the ring of nodes around them. The nodes it held before are freed first; with _forceClear
	/// every node of the graph still pointing at it is freed too. _walkable: units may still walk over its nodes.
	/// </summary>
	public static void ApplyNavArea(Bounds _bounds, MapObject _object, bool _walkable, bool _forceClear = false)
	{
		GridGraph graph = Graph;
		if (graph == null || _object == null)
			return;
		Release(_object, _forceClear);

		MapObject.Type type = _object.ObjectType;
		if (type == MapObject.Type.FreeWalker || type == MapObject.Type.YardUnit)
			return;
		foreach (GraphNode node in graph.GetNodesInArea(_bounds))
		{
			if (node.mapObject != null && node.mapObject != _object)
				continue;
			node.mapObject = _object;
			node.Penalty = (uint)Mathf.Max(0, _object.Penalty);
			node.Walkable = _walkable;
			_object.Nodes.Add(node);
		}
		// The two rings of nodes around it, where decorations give it their bonus.
		Bounds bonus = _bounds;
		bonus.size += new Vector3(4f, 0f, 4f);
		foreach (GraphNode node in graph.GetNodesInArea(bonus))
			if (!_object.Nodes.Contains(node))
				_object.BonusNodes.Add(node);

		if (type != MapObject.Type.NormalWithSafety)
			return;
		Bounds ring = _bounds;
		ring.size += new Vector3(2f, 0f, 2f);
		foreach (GraphNode node in graph.GetNodesInArea(ring))
		{
			if (_object.Nodes.Contains(node))
				continue;
			node.SafetyZones.Add(_object);
			_object.SafetyNodes.Add(node);
		}
	}

	private static void Release(MapObject _object, bool _everywhere)
	{
		if (_object.Nodes == null)
			_object.Nodes = new List<GraphNode>();
		if (_object.SafetyNodes == null)
			_object.SafetyNodes = new List<GraphNode>();
		if (_object.BonusNodes == null)
			_object.BonusNodes = new List<GraphNode>();
		IEnumerable<GraphNode> nodes = _everywhere ? Graph.nodes : (IEnumerable<GraphNode>)_object.Nodes.ToArray();
		foreach (GraphNode node in nodes)
			if (node.mapObject == _object)
				Free(node);
		foreach (GraphNode node in _everywhere ? Graph.nodes : (IEnumerable<GraphNode>)_object.SafetyNodes)
			node.SafetyZones.Remove(_object);
		_object.Nodes.Clear();
		_object.SafetyNodes.Clear();
		_object.BonusNodes.Clear();
	}

	private static void Free(GraphNode _node)
	{
		_node.mapObject = null;
		_node.Penalty = 0;
		_node.Walkable = true;
	}

	/// <summary>
	/// Whether the object may stand where it is now: on the grid, in unlocked areas, by its own placement rule
	/// (without one: on free nodes off roads), and not half across a fence.
	/// </summary>
	public bool CanPlace(MapObject _object)
	{
		GridGraph graph = Graph;
		if (graph == null)
			return true;
		List<GraphNode> nodes = graph.GetNodesInArea(_object.BoundingBoxCeiled);
		if (nodes.Count < Mathf.Max(1, Mathf.RoundToInt(_object.MapSize.x)) * Mathf.Max(1, Mathf.RoundToInt(_object.MapSize.z)))
			return false;
		EntityData entity = _object.data != null ? _object.data.Entity.EntityData : null;
		foreach (GraphNode node in nodes)
		{
			if (AreaManager.instance != null && !AreaManager.GetUnlocked(node.area))
				return false;
			if (_object.NodeIsAvailable != null ? !_object.NodeIsAvailable(_object, entity, node) : node.Tag != 0 || node.mapObject != null && node.mapObject != _object)
				return false;
		}
		return HouseFenceBuilder.Instance == null || !HouseFenceBuilder.Instance.CheckCrossFence(_object);
	}

	#endregion

	#region Drag and drop

	/// <summary>
	/// The transform that moves with a dragged object: its entity view.
	/// </summary>
	public static Transform GetRoot(MapObject _object)
	{
		return _object.View != null ? _object.View.transform : _object.transform;
	}

	/// <summary>
	/// Takes a new object (from the shop) under the finger; _onDragConfirm runs when it is placed, _onDragCancel
	/// when it is given up.
	/// </summary>
	public void StartDrag(MapObject _object, Action _onDragConfirm, Action _onDragCancel)
	{
		if (CurrenltyDragged != null && CurrenltyDragged != _object)
			Cancel(false);
		Begin(_object, true);
		onConfirm = _onDragConfirm;
		onCancel = _onDragCancel;
	}

	/// <summary>
	/// Lifts an object standing on the map so that it can be moved.
	/// </summary>
	public bool StartMove(MapObject _object)
	{
		if (CurrenltyDragged != null)
			return CurrenltyDragged == _object;
		Begin(_object, false);
		return true;
	}

	private void Begin(MapObject _object, bool _isNew)
	{
		CurrenltyDragged = _object;
		isNew = _isNew;
		awaitingConfirm = false;
		onConfirm = onCancel = null;
		startPosition = GetRoot(_object).position;
		Release(_object, false);
	}

	/// <summary>
	/// Moves the dragged object to the node under the point; true when it moved to another node.
	/// </summary>
	public bool DragTo(Vector3 _point)
	{
		MapObject dragged = CurrenltyDragged;
		if (dragged == null)
			return false;
		Transform root = GetRoot(dragged);
		Vector3 position = SnapToNavGrid(_point, dragged.MapSize);
		position.y = root.position.y;
		if (position == root.position)
			return false;
		root.position = position;
		awaitingConfirm = false;
		if (HouseFenceBuilder.Instance != null && dragged.data != null)
			HouseFenceBuilder.Instance.DragFence(dragged.data.Entity.ID);
		return true;
	}

	/// <summary>
	/// The finger let go: places the object, waits for a confirming tap, or cancels when it cannot stand there.
	/// </summary>
	public void EndDrag()
	{
		MapObject dragged = CurrenltyDragged;
		if (dragged == null)
			return;
		if (!CanPlace(dragged))
		{
			Cancel(true);
			return;
		}
		if (isNew)
		{
			bool showConfirm = true;
			if (BeforeDragEnd != null)
				BeforeDragEnd(ref showConfirm);
			if (showConfirm)
			{
				awaitingConfirm = true;
				return;
			}
		}
		Confirm();
	}

	/// <summary>
	/// A tap while a new object waits: a tap on it places it, a tap elsewhere gives it up. True when the tap was used.
	/// </summary>
	public bool OnTap(Transform _target)
	{
		MapObject dragged = CurrenltyDragged;
		if (dragged == null || !isNew)
			return false;
		if (_target != null && _target.GetComponentInParent<MapObject>() == dragged)
		{
			if (awaitingConfirm)
				Confirm();
		}
		else
			Cancel(false);
		return true;
	}

	private void Confirm()
	{
		MapObject dragged = CurrenltyDragged;
		Action confirm = onConfirm;
		CurrenltyDragged = null;
		onConfirm = onCancel = null;
		dragged.ApplyToMap();
		if (!isNew && HouseFenceBuilder.Instance != null && dragged.data != null)
			HouseFenceBuilder.Instance.ReBuild(dragged.data.Entity.ID);
		dragged.Deselect();
		confirm.Execute();
	}

	private bool Cancel(bool _failedToAccept)
	{
		bool isAllowed = true;
		if (BeforeDragCancel != null)
			BeforeDragCancel(ref isAllowed, _failedToAccept);
		if (!isAllowed)
			return false;

		MapObject dragged = CurrenltyDragged;
		Action cancel = onCancel;
		CurrenltyDragged = null;
		onConfirm = onCancel = null;
		if (!isNew)
		{
			GetRoot(dragged).position = startPosition;
			dragged.ApplyToMap();
			if (HouseFenceBuilder.Instance != null && dragged.data != null)
				HouseFenceBuilder.Instance.ReBuild(dragged.data.Entity.ID);
		}
		dragged.Deselect();
		cancel.Execute();
		return true;
	}

	/// <summary>
	/// Drops the selection of the dragged object (or of the object on the transform) without placing anything.
	/// </summary>
	public void DeselectCurrentMapObject(Transform _transform)
	{
		MapObject selected = CurrenltyDragged;
		if (selected == null && _transform != null)
			selected = _transform.GetComponentInChildren<MapObject>();
		CurrenltyDragged = null;
		onConfirm = onCancel = null;
		if (selected != null)
			selected.Deselect();
	}

	#endregion
}
