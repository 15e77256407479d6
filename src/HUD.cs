/*
 * Spawns pooled particle effects that fly between a point and the HUD resource or population
 * indicators, and drives those indicators' pulses and value tweens as the particles arrive. Other
 * code reaches it through the static instance, and Awake also publishes the HUD camera and
 * rectangle statically. Gains fly to the matching indicator and move its value toward a given
 * count. Gold losses fly from the gold indicator to the point; other losses play in place.
 * particleCount tracks counted particles in flight and shrinks later bursts, and the world-point
 * variants keep a particle pinned over a world position every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using UnityEngine;

/// <summary>
///     HUD is always present on top of the screen
///     Used to show routine and important data for the player, like currency, amount of amonuments e.t.c
///     Showing particle drop that flies to destination and always shows constant data
/// </summary>
public class HUD : MonoBehaviour {
    public static Camera Camera;
    public static RectTransform rect;

    /// <summary>
    /// Raised with the item id when an added-resource burst runs its final callback.
    /// </summary>
    public static event Action<int> OnAnimationEnd;
    public static HUD instance; //to access this object in other scripts
    public Camera camera;
    [SerializeField] private Transform particlePrefab;
    [SerializeField] private ResourceIndicator goldIndicator;
    [SerializeField] private ResourceIndicator gemIndicator;
    [SerializeField] private ResourceIndicator expIndicator;
    [SerializeField] private ResourceIndicator storageIndicator;
    [SerializeField] private ResourceIndicator goodsIndicator;
    [SerializeField] private PeopleIndicator peopleIndicator;
    [Id(typeof(ItemDatabase))] [SerializeField] private int goldId;
    [SerializeField] [Id(typeof(ItemDatabase))] private int gemId;
    [Id(typeof(ItemDatabase))] [SerializeField] private int expId;
    [Id(typeof(ItemDatabase))] [SerializeField] private int goodsId;
    /// <summary>
    /// Running total of counted particles in flight from the four-argument id overload. It is
    /// raised on spawn and lowered in the final callback.
    /// </summary>
    private int particleCount;

    private void Awake() {
        instance = this;
        if (camera == null) {
            camera = GetComponentInChildren<Camera>();
        }

        Camera = camera;
        rect = GetComponent<RectTransform>();
    }

    private void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Each item goes through the three-argument world-point overload, which passes its count on as
    /// removedAmount.
    /// </summary>
    public void ShowResourceDrop(Transform worldObject, List<Item> items) {
        foreach (var item in items) {
            SetupResourceParticlesToWorldPoint(item.id, worldObject.position, (int) item.Count);
        }
    }

    /// <summary>
    /// Projects the world position through the main camera to a screen point and then onto the HUD
    /// rectangle with the HUD camera. FollowRoutine repeats this while the particle lives.
    /// </summary>
    public void SetupResourceParticlesToWorldPoint(int id, Vector3 position, int addedAmount, int currentAmount) {
        var screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, position);
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPoint, camera, out var pos);
        var particle = SetupResourceParticles(id, pos, addedAmount, currentAmount);
        StartCoroutine(FollowRoutine(position, particle));
    }

    /// <summary>
    /// A zero amount spawns nothing and returns null. The people sprite plays in place because no
    /// target is passed.
    /// </summary>
    public Transform SetupResourceParticles(Vector3 position, int removedAmount) {
        if (removedAmount == 0) {
            return null;
        }

        var attractedParticles =
            SpawnResourceParticle(position, ShopWindow.GetPriceSprite(SpritesEnum.People));

        attractedParticles.Set(null, default(Vector3), removedAmount);
        return attractedParticles.transform;
    }

    /// <summary>
    /// Spawns a single particle (amount 1) with the max-people sprite, which flies to the people
    /// indicator and pulses it on each hit and at the end.
    /// </summary>
    public Transform SetupPeopleResourceParticles(Vector3 position) {
        var targetIndicator = peopleIndicator;
        var attractedParticles =
            SpawnResourceParticle(position, ShopWindow.GetPriceSprite(SpritesEnum.MaxPeople));

        attractedParticles.Set(targetIndicator.target, default(Vector3), 1,
            delegate {
                targetIndicator.Pulse();
            }, delegate {
                targetIndicator.FinalPulse();
            }, null, 1.5f);
        return attractedParticles.transform;
    }

    public Transform SetupPeopleResourceParticles(Vector3 position, int addedAmount) {
        var targetIndicator = peopleIndicator;
        var attractedParticles =
            SpawnResourceParticle(position, ShopWindow.GetPriceSprite(SpritesEnum.People));

        var particleAmount = attractedParticles.Set(targetIndicator.target, default(Vector3), addedAmount,
            delegate {
                targetIndicator.Pulse();
                targetIndicator.ValueTweenProgress();
            }, delegate {
                targetIndicator.FinalPulse();
                targetIndicator.ValueTweenProgress();
            });
        // The indicator gets the current population as its target, together with the particle
        // count that Set returned. Each arrival then calls ValueTweenProgress.
        targetIndicator.SetTargetValue(Player.Current.Population.Value, particleAmount);
        return attractedParticles.transform;
    }

    public void SetupResourceParticlesToWorldPoint(int id, Vector3 position, int removedAmount) {
        var screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, position);
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPoint, camera, out var pos);
        var particle = SetupResourceParticles(id, pos, removedAmount);
        StartCoroutine(FollowRoutine(position, particle));
    }

    /// <summary>
    /// Re-reads the rect and camera from this object rather than using the statics, and loops every
    /// frame until the pooled particle is deactivated.
    /// </summary>
    private IEnumerator FollowRoutine(Vector3 worldPosition, Transform particle) {
        var rect = GetComponent<RectTransform>();
        var camera = GetComponentInChildren<Camera>();
        while (particle.gameObject.activeInHierarchy) {
            var screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, worldPosition);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPoint, camera, out var pos);
            particle.position = pos;
            yield return null;
        }
    }

    /// <summary>
    /// Resolves the indicator first, then returns null without spawning anything when the item has
    /// no data.
    /// </summary>
    public Transform SetupResourceParticles(int id, Vector3 position, int addedAmount, int currentAmount) {
        var targetIndicator = GetIndicator(id);
        var itemData = DataManager.items[id];
        if (itemData == null) {
            return null;
        }

        var attractedParticles = SpawnResourceParticle(position, itemData.icon);
        // Scales bursts down when many particles are already in flight. With none in flight the
        // multiplier is 1; with 80 in flight it is 0.5, so an added amount of 10 counts ceil(5) =
        // 5 particles.
        var particleMultiplier = 80f / (80f + particleCount);
        var countedParticles = Mathf.CeilToInt(addedAmount * particleMultiplier);
        // Both callbacks set the indicator to currentAmount with one step. For experience items,
        // the last argument is true.
        attractedParticles.Set(targetIndicator.target, default(Vector3), addedAmount, delegate {
            targetIndicator.Pulse();
            targetIndicator.SetTargetValue(currentAmount, 1);
            targetIndicator.ValueTweenProgress();
        }, delegate {
            targetIndicator.FinalPulse();
            targetIndicator.SetTargetValue(currentAmount, 1);
            targetIndicator.ValueTweenProgress();
            particleCount -= countedParticles;
            OnAnimationEnd?.Invoke(id);
        }, null, 1f, particleMultiplier, id == Player.Current.Items.Experience.id);
        // This is added after Set and subtracted by the same amount in the final callback, so the
        // total balances out once each burst ends.
        particleCount += countedParticles;
        return attractedParticles.transform;
    }

    public Transform SetupResourceParticles(int id, Vector3 position, int removedAmount) {
        if (removedAmount == 0) {
            return null;
        }

        var itemData = DataManager.items[id];
        // A gold removal spawns at the gold indicator, flies to the given position and tweens the
        // indicator toward the player's coin count. Other items just play at the position with no
        // target.
        if (goldId == id) {
            var targetIndicator = GetIndicator(id);
            var attractedParticles = SpawnResourceParticle(targetIndicator.target.position, itemData.icon);

            var particleAmount = attractedParticles.Set(null, position, removedAmount, null, null, delegate {
                targetIndicator.ValueTweenProgress();
            });
            targetIndicator.SetTargetValue((int) Player.Current.Items.Coins.Count, particleAmount);
            return attractedParticles.transform;
        }

        var attractedParticles1 = SpawnResourceParticle(position, itemData.icon);
        attractedParticles1.Set(null, default(Vector3), removedAmount);
        return attractedParticles1.transform;
    }

    /// <summary>
    /// Ids are checked in order, so if two configured ids are equal, the earlier check wins.
    /// </summary>
    private ResourceIndicator GetIndicator(int id) {
        if (id == goldId) {
            return goldIndicator;
        }

        if (id == gemId) {
            return gemIndicator;
        }

        if (id == expId) {
            return expIndicator;
        }

        if (id == goodsId) {
            return goodsIndicator;
        }

        return storageIndicator; //all the rest of resources goes in storage
    }

    /// <summary>
    /// Every particle uses the same pooled prefab. The icon is shown by pointing the material at
    /// the sprite's texture and setting the offset and scale to its UV rectangle. Renderer.material
    /// returns this renderer's own material instance, so icons do not carry over between particles.
    /// </summary>
    private AttractedParticles SpawnResourceParticle(Vector3 position, Sprite icon) {
        var attractedParticles = PoolManager.Pools["particles"].Spawn(particlePrefab, position, Quaternion.identity)
            .GetComponent<AttractedParticles>();
        var material = attractedParticles.GetComponent<Renderer>().material;

        material.mainTexture = icon.texture;
        var rect = icon.UVs();
        material.mainTextureOffset = rect.min;
        material.mainTextureScale = rect.size;
        return attractedParticles;
    }
}
