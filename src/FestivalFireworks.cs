/*
 * A window that plays a fireworks show. Opening starts a coroutine that spawns fireworkCount
 * random prefabs at random local positions, one every timeDelay seconds, then destroys them all
 * and closes. Open is refused during the first 5 seconds after the scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.GUI;
using UnityEngine;

using Random = UnityEngine.Random;

public class FestivalFireworks : WindowBase {
    public Transform[] fireworkPrefab;
    public int fireworkCount;
    public float timeDelay = 0.2f;
    /// <summary>
    /// Keeps every spawned firework so the whole set can be destroyed at the end.
    /// </summary>
    List<GameObject> fireworks = new List<GameObject>();
    Vector2 fireworkTransform;

    public override bool Open(Mimenia.SDK.Entities.EntityBase _entity) {
        if (Time.timeSinceLevelLoad < 5)
            return false;

        return base.Open(_entity);
    }
    public override void OnOpen() {
        StartCoroutine(FireworkShow());
        base.OnOpen();
    }

    /// <summary>
    /// Integer Random.Range excludes its maximum, so x falls in -450..449 and y in -250..249; the
    /// same field is reused for each call.
    /// </summary>
    Vector2 NewFireworkTransform() {
        fireworkTransform.x = Random.Range(-450, 450);
        fireworkTransform.y = Random.Range(-250, 250);
        return fireworkTransform;
    }

    public IEnumerator FireworkShow() {
        int i = 0;
        // One wait object is reused for every step.
        WaitForSeconds coactivation = new WaitForSeconds(timeDelay);
        while (i < fireworkCount) {
            // Picks an index from 0 to 4.
            int index = Random.Range(0, 5);
            // Passing false keeps the prefab's local layout, so the localPosition set next is
            // relative to this window.
            Transform t = Instantiate(fireworkPrefab[index], transform, false);
            t.localPosition = NewFireworkTransform();
            fireworks.Add(t.gameObject);
            fireworks[i++].SetActive(true);
            yield return coactivation;
        }
        foreach (GameObject go in fireworks) {
            Destroy(go.gameObject);
        }
        fireworks.Clear();
        Close();
    }
}
