using UnityEngine;

/// <summary>
/// Appearance of a car drawn in two directions: one animator state for driving to the left of the screen and
/// one for driving to the right.
/// </summary>
public class UnitAppearance2DMechCar : UnitAppearance
{
	public string AnimFwdMove;
	public string AnimBackMove;

	public override void OnMove(Vector3 _position, float _speed)
	{
		TriggerState(Vector3.Dot(CameraRight, _position - transform.position) < 0f ? AnimFwdMove : AnimBackMove);
	}
}
