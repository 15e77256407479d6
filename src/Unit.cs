using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A walking character or vehicle: goes through points, along a BezierPath, around a UnitPath graph or within
/// an area, and tells its appearance when it moves and stops. Points given are in world space (an area's centre in
/// the space of the unit's parent); the unit walks in its parent's space.
/// </summary>
public abstract class Unit : MonoBehaviour
{
	public UnitAppearance appearance;
	public GameObject appearancePrefab;
	public Transform appearanceNode;

	protected Action<Unit> onStop;
	protected Action<Unit, Vector3> onMove;

	public event Action<Unit> OnStop
	{
		add { onStop += value; }
		remove { onStop -= value; }
	}

	public event Action<Unit, Vector3> OnMove
	{
		add { onMove += value; }
		remove { onMove -= value; }
	}

	public bool IsMoving { get; set; }

	public Vector3 MoveVector { get; set; }

	public Transform Trans
	{
		get { return transform; }
	}

	private EntityView view;

	public EntityView View
	{
		get { return view != null ? view : view = GetComponent<EntityView>(); }
	}

	private Coroutine walking;
	private float pausedUntil;

	public static T Create<T>(GameObject _prefab) where T : Unit
	{
		GameObject obj = Instantiate(_prefab);
		T unit = obj.GetComponent<T>();
		return unit != null ? unit : obj.AddComponent<T>();
	}

	protected abstract List<Unit> GetOthers();

	protected abstract float GetSpeed();

	protected abstract float GetHalfSize();

	#region MonoBehaviour

	protected virtual void Awake()
	{
	}

	protected virtual void OnDisable()
	{
		StopWalking();
		IsMoving = false;
	}

	/// <summary>
	/// Readies a unit taken from a pool.
	/// </summary>
	public void InitManual()
	{
		view = null;
		StopWalking();
		IsMoving = false;
		if (appearance == null && appearancePrefab != null)
			SetupAppearance();
	}

	public void SetupAppearance()
	{
		GameObject obj = Instantiate(appearancePrefab, appearanceNode != null ? appearanceNode : Trans, false);
		appearance = obj.GetComponent<UnitAppearance>();
	}

	#endregion

	#region Moving

	public virtual bool Move(Vector3 _point)
	{
		return Move(new[] { _point });
	}

	public virtual bool Move(params Vector3[] _point)
	{
		return Walk(_point != null ? Array.ConvertAll(_point, ToLocal) : null);
	}

	public virtual void Move(BezierPath _path)
	{
		var points = new Vector3[_path.count];
		for (int i = 0; i < points.Length; i++)
			points[i] = ToLocal(_path[i]);
		Walk(points);
	}

	public virtual void MoveAround(UnitPath _pathData, BoxCollider _firstPoint = null)
	{
		StopWalking();
		if (_pathData != null && !_pathData.IsEmtpy() && gameObject.activeInHierarchy)
			walking = StartCoroutine(WalkAround(_pathData, _firstPoint));
	}

	/// <summary>
	/// Roams an area around a point of the parent's space.
	/// </summary>
	public void MoveAround(Vector3 _center, Vector2 _size)
	{
		MoveAroundGlobal(Trans.parent != null ? Trans.parent.TransformPoint(_center) : _center, _size);
	}

	/// <summary>
	/// Roams an area around a world point.
	/// </summary>
	public void MoveAroundGlobal(Vector3 _center, Vector2 _size)
	{
		StopWalking();
		if (gameObject.activeInHierarchy)
			walking = StartCoroutine(Wander(_center, _size));
	}

	public void StopWalking()
	{
		if (walking != null)
			StopCoroutine(walking);
		walking = null;
	}

	public void Pause(float _seconds)
	{
		pausedUntil = Time.time + _seconds;
	}

	protected virtual void MoveStart(Vector3 _destination)
	{
		IsMoving = true;
		if (appearance != null)
			appearance.OnMove(Trans.parent != null ? Trans.parent.TransformPoint(_destination) : _destination, GetSpeed());
	}

	protected virtual void MoveStep(Transform _trans, Vector3 _destination, float _speed)
	{
		_trans.localPosition = Vector3.MoveTowards(_trans.localPosition, _destination, Time.deltaTime * _speed);
	}

	protected virtual void MoveStop()
	{
		IsMoving = false;
		if (appearance != null)
			appearance.OnStop();
	}

	/// <summary>
	/// Steps aside from the other units that come closer than the unit's half size, at half its pace, so that
	/// two units that meet head-on still pass each other.
	/// </summary>
	public void DoLocalAvoidance()
	{
		float size = GetHalfSize();
		foreach (Unit other in GetOthers())
		{
			if (other == this || other == null || !other.isActiveAndEnabled)
				continue;
			Vector3 away = Trans.position - other.Trans.position;
			away.y = 0f;
			float distance = away.magnitude;
			if (distance > 0f && distance < size)
				Trans.position += away / distance * Mathf.Min(size - distance, GetSpeed() * Time.deltaTime / 2f);
		}
	}

	private bool Walk(Vector3[] _points)
	{
		StopWalking();
		if (_points == null || _points.Length == 0 || !gameObject.activeInHierarchy)
			return false;
		walking = StartCoroutine(WalkThrough(_points));
		return true;
	}

	private IEnumerator WalkThrough(Vector3[] _points)
	{
		foreach (Vector3 point in _points)
			yield return GoTo(point);
		walking = null;
		MoveStop();
	}

	private IEnumerator GoTo(Vector3 _destination)
	{
		MoveVector = _destination - Trans.localPosition;
		MoveStart(_destination);
		while (Trans.localPosition != _destination && IsMoving)
		{
			if (Time.time >= pausedUntil)
				MoveStep(Trans, _destination, GetSpeed());
			yield return null;
		}
	}

	private IEnumerator WalkAround(UnitPath _path, BoxCollider _point)
	{
		BoxCollider previous = null;
		if (_point == null)
			_point = _path.GetRandom().Point;
		while (_point != null)
		{
			yield return GoTo(ToLocal(_point.GetRandomPoint(true)));
			MoveStop();
			UnitPath.NodeData next = _path.GetNext(_point, previous);
			yield return new WaitForSeconds(UnityEngine.Random.Range(next.WaitMin, next.WaitMax));
			previous = _point;
			_point = next.Point;
		}
		walking = null;
	}

	private IEnumerator Wander(Vector3 _center, Vector2 _size)
	{
		while (true)
		{
			Vector3 point = _center + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f) * _size.x, 0f, UnityEngine.Random.Range(-0.5f, 0.5f) * _size.y);
			yield return GoTo(ToLocal(point));
			MoveStop();
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
		}
	}

	private Vector3 ToLocal(Vector3 _world)
	{
		return Trans.parent != null ? Trans.parent.InverseTransformPoint(_world) : _world;
	}

	#endregion
}
