/*
 * Keeps a UI element positioned over one or more targets on each LateUpdate. Set clears the list
 * and adds a first target, and Add appends more. Each TargetElement records whether its target is
 * a canvas RectTransform or a world object and converts its offset to match. With several targets,
 * the fractional CurrentTarget blends between two neighbouring positions using the left target's
 * easing, and subclasses react through OnUpdate. Show and Hide run the subclass hooks, then either
 * replay the fade-in or despawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatingElement : SpawnableUI
{
	protected class TargetElement
	{
		public Transform Target;

		public Vector3 Offset;

		public UISpace Space;

		public Easing.EaseFunction Tweener;

		public TargetElement(Transform _target, Vector3 _offset, Easing.EaseFunction _tweener = null)
		{
			this.Target = _target;
			this.Offset = _offset;
			this.Space = ((_target as RectTransform) != null) ? UISpace.CanvasSpace : UISpace.WorldSpace;
			this.Tweener = (_tweener ?? new Easing.EaseFunction(Easing.linear));
			// For canvas targets the offset is read as a fraction of the target's half-size,
			// measured from its centre: size (100,40), pivot (0,0) and offset (1,0) give
			// (50,20)+(50,0) = (100,20), the right edge at mid height.
			if (this.Space == UISpace.CanvasSpace)
			{
				RectTransform rectTransform = this.Target as RectTransform;
				Vector3 size = rectTransform.sizeDelta;
				this.Offset = Vector3.Scale(size, -rectTransform.pivot + Vector2.one * 0.5f) + Vector3.Scale(this.Offset, size) * 0.5f;
			}
		}

		public float Ease(float _left, float _right, float _value)
		{
			return this.Tweener(_left, _right, _value);
		}

		public Vector2 Ease(Vector2 _left, Vector2 _right, float _value)
		{
			return new Vector2(this.Tweener(_left.x, _right.x, _value), this.Tweener(_left.y, _right.y, _value));
		}

		public Vector3 Ease(Vector3 _left, Vector3 _right, float _value)
		{
			return new Vector3(this.Tweener(_left.x, _right.x, _value), this.Tweener(_left.y, _right.y, _value), this.Tweener(_left.z, _right.z, _value));
		}

		public Vector2 GetPosition(RectTransform _uiTarget)
		{
			if (this.Target == null)
			{
				return Vector2.zero;
			}
			return FloatingElement.GetPosition(this.Target.position, this.Offset, _uiTarget, this.Space);
		}
	}

	protected TweenAlpha alphaTweener;

	protected RectTransform rectTransform;

	protected RectTransform canvasRectT;

	private float currentTarget;

	protected List<TargetElement> Targets = new List<TargetElement>();

	[NonSerialized]
	public bool IsActive = true;

	[NonSerialized]
	public bool IsVisible = true;

	/// <summary>
	/// Space, Target and Offset read the first target, so at least one must have been added through
	/// Set or Add.
	/// </summary>
	public UISpace Space
	{
		get
		{
			return this.GetTarget(0).Space;
		}
	}

	public Transform Target
	{
		get
		{
			return this.GetTarget(0).Target;
		}
	}

	public Vector3 Offset
	{
		get
		{
			return this.GetTarget(0).Offset;
		}
	}

	protected float CurrentTarget
	{
		get
		{
			return this.currentTarget;
		}
		set
		{
			// Held within the valid target range, so 0 is the first target and Count-1 the last.
			this.currentTarget = Mathf.Clamp(value, 0f, this.Targets.Count - 1);
		}
	}

	/// <summary>
	/// Canvas positions are projected with HUD.Camera and the offset is added afterwards in local
	/// units. World positions get the offset in world units before Camera.main projects them.
	/// Either way the result is local to _uiTarget.
	/// </summary>
	public static Vector2 GetPosition(Vector3 _position, Vector3 _offset, RectTransform _uiTarget, UISpace _space = UISpace.WorldSpace)
	{
		if (_space == UISpace.CanvasSpace)
		{
			Vector2 canvasPoint = RectTransformUtility.WorldToScreenPoint(HUD.Camera, _position);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_uiTarget, canvasPoint, HUD.Camera, out canvasPoint);
			return canvasPoint + (Vector2)_offset;
		}
		Vector2 point = RectTransformUtility.WorldToScreenPoint(Camera.main, _position + _offset);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_uiTarget, point, HUD.Camera, out point);
		return point;
	}

	protected virtual void Awake()
	{
		this.alphaTweener = base.GetComponent<TweenAlpha>();
		this.alphaTweener.duration = 0.2f;
		this.rectTransform = (base.transform as RectTransform);
	}

	private void OnTransformParentChanged()
	{
		if (base.transform.parent)
		{
			this.canvasRectT = base.transform.parent.GetComponent<RectTransform>();
		}
	}

	protected virtual void OnEnable()
	{
		// Each enable restarts the fade-in from the beginning.
		this.alphaTweener.ResetToBeginning();
		this.alphaTweener.PlayForward();
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void OnShow()
	{
	}

	protected virtual void OnHide()
	{
	}

	public void Show()
	{
		this.OnShow();
		this.alphaTweener.PlayForward();
		this.alphaTweener.onFinished = null;
	}

	public void Hide()
	{
		this.OnHide();
		this.Despawn();
	}

	protected TargetElement GetTarget(int _index)
	{
		if (this.Targets.Count == 0)
		{
			return null;
		}
		_index = Mathf.Clamp(_index, 0, this.Targets.Count - 1);
		return this.Targets[_index];
	}

	public virtual void Set(Transform _target, Vector3 _offset, Easing.EaseFunction _tweener = null)
	{
		// Reads the parent's RectTransform, so the element must already sit under the canvas rect.
		this.canvasRectT = base.transform.parent.GetComponent<RectTransform>();
		this.Targets.Clear();
		this.Add(_target, _offset, _tweener);
	}

	public virtual void Add(Transform _target, Vector3 _offset, Easing.EaseFunction _tweener = null)
	{
		this.Targets.Add(new TargetElement(_target, _offset, _tweener));
	}

	protected virtual void OnUpdate(TargetElement _left, TargetElement _right, float _mix)
	{
	}

	private void LateUpdate()
	{
		if (this.Targets.Count == 0)
		{
			return;
		}
		Vector2 anchoredPosition;
		if (this.Targets.Count > 1)
		{
			// Example: CurrentTarget 1.25 blends target 1 toward target 2 by 0.25. At the last
			// index GetTarget clamps, so both sides are the same target.
			int index = Mathf.FloorToInt(this.CurrentTarget);
			TargetElement left = this.GetTarget(index);
			TargetElement right = this.GetTarget(index + 1);
			float mix = this.CurrentTarget - index;
			anchoredPosition = left.Ease(left.GetPosition(this.canvasRectT), right.GetPosition(this.canvasRectT), mix);
			this.OnUpdate(left, right, mix);
		}
		else
		{
			TargetElement target = this.GetTarget(0);
			anchoredPosition = target.GetPosition(this.canvasRectT);
			this.OnUpdate(target, target, 0f);
		}
		this.rectTransform.anchoredPosition = anchoredPosition;
	}
}
