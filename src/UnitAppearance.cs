using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animation side of a Unit: plays the move and idle states of its animator and faces the way it walks.
/// </summary>
public class UnitAppearance : MonoBehaviour
{
	public List<string> IdleAnimationStates = new List<string>();

	public string MoveState = "Move";

	/// <summary>
	/// The node that scale tweens act on.
	/// </summary>
	public Transform ScalingNode;

	[SerializeField]
	protected Animator animator;

	private bool reverted;

	/// <summary>
	/// Mirrors the unit horizontally.
	/// </summary>
	public bool Reverted
	{
		get { return reverted; }
		set
		{
			reverted = value;
			Vector3 scale = transform.localScale;
			scale.x = Mathf.Abs(scale.x) * (value ? -1f : 1f);
			transform.localScale = scale;
		}
	}

	protected virtual void Awake()
	{
		if (animator == null)
			animator = GetComponentInChildren<Animator>();
		if (ScalingNode == null)
			ScalingNode = transform;
	}

	public void TriggerState(string _state)
	{
		if (animator != null && !string.IsNullOrEmpty(_state))
			animator.CrossFade(_state, 0f);
	}

	/// <summary>
	/// Shows the unit standing, facing as Reverted says.
	/// </summary>
	public void PlayAppearance()
	{
		Reverted = reverted;
		OnStop();
	}

	public void PlayCustomAnimation(string _state, bool _stopMoving)
	{
		TriggerState(_state);
	}

	public virtual void OnMove(Vector3 _position, float _speed)
	{
		Reverted = Vector3.Dot(CameraRight, _position - transform.position) < 0f;
		TriggerState(MoveState);
	}

	public void OnStop()
	{
		if (IdleAnimationStates.Count > 0)
			TriggerState(IdleAnimationStates[Random.Range(0, IdleAnimationStates.Count)]);
	}

	public void OnPause()
	{
		OnStop();
	}

	protected static Vector3 CameraRight
	{
		get { return GameCamera.instance != null ? GameCamera.instance.transform.right : Vector3.right; }
	}
}
