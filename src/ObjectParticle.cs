using UnityEngine;

/// <summary>
/// A piece that flies off under gravity, spinning, and is destroyed when its life is over.
/// </summary>
public class ObjectParticle : MonoBehaviour
{
	public float Life;
	public Vector3 Speed;
	public Vector3 Gravity;
	public Vector3 AngleSpeed;

	private void Update()
	{
		var delta = Time.deltaTime;
		Speed += Gravity * delta;
		transform.position += Speed * delta;
		transform.Rotate(AngleSpeed.x * delta, AngleSpeed.y * delta, AngleSpeed.z * delta);

		Life -= delta;
		if (Life <= 0f)
			Destroy(gameObject);
	}
}
