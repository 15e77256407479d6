/*
 * Walks the units of the current targets along the BezierPath, trying entity targets before UI
 * ones. It completes when every moved unit has raised OnStop, or immediately when WaitForComplete
 * is off or no unit was moved, and sends no reactor events.
 */
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK.Tutorial;


public class TutorialActionMovePath : TutorialAction
{
	public const string Name = "Visual/MoveUnitPath";

	public BezierPath Path;

	[Tooltip("Перемещать лишь первую найденную цель")]
	public bool FirstTargetOnly = true;

	[Tooltip("Ждать ли пока Юнит дойдет до точки.")]
	public bool WaitForComplete = true;

	private List<Unit> waitList = new List<Unit>();

	protected override void Begin()
	{
		// Without a path the step logs an error and completes instead of stalling.
		if (Path == null)
		{
			Debug.LogError("Path not specified!");
			Complete();
			return;
		}

		waitList.Clear();

		foreach (var target in Owner.Targets)
		{
			if (Move(target.ViewGameObject))
			{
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

		unit.Move(Path);

		return true;
	}

	private void StopChecker(Unit _caller)
	{
		_caller.OnStop -= StopChecker;
		// Each unit unsubscribes itself on stop, so a repeated OnStop cannot remove it or complete
		// the step twice.
		waitList.Remove(_caller);

		if (waitList.Count == 0)
		{
			Complete();
		}
	}
}
