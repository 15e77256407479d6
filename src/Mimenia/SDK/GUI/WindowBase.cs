/*
 * Base of every window. A window is a child of the GUIManager and is shown by activating its
 * GameObject. Opening asks the CanOpen handlers first, closes the other windows unless the
 * settings say otherwise, and tells the GUIManager, which keeps the list of opened windows and the
 * backdrop. Closing asks TryClose unless forced, and deactivates the GameObject after the closing animation.
 */
using System;
using System.Collections;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
	public abstract class WindowBase : GUIElement<WindowBase>
	{
		/// <summary>
		/// Popup windows (the tutorial) stay out of the window list: they close no other window, get
		/// no backdrop, and are neither counted nor closed by the GUIManager's AnyWindowsOpened and
		/// CloseAllWindows.
		/// </summary>
		[Flags]
		public enum WindowSettings
		{
			None = 0,
			Popup = 1,
			ManualCloseOnly = 2,
			NoCloseallOnOpen = 4,
			HideDarkBack = 8,
			TransparentBack = 16
		}

		public WindowSettings Settings;

		[SerializeField]
		private float animationTime = 0.25f;

		public float AnimationTime
		{
			get { return animationTime; }
		}

		public bool IsOpened { get; private set; }

		public bool isLoading { get; protected set; }

		/// <summary>
		/// Every handler is asked; one false keeps the window closed.
		/// </summary>
		public event Func<bool> CanOpen;

		internal bool IsPopup
		{
			get { return (Settings & WindowSettings.Popup) > 0; }
		}

		protected virtual void Awake()
		{
		}

		public virtual void OnOpen()
		{
		}

		public virtual void OnClose()
		{
		}

		protected virtual bool TryClose()
		{
			return true;
		}

		/// <summary>
		/// True when the window is open afterwards; opening an opened window changes nothing.
		/// </summary>
		public bool Open()
		{
			if (IsOpened)
				return true;
			if (CanOpen != null)
				foreach (Func<bool> canOpen in CanOpen.GetInvocationList())
					if (!canOpen())
						return false;
			if (!IsPopup && !Settings.IsNoCloseallOnOpen())
				GUIManager.Instance.CloseAllWindows(false);
			IsOpened = true;
			gameObject.SetActive(true);
			GUIManager.Instance.WindowOpened(this);
			MarkOpened();
			OnOpen();
			return true;
		}

		public virtual bool Open(EntityBase _entity)
		{
			return Open();
		}

		public void Close()
		{
			Close(false);
		}

		/// <summary>
		/// Unless forced, TryClose may keep the window open. A window that was never opened is only
		/// deactivated; one opened again by its own closing handlers stays shown.
		/// </summary>
		public void Close(bool _forced)
		{
			if (!IsOpened)
			{
				gameObject.SetActive(false);
				return;
			}
			if (!_forced && !TryClose())
				return;
			IsOpened = false;
			GUIManager.Instance.WindowClosed(this);
			OnClose();
			MarkClosed();
			if (!IsOpened && isActiveAndEnabled && animationTime > 0f)
				StartCoroutine(Hide());
			else if (!IsOpened)
				gameObject.SetActive(false);
		}

		/// <summary>
		/// The window is hidden once its closing animation has played, so what it started while closing still runs.
		/// </summary>
		private IEnumerator Hide()
		{
			yield return new WaitForSeconds(animationTime);
			if (!IsOpened)
				gameObject.SetActive(false);
		}

		public static T Open<T>() where T : WindowBase
		{
			T window = GUIManager.Instance.GetWindow<T>();
			window.Open();
			return window;
		}

		public static T Open<T>(EntityBase _entity) where T : WindowBase
		{
			T window = GUIManager.Instance.GetWindow<T>();
			window.Open(_entity);
			return window;
		}

		public static void Close<T>() where T : WindowBase
		{
			GUIManager.Instance.GetWindow<T>().Close();
		}
	}
}
