/*
 * Gives a UI element press feedback. Pointer down and up tween its scale from the rest scale
 * captured in Awake. When the element has an Image, its colour is also tweened while the sprite
 * draws in additive mode, and a release restores normal mode and white once the colour tween
 * finishes. A press also plays the optional audio clip.
 */
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EnhancedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
{
	[SerializeField]
	private Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);

	[SerializeField]
	private Color hoverColor;

	[SerializeField]
	private Vector3 pressed = new Vector3(0.9f, 0.9f, 0.9f);

	[SerializeField]
	private Color pressedColor;

	[SerializeField]
	private float duration = 0.1f;

	[SerializeField]
	private string audioClip;

	private Vector3 mScale;

	private TweenScale scaleTweener;

	private TweenColor colorTweener;

	private Image image;

	private Image[] images;

	public virtual void OnPointerDown(PointerEventData eventData)
	{
		this.OnPress(true, eventData);
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
		this.OnPress(false, eventData);
	}

	private void Awake()
	{
		this.scaleTweener = base.GetComponent<TweenScale>();
		this.image = base.GetComponent<Image>();
		// The rest scale; every target scale is this multiplied by hover or pressed.
		this.mScale = base.transform.localScale;
		if (!this.scaleTweener)
		{
			this.scaleTweener = base.gameObject.AddComponent<TweenScale>();
		}
		this.scaleTweener.duration = this.duration;
		if (!this.image)
		{
			return;
		}
		if (!this.colorTweener)
		{
			this.colorTweener = base.gameObject.AddComponent<TweenColor>();
		}
		this.colorTweener.duration = this.duration;
		this.images = new Image[]
		{
			base.GetComponent<Image>()
		};
	}

	private void OnDisable()
	{
		// Snaps back to the rest scale, so a button disabled mid-press does not reappear shrunk.
		if (this.scaleTweener)
		{
			this.scaleTweener.value = this.mScale;
			this.scaleTweener.enabled = false;
		}
	}

	private void OnPress(bool isPressed, PointerEventData eventData)
	{
		bool isHovered = eventData.hovered.Find((GameObject g) => g.Equals(base.gameObject)) != null;
		// A press scales by pressed; a release while the pointer still hovers scales by hover;
		// otherwise the button returns to rest.
		TweenScale.Begin(base.gameObject, this.duration, (!isPressed) ? ((!isHovered) ? this.mScale : Vector3.Scale(this.mScale, this.hover)) : Vector3.Scale(this.mScale, this.pressed)).method = UITweener.Method.EaseInOut;
		// White marks the resting state: the sprite is switched to additive and the colour set to
		// black before the colour tween starts.
		if (this.image && this.image.color == Color.white)
		{
			GUIManager.ToggleSpriteMode(this.images, GUIManager.SpriteMode.Additive);
			this.image.color = Color.black;
		}
		if (isPressed && !string.IsNullOrEmpty(this.audioClip))
		{
			AudioController.Play(this.audioClip);
		}
		if (this.image)
		{
			TweenColor.Begin(base.gameObject, this.duration, isPressed ? this.pressedColor : ((!isHovered) ? Color.black : this.hoverColor));
		}
		if (!this.colorTweener)
		{
			return;
		}
		// Clearing first stops callbacks from earlier presses from stacking; only a release queues
		// the restore to normal mode and white.
		this.colorTweener.onFinished.Clear();
		if (!isPressed)
		{
			this.colorTweener.onFinished.Add(new EventDelegate(delegate()
			{
				GUIManager.ToggleSpriteMode(this.images, GUIManager.SpriteMode.Normal);
				this.image.color = Color.white;
			}));
		}
	}

	public void OnHover(bool isOver, PointerEventData eventData)
	{
		if (eventData.pointerPress != null)
		{
			return;
		}
		TweenScale.Begin(base.gameObject, this.duration, (!isOver) ? this.mScale : Vector3.Scale(this.mScale, this.hover)).method = UITweener.Method.EaseInOut;
	}
}
