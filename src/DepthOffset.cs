/*
 * Inspector button that nudges the object along the main camera's view direction.
 */
using UnityEngine;
using Candlelight;

public class DepthOffset : MonoBehaviour
{

    [PropertyBackingField(typeof(DepthOffset), nameof(Apply))]
    [SerializeField]
    private bool apply;

    [Header("1 - значит один юнит ОТ камеры. -1 - один юнит К камере.")]
    public float Value = 1f;

    public bool Apply
    {
        // Always returns false, so the inspector checkbox clears itself after every click.
        get { return false; }
        set
        {
            if (!value) return;
            // Each true assignment moves the object by Value units along the main camera's forward
            // vector; positive values move it away from the camera.
            transform.Translate(Camera.main.transform.forward * Value, Space.World);
        }
    }
}
