/*
 * Holds a set of bubbles and scales itself with the camera zoom. It follows GameCamera.OnZoom only
 * while enabled, and Start applies the current zoom once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BubbleGroup : MonoBehaviour {


    public Bubble[] bubbles;

    Transform trans;



	public void Hide(float _time = 0.0f)
    {
        Bubbles.Hide(this, _time);
    }

    void OnEnable()
    {
        GameCamera.OnZoom += UpdateScale;
    }

    void OnDisable()
    {
        GameCamera.OnZoom -= UpdateScale;
    }

    void Awake()
    {
        trans = transform;
    }

    public List<T> GetBubbles<T>() where T : Bubble
    {
        List<T> _bubbles = new List<T>();

        // Walks the array backwards, so the result comes out in reverse order and skips entries of
        // other types.
        for (int i = bubbles.Length - 1; i >= 0; --i)
        {
            T _b = bubbles[i] as T;
            if (_b != null)
            {
                _bubbles.Add(_b);
            }
        }

        return _bubbles;
    }

    void Start()
    {
        UpdateScale(GameCamera.instance.zoom);
    }

    void UpdateScale(float _zoom)
    {
        // Zoom at or below 0 gives scale 0.8; zoom 1 gives 0.8 + 1.4 = 2.2.
        _zoom = 0.8f + 1.4f * Mathf.Max(0, _zoom);
        trans.localScale = new Vector3(_zoom, _zoom, _zoom);
    }
}
