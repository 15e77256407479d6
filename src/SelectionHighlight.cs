/*
 * Shows one highlight sprite, sized and placed over a map object or a given position, fading it in
 * and out with an alpha tween. Awake and OnDestroy keep a static instance. Both show methods run a
 * coroutine that fades out any visible highlight, waits until it is inactive, then runs the setup
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectionHighlight : MonoBehaviour {

    public static SelectionHighlight instance;

    [SerializeField]
    private Transform highlight;
    [SerializeField]
    private Image sprite;
    [SerializeField]
    private TweenAlpha alphaTweener;

    private void Awake()
    {
        instance=this;
    }

    private void OnDestroy()
    {
        instance=null;
    }
	// Use this for initialization
	void Start () {
        alphaTweener.duration = 0.2f;
    }

    public void ShowHighlight(MapObject mapObject)
    {
        StartCoroutine(ShowRoutine(delegate()
        {
            // Checked inside the callback because the object may be destroyed or lose its data
            // while the previous highlight fades out.
            if (!mapObject)
                return;
            if (mapObject.data == null)
                return;

            sprite.gameObject.SetActive(true);
            // Drops the deactivating callback that Hide set, so finishing the fade-in does not
            // switch the sprite off.
            alphaTweener.onFinished = null;
            alphaTweener.PlayForward();
            // A MapSize of 2 by 3 gives a 460 by 690 sprite.
            sprite.rectTransform.sizeDelta = new Vector2(230f * mapObject.MapSize.x, 230f * mapObject.MapSize.z);
            highlight.position = mapObject.transform.position + new Vector3(0.15f, 0.1f, 0.15f);
        }));
    }

    public void ShowHighlight(Vector3 position, Vector2 size)
    {
         StartCoroutine(ShowRoutine(delegate()
         {
            sprite.gameObject.SetActive(true);
            alphaTweener.onFinished = null;
            alphaTweener.PlayForward();
            sprite.rectTransform.sizeDelta = new Vector2(200f * size.x, 200f * size.y);
            highlight.position = new Vector3(position.x, position.y, position.z) + new Vector3(0.1f, 0.1f, 0.1f);
         }));
    }

    IEnumerator ShowRoutine(EventHandler onShow)
    {
        if (sprite.gameObject.activeInHierarchy)
        {
            Hide();
        }
        while(sprite.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        onShow();
    }

    public void Hide()
    {
        alphaTweener.onFinished = new List<EventDelegate>() { new EventDelegate(delegate (){ sprite.gameObject.SetActive(false); }) };
        alphaTweener.PlayReverse();
    }

    private delegate void EventHandler();
}
