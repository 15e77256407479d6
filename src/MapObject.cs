/*
 * Registers a placed map entity's GameObject and gives it a trigger collider sized from its map
 * footprint, a nav-area footprint on the map, and tap, long-press and selection behaviour. Init
 * queues the object into a shared static queue that one coroutine drains a few objects per frame.
 * Each object gets its collider (or has existing ones disabled) and, unless it is a fence,
 * re-applies its area to the map. OnDisable undoes the node claims made on the shared grid nodes.
 * Selection plays scale "pump" tweens and a child lift/fade tween whose reverse completion tears
 * the tweener down again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using Pathfinding;
using UnityEngine;

public class MapObject : MonoBehaviour
{
    #region Golbals

    public enum Type
    {
        Normal,
        YardUnit,
        Yard,
        FreeWalker,
        NormalWithSafety,
    }

    public delegate bool EventHandler(MapObject mapObject);
    /// <summary>
    /// Вызывается при выборе объекта.
    /// Было исходно только для меню из-за выбора кирки при размещении
    /// </summary>
    public static EventHandler onMapObjectSelect;

    public static EventHandler onMapObjectLongPress;

    public static event Action OnAllCollidersActivated;

    /// <summary>
    /// Objects waiting for collider setup; InitColliders, SetCollider and OnDisable remove entries,
    /// so ActQueue keeps looping until every queued object has left it.
    /// </summary>
    private static List<MapObject> ActivationQueue = new List<MapObject>(150);

    #endregion




    #region Public

    /// <summary>
    /// Colliders and the ceiled box extend this far below the ground plane so their bottom sits
    /// under the object.
    /// </summary>
    public const float ColliderSinkHeight = 0.2f;
    /// <summary>
    /// Objects without data count as FreeWalker.
    /// </summary>
    public MapObject.Type ObjectType => (data != null ? data.ObjectType : MapObject.Type.FreeWalker);
    public BoxCollider Collider
    {
        // Lazily builds the collider on first access, which also leaves the activation queue and
        // applies the map area.
        get
        {
            if (collider == null)
            {
                SetCollider();

            }

            return collider;
        }
    }
    public bool IsClickable
    {
        get { return _isClickable; }
        // Before InitColliders has run the value is only stored; InitColliders reads it later.
        // After that, a missing collider is created first so the loop below reaches it.
        set
        {
            _isClickable = value;

            // При установке оно может еще быть не проинициализировано, т.к.
            // Это происходит не при старте а после индексирования
            // Так избавляемся от ошибки
            if (collider == null)
                if (!initialized)
                    return; // Всё равно измениться тоже,
                            // В init состояние IsClickable помнится
                else SetCollider();

            // Toggles every BoxCollider on the GameObject, not just the generated one.
            foreach (var collider in colliders)
                collider.enabled = value;
        }
    }

    [NonSerialized]
    public ComponentMapObjectData data;

    [NonSerialized]
    public EntityView View;

    [HideInInspector]
    public GraphNode node;

    /// <summary>
    /// Pump ScalingRoot on select
    /// </summary>
    public GameObject ScalingRoot;

    public bool Draggable = true;


    /// <summary>
    ///   <para>Пенальти за выбор ноды как цели для перемещения.</para>
    /// </summary>
    public int Penalty = 500;

    /// <summary>
    /// Every enabled MapObject; maintained by OnEnable and OnDisable.
    /// </summary>
    public readonly static List<MapObject> objectList = new List<MapObject>();

    public Transform BubbleNode
    {
        get
        {
            if (_bubbleNode == null)
                _bubbleNode = Bubbles.GetBubbleNode(transform);

            return _bubbleNode;
        }
    }

    /// <summary>
    /// Для сковежения текущим положением
    /// </summary>
    public Func<MapObject, EntityData, GraphNode, bool> NodeIsAvailable;


    [NonSerialized]
    Transform _bubbleNode;

    /// <summary>
    /// Для MapObject по факту равно размеру коллайдеров, но с погрешностью в 0.1f
    /// </summary>
    public Bounds BoundingBox => collider != null ? collider.bounds : BoundingBoxCeiled;

    /// <summary>
    /// Worked example: MapSize.y = 2 gives a center 0.9 above the position and a height of 2.2, so
    /// the box spans from 0.2 below to 2 above the position.
    /// </summary>
    public Bounds BoundingBoxCeiled => new Bounds(transform.position + Vector3.up * ((-ColliderSinkHeight + MapSize.y) * 0.5f), MapSize + Vector3.up * ColliderSinkHeight);
  


#endregion

    #region Privates
    public Vector3 MapSize { get; private set; }

    BoxCollider[] colliders;

    BoxCollider collider;
    public List<GraphNode> Nodes;
    public List<GraphNode> SafetyNodes;
    public List<GraphNode> BonusNodes;

    bool initialized;
    bool _isClickable;



    #endregion

    #region Unity Methods

    /// <summary>
    /// Uses an assigned ScalingRoot, or else a child Billboard, as the pump target and records its
    /// absolute local scale as the base for scale tweens.
    /// </summary>
    protected virtual void Awake()
    {
        gameObject.layer = LayersManager.clickableLayer;

        if (ScalingRoot == null)
        {
            var billboard = GetComponentInChildren<Billboard>();
            if (billboard != null)
            {
                ScalingRoot = billboard.gameObject;
                baseScale = ScalingRoot.transform.localScale.Abs();
            }
            else
                baseScale = Vector3.one;
        }
        else baseScale = ScalingRoot.transform.localScale.Abs();


    }




    bool isInitialized;
    public void Init()
    {
        // A repeat call skips queueing: it empties the node lists and re-applies the footprint,
        // except for fences.
        if (isInitialized)
        {
            Nodes.Clear();
            SafetyNodes.Clear();
            BonusNodes.Clear();

            var builder = data.Entity as EntityBuilder;
            var category = (builder != null ? builder.Entity.Category : data.Entity.EntityData.Category);
            if (category != EntityCategory.Fence) ApplyToMap(false);

            return;
        }

        View = data.Entity.ViewObject;
        isInitialized = true;
        data.Entity.OnThisEntityDestroy += OnBeforeDestroy;

        // Footprint rounded via CeilXZ; the node list capacities below come from it.
        MapSize = data.MapSize.CeilXZ();

        // Example for a 3×2 footprint: 6 occupied nodes, 14 safety nodes ((3+2)*2+4), and
        // 14+(3+2+4)*2 = 32 bonus nodes.
        Nodes = new List<GraphNode>((int)MapSize.x * (int)MapSize.z);
        SafetyNodes = new List<GraphNode>(((int)MapSize.x + (int)MapSize.z) * 2 + 4);
        BonusNodes = new List<GraphNode>(SafetyNodes.Capacity + ((int)MapSize.x + (int)MapSize.z + 4) * 2);//с запасом

        // Default entities with a real category go to the back; all others are inserted at the
        // front and receive colliders first.
        if (data.Entity.IsDefault & data.Entity.EntityData.Category != EntityCategory.None)
            ActivationQueue.Add(this);
        else ActivationQueue.Insert(0, this);

        // One static coroutine, hosted on Map.instance, serves all objects; it clears routine when
        // done, so a later Init starts a new one.
        if (routine == null)
            routine = Map.instance.StartCoroutine(ActQueue());

    }

    /// <summary>
    /// When called with true nothing is removed; otherwise the colliders and this component are
    /// destroyed, and OnDisable then releases the nodes.
    /// </summary>
    private void OnBeforeDestroy(bool destroyView)
    {
        if (destroyView) return;

        if (colliders != null) foreach (var collider in colliders) Destroy(collider);
        Destroy(this);
    }

    static Coroutine routine;
    /// <summary>
    /// Waits 0.15 s, then always takes the queue head; InitColliders removes that head, so the loop
    /// advances.
    /// </summary>
    static IEnumerator ActQueue()
    {
        yield return new WaitForSeconds(0.15f);
        int counter = 0;

        while (ActivationQueue.Count > 0)
        {
            var mapObject = ActivationQueue[0];

            // Destroyed objects compare equal to null and are dropped here without counting
            // towards the frame budget.
            if (mapObject != null)
            {
                mapObject.InitColliders();
                // Counter trace 0,1,2,3: the fourth object triggers a reset and a yield, so four
                // objects are handled per frame.
                if (counter++ >= 3)
                {
                    counter = 0;
                    yield return null;
                }
            }
            else
                ActivationQueue.RemoveAt(0);
        }

        OnAllCollidersActivated.Execute();
        routine = null;
    }

    /// <summary>
    /// Marks the object initialized so the IsClickable setter may build colliders from now on;
    /// non-clickable objects get no generated collider, only their existing ones disabled.
    /// </summary>
    private void InitColliders()
    {
        initialized = true;
        if (IsClickable)
        {
            SetCollider();
        }
        else
        {
            colliders = GetComponents<BoxCollider>();
            foreach (var collider in colliders)
                collider.enabled = false;
            ActivationQueue.Remove(this);
        }
    }

    /// <summary>
    /// Форсирует создание коллайдера при их отключенной генерации. Обычно используем для фиксации построек среди зажёванных недовсех проинициализированных обьектов
    /// </summary>
    public void RequestColliders()
    {
        if (collider == null)
            SetCollider();
    }

    /// <summary>
    /// Sized from the unrounded data.MapSize, unlike BoundingBoxCeiled, with the same sink below
    /// ground.
    /// </summary>
    private void SetCollider()
    {
        if (collider == null)
            collider = gameObject.AddComponent<BoxCollider>();
        collider.isTrigger = true;
        var mapSize = data.MapSize;
        collider.center = Vector3.up * ((-ColliderSinkHeight + mapSize.y) * 0.5f);
        collider.size = mapSize + Vector3.up * ColliderSinkHeight;

        colliders = GetComponents<BoxCollider>();
        foreach (var collider in colliders)
            collider.enabled = IsClickable;

        // Leaving the queue here lets both RequestColliders and the lazy getter pre-empt ActQueue
        // without double processing.
        ActivationQueue.Remove(this);

        var builder = data.Entity as EntityBuilder;
        var category = builder != null ? builder.Entity.Category : data.Entity.EntityData.Category;
        if (category != EntityCategory.Fence) ApplyToMap(false);
    }

    protected virtual void OnEnable()//только at start or after dynamic new instance created
    {
        objectList.Add(this);
    }
    /// <summary>
    /// Для дробления скрипта на составные части
    /// </summary>
    /// <param name="_forceClear"></param>
    public void ApplyToMap(bool _forceClear = false)
    {
        Map.ApplyNavArea(BoundingBox, this, false, _forceClear);
    }

    /// <summary>
    /// Releases this object's claims on shared grid nodes: drops it from each safety node's zones
    /// and resets penalty and owner on its occupied nodes.
    /// </summary>
    protected virtual void OnDisable()//Only on Destroy or manual disabling
    {
        objectList.Remove(this);
        //clear safety data
        if (SafetyNodes != null)
            foreach (var node in SafetyNodes)
            {
                if (node == null) continue;
                if (node.SafetyZones == null) continue;
                node.SafetyZones.Remove(this);
            }

        if (Nodes != null)
            foreach (GraphNode node in Nodes)
            {
                node.Penalty = 0;
                node.mapObject = null;
            }

        ActivationQueue.Remove(this);
    }

    protected virtual void OnDestroy()
    {
        
    }

    public virtual void OnTap()
    {
        if (data != null)
            data.OnObjectSelect();
    }

    /// <summary>
    /// Non-draggable objects ignore long presses entirely; the static handler's return value is not
    /// used.
    /// </summary>
    protected virtual void OnLongPress()
    {
        if (!Draggable)
            return;
        if (onMapObjectLongPress != null)
            onMapObjectLongPress(this);
        Select();
    }
    #endregion

    #region Selection

    public void StartDrag(Action _onDragConfirm = null, Action _onDragCancel = null)
    {
        Map.instance.StartDrag(this, _onDragConfirm, _onDragCancel);
    }

    /// <summary>
    /// Plays the pump, hides both highlight overlays and runs the lift tween forward, creating it
    /// on first use.
    /// </summary>
    public virtual void Select()
    {
        Pump();
        SelectionHighlight.instance.Hide();
        RoadHighlight.instance.Hide();
        SetupSelectionTweener();
        tweener.PlayForward();
    }

    /// <summary>
    /// Reversing the tweener leads to its completion callback, which pumps the data and destroys
    /// the tweener.
    /// </summary>
    public virtual void Deselect()
    {
        SelectionHighlight.instance.Hide();
        if (tweener)
            tweener.PlayReverse();
    }

    /// <summary>
    /// Occupied nodes are drawn as filled green tiles, bonus nodes as yellow outlines, safety nodes
    /// as red outlines.
    /// </summary>
    public void OnDrawGizmos()
    {
        if (data == null)
            return;
        Color clr = Color.green;
        clr.a = 0.5f;
        Gizmos.color = clr;
        foreach (GraphNode n in Nodes)
        {
            Vector3 pos = (Vector3)n.position;
            Gizmos.DrawCube(pos, new Vector3(1, 0.05f, 1));
        }

        clr = Color.yellow;
        clr.a = 0.5f;
        Gizmos.color = clr;
        foreach (GraphNode n in BonusNodes)
        {
            Vector3 pos = (Vector3)n.position;
            Gizmos.DrawWireCube(pos, new Vector3(1, 0.05f, 1));
        }

        clr = Color.red;
        clr.a = 0.5f;
        Gizmos.color = clr;
        foreach (GraphNode n in SafetyNodes)
        {
            Vector3 pos = (Vector3)n.position;
            Gizmos.DrawWireCube(pos, new Vector3(1, 0.05f, 1));
        }
    }

    public void OnDrawGizmosSelected()
    {
        if (data == null)
            return;

        // Strips the below-ground sink so the green box spans only ground to top; the white
        // rectangle marks the footprint at its base.
        Vector3 size = BoundingBox.size - Vector3.up * ColliderSinkHeight;
        Vector3 position = BoundingBox.center + (Vector3.up * ColliderSinkHeight * 0.5f);
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(position, size);
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(position - new Vector3(0f, size.y * 0.5f, 0f), new Vector3(BoundingBox.size.x, 0, BoundingBox.size.z));
    }

    Vector3 baseScale;


    /// <summary>
    /// A 0.3 s squash-and-stretch; without a ScalingRoot it tweens the whole object from unit
    /// scale, and with one it starts from the scale recorded in Awake.
    /// </summary>
    public void Pump()
    {
        if (ScalingRoot == null)
            TweenScaleMulti.Begin(gameObject, 0.3f, Vector3.one, new Vector3[] {
            Vector3.one,
            new Vector3(1.1f, 0.8f, 1.1f),
            new Vector3(0.95f, 1.1f, 0.95f),
            Vector3.one
        });
        else TweenScaleMulti.Begin(ScalingRoot, 0.3f, baseScale, new Vector3[] {
            Vector3.one,
            new Vector3(1.1f, 0.8f, 1f),
            new Vector3(0.95f, 1.1f, 1f),
            Vector3.one
        });
    }

    public void StartDisney(GameObject obj)
    {
        // Always starts from this object's baseScale, whatever obj is passed.
        TweenScaleDisney.Begin(obj ,2, baseScale, new Vector3[] {
            Vector3.one,
            new Vector3(1.05f, 0.95f, 1.05f),
            new Vector3(0.95f, 1.05f, 0.95f),
            Vector3.one
        });
    }

    public void StopDisney(GameObject obj)
    {
        TweenScaleDisney.Stop(obj);
    }

    public void StartDisney()
    {
        if (ScalingRoot == null)
            TweenScaleDisney.Begin(gameObject, 2, Vector3.one, new Vector3[] {
            Vector3.one,
            new Vector3(1.05f, 0.95f, 1.05f),
            new Vector3(0.95f, 1.05f, 0.95f),
            Vector3.one
        });
        else TweenScaleDisney.Begin(ScalingRoot, 2, baseScale, new Vector3[] {
            Vector3.one,
            new Vector3(1.05f, 0.95f, 1.05f),
            new Vector3(0.95f, 1.05f, 0.95f),
            Vector3.one
        });
    }

    public void StopDisney()
    {
        TweenScaleDisney.Stop(ScalingRoot ?? gameObject);
    }

    FloatLinearTweener tweener;
    /// <summary>
    /// Created only once; the configuration applies only when there is a child, whose first child
    /// is the one moved.
    /// </summary>
    void SetupSelectionTweener()
    {
        if (tweener) return;
        tweener = gameObject.AddComponent<FloatLinearTweener>();
        if (transform.childCount > 0)
        {
            var sprites = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
            Transform t = transform.GetChild(0);
            Vector3 startPos = t.localPosition;
            Vector3 raisedPos = startPos + Vector3.up;
            tweener.Set(1f, 1f, 0.6f, 2.5f, 2.5f, value => {
                if (sprites.First(null) == null) return;

                for (int i = 0; i < sprites.Length; i++)
                {
                    var col = sprites[i].color;
                    col.a = value;
                    sprites[i].color = col;
                }
                // Value 1 keeps the child at its start position; the squared value moves it faster
                // near the low end, e.g. 0.5 gives 0.25, which leaves it three quarters of the way
                // to one unit higher.
                t.localPosition = Vector3.Lerp(raisedPos, startPos, value*value);
            }, a => {
                // Only a finished reverse run, i.e. a deselect, removes the tweener, so the next
                // Select builds a fresh one.
                if (!tweener.direction)
                {
                    data.Pump();
                    Destroy(tweener);
                }
            });
        }
    }

    #endregion
}
