using UnityEngine;

/// <summary>
/// Holds a UnitPath in a scene or a prefab.
/// </summary>
public class UnitPathMono : MonoBehaviour
{
	public UnitPath Path = new UnitPath();
}
