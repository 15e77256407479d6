/*
 * Emits a burst of particles from a pooled object and, when a target transform or position is
 * given, pulls the live particles toward it each frame. Set stores the callbacks and target,
 * scales size and lifetime, turns the amount into a particle count, then starts EmissionRoutine
 * and, if there is a target, AttractionRoutine. The two coroutines share emissionRoutineDone and
 * intentionAmount: emission counts the particles it sends out, and attraction treats any drop in
 * the live count as hits. When attraction ends, the object waits for the system to finish and
 * despawns itself.
 */
using System.Collections;
using UnityEngine;

public class AttractedParticles : SpawnableProp
{
    public delegate void EventHandler();

    private EventHandler onParticleHit;
    private EventHandler onLastParticleHit;
    private EventHandler onParticleSpawn;

    [SerializeField]
    private AnimationCurve emissionDelayCurve;
    [SerializeField]
    private AnimationCurve attractionPowerCurve;
    [SerializeField]
    private AnimationCurve amountToParticleCount;

    private Transform target;
    private Vector3 targetPosition;
    private bool emissionRoutineDone;
    private int intentionAmount;

    public float StartSizeDefault { get; private set; }
    public ParticleSystem ParticleSystem { get; private set; }
    /// <summary>
    /// A live target transform takes precedence over the fixed targetPosition.
    /// </summary>
    Vector3 position { get { return target != null ? target.position : targetPosition; } }

    protected override void Awake()
    {
        base.Awake();

        ParticleSystem = GetComponent<ParticleSystem>();
        // Read once, so each Set scales from the authored size and does not compound earlier
        // multipliers on a reused instance.
        StartSizeDefault = ParticleSystem.startSize;
    }

    public int Set(Transform target = null, Vector3 targetPosition = new Vector3(), int amount = 10, EventHandler onParticleHit = null, EventHandler onLastParticleHit = null, EventHandler onParticleSpawn = null, float sizeMult = 1, float _particleMultiplier = 1, bool isExp = false)
    {
        this.target = target;
        this.targetPosition = targetPosition;
        this.onParticleHit = onParticleHit;
        this.onLastParticleHit = onLastParticleHit;
        this.onParticleSpawn = onParticleSpawn;

        ParticleSystem.startSize = StartSizeDefault * sizeMult;

        if (amount < 2)
            ParticleSystem.startLifetime = isExp ? .8f : 2.5f;
        else
            ParticleSystem.startLifetime = 1;

        // A zero vector is read as no position given.
        if (targetPosition == new Vector3())
            ParticleSystem.gravityModifier = 1;

        ParticleSystem.Clear();

        int particleAmount = amount;
        // Amounts up to 10 emit exactly that many particles. Larger amounts are capped at 2000 and
        // mapped through the curve: 500 gives progress 0.25, and the result is ceiled and never
        // below 1.
        if (amount > 10)
        {
            if (amount > 2000) amount = 2000;

            float amountProgress = Mathf.InverseLerp(0, 2000, amount);
            particleAmount = Mathf.Max(1, Mathf.CeilToInt(amountToParticleCount.Evaluate(amountProgress) * _particleMultiplier));
        }

        StartCoroutine(EmissionRoutine(particleAmount));
        if (target != null || targetPosition != new Vector3())
            StartCoroutine(AttractionRoutine());

        // Returns the count actually emitted, which can differ from amount.
        return particleAmount;
    }

    IEnumerator EmissionRoutine(int amount)
    {
        emissionRoutineDone = false;
        intentionAmount = 0;

        yield return new WaitForEndOfFrame();

        for (int i = 0; i < amount; ++i)
        {
            ParticleSystem.Emit(1);

            if (onParticleSpawn != null)
                onParticleSpawn();

            ++intentionAmount;

            // Mathf.Lerp clamps the curve value to 0..1, so the gap is 0 to 0.05 s. A curve value
            // of 0.5 gives 0.025 s, and gaps of 0.002 s or less emit the next particle without
            // waiting.
            var delay = Mathf.Lerp(0, 0.05f, emissionDelayCurve.Evaluate((float)i / amount));
            if (delay > 0.002f)
                yield return new WaitForSeconds(delay);
        }
        emissionRoutineDone = true;
    }

    IEnumerator AttractionRoutine()
    {
        while (ParticleSystem.IsAlive() || !emissionRoutineDone)
        {
            if (target != null && !target.gameObject.activeInHierarchy)
                break;

            var particles = new ParticleSystem.Particle[ParticleSystem.particleCount + 1];
            var particlesAmount = ParticleSystem.GetParticles(particles);

            // Once emission is done, the loop ends as soon as no particle in the buffer has
            // lifetime left.
            if (emissionRoutineDone)
            {
                bool alive = false;
                for (int i = 0; i < particles.Length; ++i)
                {
                    if (particles[i].lifetime > 0)
                    {
                        alive = true;
                        break;
                    }
                }
                if (!alive)
                    break;
            }

            for (int i = 0; i < particlesAmount; ++i)
            {
                // Progress runs from 0.1 at birth to 1.1 at death, so 0.5 s left of a 1 s lifetime
                // gives 0.6. The curve value is the fraction of the way the particle moves toward
                // the target this frame.
                float progress = 1.1f - particles[i].lifetime / particles[i].startLifetime;
                particles[i].position = Vector3.Lerp(particles[i].position, transform.InverseTransformPoint(position), attractionPowerCurve.Evaluate(progress));
            }

            if (onParticleHit != null)
            {
                // Particles that vanished since the last frame count as hits: 5 counted and 3
                // alive gives 2 callbacks, then the counter resets to the live count.
                var hits = intentionAmount - particlesAmount;
                intentionAmount = particlesAmount;
                for (int i = 0; i < hits; ++i)
                    onParticleHit();
            }

            ParticleSystem.SetParticles(particles, particlesAmount);

            yield return new WaitForEndOfFrame();
        }

        if (onParticleHit != null)
        {
            var hits = intentionAmount - ParticleSystem.GetParticles(new ParticleSystem.Particle[ParticleSystem.particleCount + 1]) - 1;
            for (int i = 0; i < hits; ++i)
                onParticleHit();
        }

        if (onLastParticleHit != null)
            onLastParticleHit();

        // Waits for the system and its children to finish before returning the object to the pool.
        while (ParticleSystem.IsAlive(true))
            yield return null;

        Despawn();
    }
}
