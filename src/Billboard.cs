using UnityEngine;

/// <summary>
/// Keeps a flat sprite facing the game camera every frame.
/// </summary>
public class Billboard : MonoBehaviour
{
	private void LateUpdate()
	{
		var camera = GameCamera.instance != null ? GameCamera.instance.camera : Camera.main;
		ApplyBillboardRotation(transform, camera, transform.localScale.x < 0, false);
	}

	/// <summary>
	/// Turns the object to face the camera; keepUp leaves it upright (turned about the vertical
	/// only). flip mirrors it by a negative x scale.
	/// </summary>
	public static void ApplyBillboardRotation(Transform _target, Camera _camera, bool _flip, bool _keepUp)
	{
		if (_target == null || _camera == null)
			return;
		var forward = _camera.transform.forward;
		if (_keepUp)
			forward.y = 0f;
		if (forward != Vector3.zero)
			_target.rotation = Quaternion.LookRotation(forward);
		var scale = _target.localScale;
		scale.x = _flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		_target.localScale = scale;
	}
}
