/*
 * Scrolls this renderer's own material texture offset by waveSpeed units per second. The offset is
 * wrapped with % 1, which keeps it between −1 and 1.
 */
using UnityEngine;

public class OceanLayer : MonoBehaviour
{
	public Vector2 waveSpeed;
	Material mat;

	void Start()
	{
		mat = GetComponent<Renderer>().material;
	}

	void Update()
	{
		var offset = mat.mainTextureOffset;
		offset.Set((offset.x + waveSpeed.x * Time.deltaTime)%1, (offset.y + waveSpeed.y * Time.deltaTime)%1);
		mat.mainTextureOffset = offset;
	}
}
