/*
 * Base for border planes that resize to fit between two corners.
 */
using UnityEngine;

public abstract class ZoneBorderPlane : MonoBehaviour
{
	public abstract void SetSize(Vector3 _min, Vector3 _max);
}
