/*
 * Sits on each spawned entity GameObject, links it back to its EntityBase, and lazily provides the
 * transforms used for bubbles and child entities.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

[SelectionBase]
public class EntityView : MonoBehaviour, IEntityView
{
    [System.NonSerialized] public EntityBase Entity;
    [System.NonSerialized] public Transform  Transform;

    [System.NonSerialized] Transform bubbleNode;
    /// <summary>
    /// Looked up once through Bubbles.GetBubbleNode and cached; the lookup repeats if the cached
    /// transform was destroyed.
    /// </summary>
    public Transform BubbleNode
    {
        get
        {
            return bubbleNode != null
                ? bubbleNode
                : bubbleNode = Bubbles.GetBubbleNode(Transform);
        }
    }
    
    [System.NonSerialized] Transform childNode;
    /// <summary>
    /// Returns node with childs. This node will contain everything, that will be parent of this entity
    /// </summary>
    public Transform ChildNode
    {
        // Created on first access and cached; EntityBase.ViewObjectUpdateParent puts child
        // entities' views under this node.
        get
        {
            if (this.childNode == null)
            {
                var node = new GameObject("childs");
                this.childNode = node.transform;

                var own = this.Transform;
                this.childNode.SetParent(own, false);
                if (this.Transform.childCount > 0)
                {
                    this.childNode.SetParent(this.Transform.GetChild(0), true);
                }
            }
            return this.childNode;
        }
    }

    private IEntityView[] viewInterfaces;
    public IEntityView[] ViewInterfaces
    {
        // GetComponentsInChildren also returns components on this GameObject, including this
        // EntityView, so EntityBase.ViewObjectCreate calls Init on it too; the array is cached
        // after the first call.
        get { return viewInterfaces ?? (viewInterfaces = GetComponentsInChildren<IEntityView>()); }
    }

    protected virtual void Awake()
    {
        // Runs when the GameObject first becomes active, which EntityBase.ViewObjectCreate
        // triggers before it reads Transform.
        Transform = gameObject.transform;
    }

    protected virtual void Start()
    {
    }

    public virtual void Init(EntityBase _base, EntityData _data)
    {
    }
}
