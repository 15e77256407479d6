/*
 * Base for bubble components; SetRotation does nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bubble : MonoBehaviour
{
    public virtual void SetRotation(float _angleDegrees) { }
}
