/*
 * Scrolls the texture offset of one material on the renderer at uvAnimationRate per second, and
 * runs only while the renderer is visible.
 */
using System.Collections;
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
    public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
    public string textureName = "_MainTex";
    public int materialIndex;

    Vector2 uvOffset = Vector2.zero;
    new Renderer renderer;

    void Awake()
    {
        renderer = GetComponent<Renderer>();
    }

    void OnBecameVisible()
    {
        // Stopping by name first keeps a single loop running if visibility toggles.
        StopCoroutine("UpdateRoutine");
        StartCoroutine("UpdateRoutine");
    }

    void OnBecameInvisible()
    {
        StopCoroutine("UpdateRoutine");
    }

    IEnumerator UpdateRoutine()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            uvOffset += (uvAnimationRate * Time.deltaTime);
            // An axis that passes 1 drops by 2, so 1.02 becomes -0.98.
            if (uvOffset.x > 1)
                uvOffset.x -= 2;
            if (uvOffset.y > 1)
                uvOffset.y -= 2;

            renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
        }
    }
}
