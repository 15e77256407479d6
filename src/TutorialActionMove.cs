/*
 * Sends each target's Unit to the Target point and completes once every moved unit has raised
 * OnStop, or at once when WaitForComplete is off or no unit was moved. Entity targets are tried
 * before UI targets, and units are found among each object's children. Entities that react to
 * tutorial moves are told when the walk begins and when it ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Tutorial;


public class TutorialActionMove : TutorialAction
{
	public const string Name = "Visual/MoveUnit";

	[VectorPositioner]
	public Vector3 Target;

	[Tooltip("Размер зоны в точке назначения, в пределах которой Юнит будет перемещаться. Если оставить ноль - будет стоять на месте.")]
	public Vector2 AreaSize = Vector3.zero;

	[Tooltip("Перемещать лишь первую найденную цель")]
	public bool FirstTargetOnly = true;

	[Tooltip("Ждать ли пока Юнит дойдет до точки.")]
	public bool WaitForComplete = true;

	/// <summary>
	/// Units still walking; StopChecker removes each one on OnStop and completes the step when the
	/// list empties.
	/// </summary>
	private List<Unit> waitList = new List<Unit>();

	protected override void Begin()
	{
		waitList.Clear();

		foreach (var target in Owner.Targets)
		{
			TutorialActionMoveReactor reactor = target as TutorialActionMoveReactor;
			if (reactor != null)
			{
				reactor.TutorialMoveBegin();
			}
			if (Move(target.ViewGameObject))
			{
				// FirstTargetOnly stops at the first object that actually had a Unit, not at the
				// first target.
				if (FirstTargetOnly)
				{
					if (!WaitForComplete) Complete();
					return;
				}
			}
		}

		foreach (var target in Owner.UITargets)
		{
			if (Move(target))
			{
				if (FirstTargetOnly)
				{
					if (!WaitForComplete) Complete();
					return;
				}
			}
		}
		
		if (!WaitForComplete || waitList.Count == 0)
		{
			Complete();
		}
	}

	private bool Move(GameObject _object)
	{
		Unit unit = _object != null ? _object.GetComponentInChildren<Unit>() : null;
		if (unit == null)
		{
			return false;
		}
		unit.OnStop += StopChecker;
		waitList.Add(unit);

		// A zero AreaSize means a plain move to the point; otherwise the unit roams an area of
		// that size around it.
		if (AreaSize != Vector2.zero)
		{
			unit.MoveAroundGlobal(Target, AreaSize);
		} else {
			unit.Move(Target);
		}

		return true;
	}

	private void StopChecker(Unit _caller)
	{
		_caller.OnStop -= StopChecker;
		waitList.Remove(_caller);

		// Обмен событиями
		EntityView entityView = _caller.GetComponent<EntityView>();
		if (entityView != null)
		{
			TutorialActionMoveReactor reactor = entityView.Entity as TutorialActionMoveReactor;
			if (reactor != null)
			{
				reactor.TutorialMoveEnd();
			}
		}

		if (waitList.Count == 0)
		{
			Complete();
		}
	}
}
