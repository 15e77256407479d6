/*
 * Pooled particle effect that starts ExpireRoutine on spawn and despawns once its particles,
 * including those on children, are finished, checking every half second. SetTarget makes it copy
 * the target's position and rotation, or a fixed rotation, each frame. It stops following when the
 * target is gone or inactive, or when the effect is despawned, and then despawns.
 */
using System.Collections;
using UnityEngine;

public class SpawnableShuriken : SpawnableProp
{
    public ParticleSystem particleSystem { get; protected set; }

    protected bool alive;
    protected Transform target;

    [SerializeField]
    protected bool constrainSpecificRotation;
    [SerializeField]
    protected Vector3 targetRotationEulers;
    protected Quaternion targetRotation;

    protected override void Awake()
    {
        base.Awake();

        // Uses the system on this object, or else the one on the first child.
        particleSystem = GetComponent<ParticleSystem>() ? GetComponent<ParticleSystem>() : transform.GetChild(0).GetComponent<ParticleSystem>();
        targetRotation = Quaternion.Euler(targetRotationEulers);
    }

    protected override void OnSpawned(SpawnPool spawnPool)
    {
        base.OnSpawned(spawnPool);

        alive = true;
        StartCoroutine(ExpireRoutine());
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();

        if (particleSystem)
            particleSystem.Clear(true);

        // Clearing alive makes the FollowTarget loop condition fail.
        alive = false;
        target = null;
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
        StartCoroutine(FollowTarget());
    }

    protected virtual IEnumerator FollowTarget()
    {
        while (alive && target && target.gameObject.activeInHierarchy)
        {
            transform.position = target.position;
            transform.rotation = constrainSpecificRotation ? targetRotation : target.rotation;

            yield return null;
        }

        Despawn();
    }

    protected override IEnumerator DurationRoutine()
    {
        while(particleSystem.IsAlive(true))
            yield return new WaitForSeconds(.5f);
    }
}
