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
			if (this.Space == UISpace.CanvasSpace)
			{
				RectTransform rectTransform = this.Target as RectTransform;
				Vector3 b = rectTransform.sizeDelta;
				this.Offset = Vector3.Scale(b, -rectTransform.pivot + Vector2.one * 0.5f) + Vector3.Scale(this.Offset, b) * 0.5f;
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
			this.currentTarget = Mathf.Clamp(value, 0f, (float)(this.Targets.Count - 1));
		}
	}

	public static Vector2 GetPosition(Vector3 _position, Vector3 _offset, RectTransform _uiTarget, UISpace _space = UISpace.WorldSpace)
	{
		if (_space == UISpace.CanvasSpace)
		{
			Vector2 vector = RectTransformUtility.WorldToScreenPoint(HUD.Camera, _position);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_uiTarget, vector, HUD.Camera, out vector);
			return vector + (Vector2)_offset;
		}
		Vector2 vector2 = RectTransformUtility.WorldToScreenPoint(Camera.main, _position + _offset);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(_uiTarget, vector2, HUD.Camera, out vector2);
		return vector2;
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
			int num = Mathf.FloorToInt(this.CurrentTarget);
			TargetElement target = this.GetTarget(num);
			TargetElement target2 = this.GetTarget(num + 1);
			float num2 = this.CurrentTarget - (float)num;
			anchoredPosition = target.Ease(target.GetPosition(this.canvasRectT), target2.GetPosition(this.canvasRectT), num2);
			this.OnUpdate(target, target2, num2);
		}
		else
		{
			TargetElement target3 = this.GetTarget(0);
			anchoredPosition = target3.GetPosition(this.canvasRectT);
			this.OnUpdate(target3, target3, 0f);
		}
		this.rectTransform.anchoredPosition = anchoredPosition;
	}
}
