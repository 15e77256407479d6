/*
 * Manages one shared backdrop image that is placed under a window or menu, fades in and out
 * through an NGUI TweenAlpha, and closes all windows when tapped. When no instance is registered
 * yet, the static Show, ShowTransparent and Close calls look for one among the GUIManager's
 * children, inactive ones included, and do nothing if there is none. Close fades out and disables
 * the image only when the fade ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	[RequireComponent(typeof(Image))]
	public class WindowBackground : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// The dark colour is black at 0.4 alpha; the clear one keeps the backdrop invisible while
		/// its image stays enabled.
		/// </summary>
		private static readonly Color shadow = new Color(0, 0, 0, 0.4f);
		private static readonly Color transparent = new Color(0, 0, 0, 0);

		public static WindowBackground Instance { get; private set; }

		private Image backImage;
		private TweenAlpha alphaTweener;

	public event MapClickHandler MapClick;
	public delegate void MapClickHandler(Vector2 worldPoint);

		private void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
				backImage = GetComponent <Image>();
			}
			
			alphaTweener = GetComponent<TweenAlpha>();
			alphaTweener.duration = 0.2f;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// Outside road editing a tap closes every window and fades the backdrop out; during
			// road editing the tap's screen position goes to MapClick handlers instead.
			if(UIRoadEditInterface.Instance == null || !UIRoadEditInterface.Instance.isActiveAndEnabled) { 
				GUIManager.Instance.CloseAllWindows(false);
				Close();
			}
			else {
				MapClick(eventData.position);
			}
		}

		public void Show(RectTransform windowTransform, bool black)
		{

			// The tween is reset only when the backdrop was inactive, so an already visible one
			// fades forward from its current alpha.
			if (!gameObject.activeInHierarchy) {
				gameObject.SetActive(true);
				alphaTweener.ResetToBeginning();
			}

			backImage.enabled = true;
			backImage.color = black ? shadow : transparent;


			// Clearing onFinished cancels a pending Close callback, so a Show during a fade-out
			// leaves the image enabled.
			alphaTweener.onFinished = null;
			alphaTweener.PlayForward();
			
			Instance.transform.SetParent(windowTransform.parent);
			// Taking the window's index minus one leaves the backdrop earlier among the siblings
			// than the window, so it draws beneath it.
			Instance.transform.SetSiblingIndex(windowTransform.GetSiblingIndex() - 1);
		}
		
		public static void Show(bool show, WindowBase window)
		{
			if (!show)
			{
				Close();
				return;
			}
			if(Instance == null) {
				var backs = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
				if(backs != null && backs.Length > 0) {
					Instance = backs[0];
					Instance.backImage = Instance.gameObject.GetComponent<Image>();
				} else return;
			}

			RectTransform r = window.transform as RectTransform;

			Instance.Show(r, true);
		}

		public static void ShowTransparent(WindowBase window)
		{
			if(Instance == null) {
				var backs = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
				if(backs != null && backs.Length > 0) {
					Instance = backs[0];
					Instance.backImage = Instance.gameObject.GetComponent<Image>();
				} else return;
			}
			
			RectTransform r = window.transform as RectTransform;
			Instance.Show(r, false);
		}

		/// <summary>
		/// Menus always get the clear colour.
		/// </summary>
		public static void Show(bool show, MenuBase menu)
		{
			if (!show)
			{
				Close();
				return;
			}
			if(Instance == null) {
				var backs = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
				if(backs != null && backs.Length > 0) {
					Instance = backs[0];
					Instance.backImage = Instance.gameObject.GetComponent<Image>();
				} else return;
			}
			
			RectTransform r = menu.transform as RectTransform;
			Instance.Show(r, false);
		}

		public static void Close()
		{
			if(Instance == null) {
				var backs = GUIManager.Instance.gameObject.GetComponentsInChildren<WindowBackground>(true);
				if(backs != null && backs.Length > 0) {
					Instance = backs[0];
					Instance.backImage = Instance.gameObject.GetComponent<Image>();
					Instance.alphaTweener = Instance.gameObject.GetComponent<TweenAlpha>();
				} else return;
			}

			Instance.alphaTweener.onFinished = new List<EventDelegate> { new EventDelegate (delegate {
				Instance.backImage.enabled = false;
				Instance.backImage.color = transparent;
			})};
			Instance.alphaTweener.PlayReverse();

		}
	}

	public static class _WindowssHelper {
		public static bool IsManualCloseOnly (this WindowBase.WindowSettings _settings)
		{
			// Each check masks one flag; several flags may be set together.
			return (_settings & WindowBase.WindowSettings.ManualCloseOnly) > 0;
		}
		public static bool IsNoCloseallOnOpen (this WindowBase.WindowSettings _settings)
		{
			return (_settings & WindowBase.WindowSettings.NoCloseallOnOpen) > 0;
		}
		public static bool IsHideDarkBack (this WindowBase.WindowSettings _settings)
		{
			return (_settings & WindowBase.WindowSettings.HideDarkBack) > 0;
		}
		public static bool IsTransparentBack (this WindowBase.WindowSettings _settings)
		{
			return (_settings & WindowBase.WindowSettings.TransparentBack) > 0;
		}
	}
}
