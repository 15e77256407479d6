using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Pathfinding;
using UnityEngine;

/// <summary>
/// The city camera: looks at a point of the map from above, zooms, and turns touches into taps, long presses and
/// drags of map objects. Tutorials restrict what the player may do through Block/Allow.
/// </summary>
public class GameCamera : MonoBehaviour
{
	[Flags]
	public enum Restrictions
	{
		None = 0,
		Zoom = 1,
		Move = 2,
		Drag = 4,
		TapOnly = 8,
		InfoWindow = 16,
		NoObjectsPlace = 32,
		Everything = Zoom | Move | Drag | TapOnly | InfoWindow | NoObjectsPlace
	}

	/// <summary>
	/// Restrictions that limit taps and info windows.
	/// </summary>
	public static class Restriction
	{
		public const Restrictions TapOnly = Restrictions.TapOnly;
		public const Restrictions InfoWindow = Restrictions.InfoWindow;
	}

	public static class CAMERA_RESTRICTION
	{
		public const Restrictions NO_OBJECTS_PLACE = Restrictions.NoObjectsPlace;
	}

	public enum ZoomLevel
	{
		Far,
		Normal,
		Near
	}

	public delegate void EventHandler();

	private class Permission
	{
		public Restrictions Allowed;
		public IList Targets;
		public IList<GameObject> UITargets;
	}

	public static GameCamera instance;

	public static event Action<Transform> OnClick;

	/// <summary>
	/// Lets a handler replace the tapped object (second argument: long press).
	/// </summary>
	public static event Func<Transform, bool, Transform> OnClickEntity;

	public static event Action<float> OnZoom;

	private static readonly Dictionary<object, Restrictions> blocks = new Dictionary<object, Restrictions>();
	private static readonly Dictionary<object, Permission> permissions = new Dictionary<object, Permission>();
	private static Restrictions restrictions;
	private static float shakeEnd;
	private static float shakeAmplitude;

	public Camera camera;
	public float Distance = 100f;
	public Vector3 Angles = new Vector3(30f, 45f, 0f);
	public float MinZoom = 3f;
	public float MaxZoom = 20f;

	/// <summary>
	/// Orthographic sizes of the zoom levels, in the order of ZoomLevel.
	/// </summary>
	public float[] ZoomLevels = { 14f, 9f, 5f };

	public event EventHandler preClick;
	public event Action<Transform> OnDragStart;
	public event Action onDragEnd;

	/// <summary>
	/// Raised each time a dragged object moves onto another node.
	/// </summary>
	public event Func<bool> onDragCellProgress;

	private Vector3 focus;
	private Transform follow;
	private GameObject pointerObject;
	private MapObject dragged;
	private bool touching;

	public float zoom
	{
		get { return camera != null ? camera.orthographicSize : 0f; }
	}

	#region MonoBehaviour

	private void Awake()
	{
		instance = this;
		// Restrictions are held for the scene's camera: a new camera starts free.
		blocks.Clear();
		permissions.Clear();
		UpdateRestrictions();
		if (camera == null)
			camera = GetComponent<Camera>();
		Zoom(ZoomLevel.Normal);
		UpdateTransform();
	}

	private void LateUpdate()
	{
		if (follow != null)
			focus = follow.position;
		UpdateTransform();
	}

	private void UpdateTransform()
	{
		transform.rotation = Quaternion.Euler(Angles);
		Vector3 position = focus - transform.forward * Distance;
		if (Time.time < shakeEnd)
			position += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f) * shakeAmplitude;
		transform.position = position;
	}

	#endregion

	#region View

	public void Zoom(ZoomLevel _level)
	{
		Zoom(ZoomLevels[(int)_level]);
	}

	public void Zoom(float _zoom)
	{
		if (camera == null)
			return;
		camera.orthographicSize = Mathf.Clamp(_zoom, MinZoom, MaxZoom);
		OnZoom.Execute(camera.orthographicSize);
	}

	public void Show(Vector3 _position)
	{
		follow = null;
		focus = new Vector3(_position.x, 0f, _position.z);
		UpdateTransform();
	}

	public void Show(Transform _target)
	{
		if (_target != null)
			Show(_target.position);
	}

	public void ShowObject(Transform _target, object _owner = null)
	{
		Show(_target);
	}

	public void Follow(Transform _target)
	{
		follow = _target;
	}

	public static void SetCameraShake(int _milliseconds, bool _fade, float _amplitude)
	{
		shakeEnd = Time.time + _milliseconds / 1000f;
		shakeAmplitude = _amplitude;
	}

	/// <summary>
	/// The point of the map under a screen point (the pointer by default).
	/// </summary>
	public Vector3 ScreenPointToNavCoord()
	{
		return ScreenPointToNavCoord(Input.mousePosition);
	}

	public Vector3 ScreenPointToNavCoord(Vector3 _screenPoint)
	{
		if (camera == null)
			return focus;
		Vector3 point = camera.ScreenToWorldPoint(new Vector3(_screenPoint.x, _screenPoint.y, 0f));
		Vector3 direction = camera.transform.forward;
		if (Mathf.Abs(direction.y) < 0.0001f)
			return focus;
		return point - direction * (point.y / direction.y);
	}

	/// <summary>
	/// The object under the current touch: while the finger is down, the map object on the node under it.
	/// </summary>
	public GameObject GetScreenPointObject()
	{
		if (!Input.GetMouseButton(0) || AstarPath.active == null)
			return pointerObject;
		GraphNode node = AstarPath.active.astarData.gridGraph.GetNearest(ScreenPointToNavCoord());
		return node != null && node.mapObject != null ? node.mapObject.gameObject : null;
	}

	public T FindNearest<T>(IList<T> _entities) where T : EntityBase
	{
		T nearest = null;
		float best = float.MaxValue;
		foreach (T entity in _entities)
		{
			if (entity == null)
				continue;
			float distance = (entity.ViewObjectWorldPosition - focus).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				nearest = entity;
			}
		}
		return nearest;
	}

	public GameObject FindNearest(IList<GameObject> _objects)
	{
		GameObject nearest = null;
		float best = float.MaxValue;
		foreach (GameObject obj in _objects)
		{
			if (obj == null)
				continue;
			float distance = (obj.transform.position - focus).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				nearest = obj;
			}
		}
		return nearest;
	}

	#endregion

	#region Touches

	/// <summary>
	/// Console host: a tap on a world object.
	/// </summary>
	public void Tap(GameObject _target)
	{
		pointerObject = _target;
		Click(Hit(_target));
	}

	/// <summary>
	/// Console host: a touch that picks the object up (a long press unless it is already being placed), drags it
	/// to the point of the map and lets go. On an object that cannot be dragged the camera follows the finger.
	/// </summary>
	public void Drag(GameObject _target, Vector3 _worldPoint)
	{
		Press(_target, _worldPoint);
		Release(_worldPoint);
	}

	/// <summary>
	/// Console host: the first part of Drag, the finger staying down at the point.
	/// </summary>
	public void Press(GameObject _target, Vector3 _worldPoint)
	{
		pointerObject = _target;
		touching = true;
		if (DragBegin(Hit(_target)))
			DragMove(_worldPoint);
	}

	/// <summary>
	/// Console host: the finger lets go at the point. An object that a drag out of the UI put on the map (from the
	/// shop) follows the finger to the point first.
	/// </summary>
	public void Release(Vector3 _worldPoint)
	{
		Map map = Map.instance;
		if (!touching && map != null && map.CurrenltyDragged != null)
		{
			dragged = map.CurrenltyDragged;
			OnDragStart.Execute(Map.GetRoot(dragged));
			DragMove(_worldPoint);
		}
		touching = false;
		DragEnd();
	}

	/// <summary>
	/// What a touch on the object hits: nothing where its map object has its colliders switched off.
	/// </summary>
	private static Transform Hit(GameObject _target)
	{
		MapObject mapObject = _target != null ? _target.GetComponentInParent<MapObject>() : null;
		return _target == null || mapObject != null && !mapObject.IsClickable ? null : _target.transform;
	}

	private void Click(Transform _target)
	{
		if (IsRestricted(Restrictions.TapOnly, _target))
			return;
		if (preClick != null)
			preClick();
		_target = Redirect(_target, false);
		if (Map.instance != null && Map.instance.OnTap(_target))
			return;
		OnClick.Execute(_target);
		if (_target != null)
			_target.SendMessage("OnTap", null, SendMessageOptions.DontRequireReceiver);
	}

	private static Transform Redirect(Transform _target, bool _isLongPress)
	{
		if (OnClickEntity != null)
			foreach (Func<Transform, bool, Transform> handler in OnClickEntity.GetInvocationList())
				_target = handler(_target, _isLongPress);
		return _target;
	}

	private bool DragBegin(Transform _target)
	{
		Map map = Map.instance;
		_target = Redirect(_target, true);
		MapObject target = _target != null ? _target.GetComponentInParent<MapObject>() : null;
		dragged = null;
		if (target == null || map == null)
			return !IsRestricted(Restrictions.Move, null);
		if (target != map.CurrenltyDragged)
		{
			if (!target.Draggable || IsRestricted(Restrictions.Drag, _target))
				return false;
			if (preClick != null)
				preClick();
			target.SendMessage("OnLongPress");
			if (!map.StartMove(target))
				return false;
		}
		dragged = target;
		OnDragStart.Execute(Map.GetRoot(target));
		return true;
	}

	private void DragMove(Vector3 _point)
	{
		if (dragged == null)
		{
			Show(_point);
			Festival.UpdateSwipe();
		}
		else if (Map.instance.DragTo(_point) && onDragCellProgress != null)
			onDragCellProgress();
	}

	private void DragEnd()
	{
		if (dragged == null)
			return;
		dragged = null;
		Map.instance.EndDrag();
		onDragEnd.Execute();
	}

	#endregion

	#region Restrictions

	/// <summary>
	/// Forbids the given actions while the owner holds the block.
	/// </summary>
	public static void Block(object _owner, Restrictions _restrictions)
	{
		blocks[_owner] = _restrictions;
		UpdateRestrictions();
	}

	public static void Unblock(object _owner)
	{
		blocks.Remove(_owner);
		UpdateRestrictions();
	}

	/// <summary>
	/// While the owner holds it, only the allowed actions are free; taps and drags are still let through on the
	/// targets (entities, objects) and UI objects given.
	/// </summary>
	public static void Allow(object _owner, Restrictions _allowed, IList _targets = null, params GameObject[] _uiTargets)
	{
		Allow(_owner, _allowed, _targets, (IList<GameObject>)_uiTargets);
	}

	public static void Allow(object _owner, Restrictions _allowed, IList _targets, IList<GameObject> _uiTargets)
	{
		permissions[_owner] = new Permission { Allowed = _allowed, Targets = _targets, UITargets = _uiTargets };
		UpdateRestrictions();
	}

	public static void Disallow(object _owner)
	{
		permissions.Remove(_owner);
		UpdateRestrictions();
	}

	public static void UpdateRestrictions()
	{
		Restrictions current = Restrictions.None;
		foreach (Restrictions blocked in blocks.Values)
			current |= blocked;
		foreach (Permission permission in permissions.Values)
			current |= Restrictions.Everything & ~permission.Allowed;
		restrictions = current;
	}

	public static Restrictions GetRestrictions()
	{
		return restrictions;
	}

	/// <summary>
	/// True when the UI object is not one of the allowed UI targets nor inside one.
	/// </summary>
	public static bool CheckUINoChild(GameObject _object)
	{
		return _object == null || !IsUITarget(_object.transform);
	}

	private static bool IsUITarget(Transform _transform)
	{
		foreach (Permission permission in permissions.Values)
			if (permission.UITargets != null)
				foreach (GameObject target in permission.UITargets)
					if (target != null && IsInside(_transform, target.transform))
						return true;
		return false;
	}

	private static bool IsInside(Transform _transform, Transform _root)
	{
		for (; _transform != null; _transform = _transform.parent)
			if (_transform == _root)
				return true;
		return false;
	}

	private static bool IsRestricted(Restrictions _restriction, Transform _target)
	{
		if ((restrictions & _restriction) == 0)
			return false;
		if (_target == null)
			return true;
		if (IsUITarget(_target))
			return false;
		foreach (Permission permission in permissions.Values)
			if (permission.Targets != null)
				foreach (object target in permission.Targets)
				{
					EntityBase entity = target as EntityBase;
					Component component = target as Component;
					GameObject obj = target as GameObject;
					Transform root = entity != null ? entity.ViewObjectTransform : component != null ? component.transform : obj != null ? obj.transform : null;
					if (root != null && IsInside(_target, root))
						return false;
				}
		return true;
	}

	#endregion
}
