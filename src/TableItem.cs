/*
 * One cell of an item table, showing a sprite and recording which production entry it displays.
 * Set chooses the sprite, hides the cell when there is none, and scales it to a fixed size.
 * IsClickable adds or removes a trigger collider sized to match that scale. In play mode a long
 * press on the cell is redirected to its owning table, and TryClaim hands an EntityDrop to the
 * owner's data for collection.
 */
using UnityEngine;
using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class TableItem : MonoBehaviour
{
	public static event Action<TableItem> OnClick;

	/// <summary>
	/// Сслыка на Owner.
	/// </summary>
	public ItemTableController Owner;
	[SerializeField][HideInInspector] private bool isClickable;
	/// <summary>
	/// Содержимое в ячейке.
	/// </summary>
    public EntityProduction Drop;
	[HideInInspector][SerializeField] private SpriteRenderer sprite;
	private BoxCollider collider;
    [HideInInspector][SerializeField] private bool autoScale = true;

    /// <summary>
    /// With auto scale, the larger sprite side is mapped to targetSize at targetScale; for example,
    /// a side of 256 gives 0.4 * 128 / 256 = 0.2.
    /// </summary>
    private const float targetScale = 0.4f;
    private const float targetSize = 128f;
	#region Public fields
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="TableItem"/> is clickable.
	/// </summary>
	/// <value><c>true</c> if is clickable; otherwise, <c>false</c>.</value>
	public bool IsClickable
	{
		get
		{
			return isClickable;
		}
		set
		{
			isClickable = value;
			// Clickable cells get a trigger BoxCollider, sized by applying the current sprite
			// again; switching clicking off removes the collider at once with DestroyImmediate,
			// which also works in edit mode.
			collider = GetComponent<BoxCollider>();
			if (isClickable)
			{
				if (collider == null)
				{
					collider = gameObject.AddComponent<BoxCollider>();
				}
				collider.isTrigger = true;
				if (sprite != null)
				{
					Set(sprite.sprite, false);
				}
			}
			else if (collider != null)
			{
				DestroyImmediate(collider);
				collider = null;
			}
		}
	}
    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="TableItem"/> automatic scale.
    /// </summary>
    /// <value><c>true</c> if automatic scale; otherwise, <c>false</c>.</value>
    public bool AutoScale
    {
        get
        {
            return autoScale;
        }
        set
        {
            autoScale = value;
            if (sprite != null)
            {
                Set(sprite.sprite, false);
            }
        }
    }
	#endregion

	private void Awake()
	{
		collider = GetComponent<BoxCollider>();
	}
	private void OnEnable()
	{
		// Subscribes only in play mode; OnDisable skips removal when GameCamera.instance is gone.
		if (Application.isPlaying)
            GameCamera.OnClickEntity += ClickTarget;
	}
	private void OnDisable()
	{
        if (Application.isPlaying && GameCamera.instance != null)
            GameCamera.OnClickEntity -= ClickTarget;
	}

    private Transform ClickTarget(Transform _target, bool _isLongPress)
	{
		// A long press on this cell is redirected to the owning table; short presses keep their
		// target.
		if (!_isLongPress) return _target;

		return (_target == transform ? Owner.transform : _target);
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		// Clears the content and hides the cell, and fetches the SpriteRenderer reference again.
		Drop = null;
		sprite = GetComponent<SpriteRenderer>();
		gameObject.SetActive(false);
	}
	public void Set(EntityDrop _drop)
    {
        Set(_drop, _drop.AsItem != null ? _drop.AsItem.icon : null);
    }
    public void Set(EntityDrop _drop, Sprite _sprite)
    {
        Set(_sprite);
        Drop = _drop;
    }
	public void Set(Sprite _sprite, bool _resetDrop = true)
	{
        if (_resetDrop) Drop = null;
        gameObject.SetActive(_sprite != null);
		if (_sprite == null) return;
		// A null sprite hides the cell. When clearing, the same sprite as before skips the
		// rescale.
		if (_resetDrop && this.sprite.sprite == _sprite) return;
		this.sprite.sprite = _sprite;
        float localScale;
        if (autoScale)
        {
            Vector2 size = SpriteTools.Size(this.sprite.sprite);
            float _maxSize = Mathf.Max(size.x, size.y);
            localScale = targetScale * (targetSize / _maxSize);
            transform.localScale = new Vector3(localScale, localScale, localScale);
        }
        else
        {
            localScale = transform.localScale.x;
        }
		if (isClickable && autoScale)
		{
			// The collider is half a unit divided by the scale, so once scaled it measures 0.5
			// across and 1 deep, centered half a unit toward negative z. Example: scale 0.2 gives
			// a local size of 2.5. This sizing runs only with auto scale.
			float _unit_localScale = (1f / 2f) / localScale;
			collider.size = new Vector3(_unit_localScale, _unit_localScale, _unit_localScale * 2);
			collider.center = new Vector3(0f, 0f, -_unit_localScale);
		}
	}
    private void OnTap()
    {
        OnClick.Execute(this);
    }

    public bool TryClaim()
    {
        // Only EntityDrop contents on the current player's table can be claimed.
        EntityDrop _drop = Drop as EntityDrop;
        if (_drop == null) return false;
        Player player = this.Owner.View.Entity.Player;
        if (!player.IsCurrent()) return false;
        // Drop is cleared before ClaimDrop and restored if the claim returns false, so a failed
        // claim leaves the cell unchanged.
        Drop = null;
        if (Owner.Data.ClaimDrop(_drop, Owner.SplitDrop))
            return true;

        // Вернуть назад
        Drop = _drop;
        return false;
    }
}
