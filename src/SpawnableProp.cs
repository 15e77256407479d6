/*
 * Base for pooled objects: OnSpawned records the pool, Despawn returns the transform under the
 * pool's transform, and ExpireRoutine despawns once DurationRoutine finishes, which by default
 * takes one frame.
 */
using System.Collections;
using UnityEngine;

public class SpawnableProp : MonoBehaviour
{
    public delegate void EventHandler();

    public EventHandler onDespawn;

    protected SpawnPool pool;
    protected new Transform transform;
    protected new GameObject gameObject;

    protected virtual void Awake()
    {
        transform = base.transform;
        gameObject = base.gameObject;
    }

    protected virtual void OnSpawned(SpawnPool pool)
    {
        this.pool = pool;
    }

    protected virtual void OnDespawned()
    {
    }

    public virtual void Despawn()
    {
        if (onDespawn != null)
        {
            onDespawn();
            // Cleared after firing, so a reused instance does not call earlier subscribers.
            onDespawn = null;
        }
        pool.Despawn(transform, pool.transform);
    }

    protected virtual IEnumerator ExpireRoutine()
    {
        yield return StartCoroutine(DurationRoutine());

        Despawn();
    }

    protected virtual IEnumerator DurationRoutine()
    {
        yield return null;
    }
}
