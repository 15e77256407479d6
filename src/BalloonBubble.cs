/*
 * A bubble that shows one of three random sprites and floats upward from its parent's origin until
 * stopped.
 */
using System.Collections;
using UnityEngine;

public class BalloonBubble : Bubble
{
    public SpriteRenderer image;
    public Sprite[] sprite = new Sprite[3];

    IEnumerator MoveUp()
    {
        Transform trans = transform;
        Vector3 curPos = Vector3.zero;

        while (true)
        {
            curPos.x = 0;
            curPos.z = 0;
            // Rises 3 units per second whatever the frame rate; x and z stay zero.
            curPos.y += 3f * Time.deltaTime;
            trans.localPosition = curPos;
            yield return null;
        }
    }


    public void Reset()
    {
        // The integer Range excludes its upper bound, so the index is 0 to 2 and the array needs
        // three sprites.
        image.sprite = sprite[UnityEngine.Random.Range(0, 3)];

        StopCoroutine(MoveUp());
        StartCoroutine(MoveUp());
    }

    public void StopBaloon()
    {
        StopCoroutine(MoveUp());
        UnityEngine.Object.Destroy(this);


    }
}
