/*
 * Lets a unit walk either through the base walker logic or through the NavAgent pathfinder, chosen
 * by MoveAroundWithNavigator. Awake connects the unit's stop and move events to appearance updates
 * and local avoidance. It also forwards the NavAgent's stop and move callbacks into those same
 * events, stepping the transform toward each navigator point and reporting the step to the fence
 * builder. Enabled instances with IncludeInAvoidanceList join a static list shared by every
 * TownUnit, which GetOthers hands to the base avoidance code. The walker overrides step aside
 * while the navigator is moving.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using UnityEngine;
using Mimenia.SDK.Fences;

[RequireComponent(typeof(NavAgent))]
public class TownUnit : Unit
{
	private NavAgent navAgent;

	public bool MoveAroundWithNavigator;

	[SerializeField] private float speed = 1;
	public float Speed
	{
		get { return speed; }
		set { speed = value; }
	}

	/// <summary>
	/// Shared by all TownUnit instances; OnEnable adds to it and OnDisable removes from it.
	/// </summary>
	private static readonly List <Unit> Units = new List <Unit>();

	public bool IncludeInAvoidanceList = true;
		
	#region MonoBehaviour

	public event Action OnEnabled;
	protected override void Awake()
	{
		base.Awake();

		if (appearance == null && appearancePrefab != null)
		{
			SetupAppearance();
		}

		OnStop += _e =>
					{
						if (appearance != null) appearance.OnStop();
						IsMoving = false;
					};
		OnMove += (_e, position) =>
					{
						IsMoving = true;
						if (appearance != null) appearance.OnMove(position, 1f);
						if (View != null)
							DoLocalAvoidance();
					};

		navAgent = GetComponent<NavAgent>();
		// onStop is assigned with =, replacing any earlier handler, while onMove uses +=, so both
		// handlers below run on each navigator step in the order they were added.
		navAgent.onStop = () => onStop.Execute(this);
		navAgent.onMove += _pos =>
		{
			onMove.Execute(this, _pos);
			// MoveVector is taken before the position changes, so it is the whole offset to the
			// navigator point, not the distance covered this frame.
			MoveVector = _pos - transform.position;
			// The step is capped at speed times frame time: speed 2 at 60 fps moves at most about
			// 0.033 units per frame and never passes _pos.
			transform.position = Vector3.MoveTowards(transform.position, _pos, Time.deltaTime * speed);
		};
		navAgent.onMove += _pos =>
		{
			HouseFenceBuilder.Instance.OnMobMove(navAgent, navAgent.transform.position, _pos);
		};
		gameObject.AddComponent <Pathfinding.SimpleSmoothModifier>();

	}

	public override bool Move(Vector3 _point)
	{
		if (!MoveAroundWithNavigator) return base.Move(_point);

		// Base walker movement is ended first so the navigator alone drives the unit.
		StopWalking();
		IsMoving = true;
		return navAgent.MoveToPoint(_point);
	}

	public override bool Move(params Vector3[] _point)
	{
		if (!MoveAroundWithNavigator) return base.Move(_point);

		StopWalking();
		IsMoving = true;
		return navAgent.MoveToPoint(_point);
	}

	public void Stop()
	{
		StopWalking();

		// A moving navigator raises onStop through its own callback; otherwise the event is raised
		// here only if the unit was marked moving, so no stop is reported for an idle unit.
		if (navAgent.IsMoving())
		{
			navAgent.Stop();
		}
		else if (IsMoving) 
			onStop.Execute(this);
	}

	private void OnEnable()
	{
		if (IncludeInAvoidanceList) 
			Units.Add(this);
		OnEnabled.Execute();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (IncludeInAvoidanceList) 
			Units.Remove(this);
	}

	#endregion MonoBehaviour

	#region Walker

	protected override List <Unit> GetOthers() { return Units; }

	protected override float GetSpeed() { return speed; }

	protected override float GetHalfSize() { return 1f; }

	#endregion Walker

	public override void Move(BezierPath _path)
	{
		// The flag is saved and restored so it is the same after base.Move as before, whatever the
		// base call does to it.
		var withNavigator = MoveAroundWithNavigator;
		base.Move(_path);
		MoveAroundWithNavigator = withNavigator;
	}

	public override void MoveAround(UnitPath _pathData, BoxCollider _firstPoint = null)
	{
		// With neither a start box nor a non-empty path, the base handles the request alone.
		if (_firstPoint == null && (_pathData == null || _pathData.IsEmtpy()))
		{
			base.MoveAround(_pathData, _firstPoint);
			return;
		}
		IsMoving = true;
		// The navigator first heads to a random point in the start box, or in the path's first
		// area when no box is given.
		var randomPos = _firstPoint != null ? _firstPoint.GetRandomPoint() : _pathData.GetFirst().GetRandomPoint();
		navAgent.MoveToPoint(randomPos);
		// When only a start box is given, a second random point in it goes to Move, whose route
		// depends on MoveAroundWithNavigator.
		if (_pathData == null || _pathData.IsEmtpy())
		{
			Move(_firstPoint.GetRandomPoint());
			return;
		}
		base.MoveAround(_pathData, _firstPoint);
	}

	protected override void MoveStep(Transform _trans, Vector3 _destination, float _speed)
	{
		// Base stepping is skipped while the navigator is moving, so the two never push the
		// transform in the same frame.
		if (!navAgent.IsMoving()) base.MoveStep(_trans, _destination, _speed);
	}

	protected override void MoveStart(Vector3 _destination)
	{
		if (MoveAroundWithNavigator) navAgent.MoveToPoint(_destination);
		// The destination is relative to Trans.parent, so adding the parent position gives the
		// event a world position.
		onMove.Execute(this, Trans.parent.position + _destination);
	}

	protected override void MoveStop()
	{
		base.MoveStop();

		// Mirrors Stop: the navigator raises onStop itself, otherwise it is raised here.
		if (navAgent.IsMoving()) navAgent.Stop();
		else onStop.Execute(this);
	}
}
