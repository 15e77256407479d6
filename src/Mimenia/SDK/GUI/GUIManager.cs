/*
 * Root of the window tree. Windows are found among its children, inactive ones included, and
 * cached by the type asked for; the opened ones are kept in opening order. The backdrop is placed
 * under the last opened window that wants one and is faded out when none does.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Quests;
using UnityEngine;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	public class GUIManager : MonoBehaviour
	{
		public enum SpriteMode
		{
			Normal,
			Additive
		}

		public static GUIManager Instance { get; private set; }

		public static event Action<WindowBase> OnWindowOpened;
		public static event Action<WindowBase> OnWindowClosed;

		private readonly Dictionary<Type, WindowBase> windows = new Dictionary<Type, WindowBase>();
		private readonly List<WindowBase> opened = new List<WindowBase>();

		private void Awake()
		{
			Instance = this;
		}

		// The device's back key on the city: the exit screen, which shows a banner before the app quits.
		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && !AnyWindowsOpened())
				OpenWindow<BannerRouter.BannerRouterWindow>();
		}

		public T GetWindow<T>() where T : WindowBase
		{
			return (T)GetWindow(typeof(T));
		}

		/// <summary>
		/// A window of exactly this type, else the first one derived from it.
		/// </summary>
		public WindowBase GetWindow(Type _type)
		{
			WindowBase window;
			if (windows.TryGetValue(_type, out window) && window != null)
				return window;
			window = null;
			foreach (var child in GetComponentsInChildren<WindowBase>(true))
			{
				if (child.GetType() == _type)
				{
					window = child;
					break;
				}
				if (window == null && _type.IsInstanceOfType(child))
					window = child;
			}
			if (window != null)
				windows[_type] = window;
			return window;
		}

		public T OpenWindow<T>() where T : WindowBase
		{
			T window = GetWindow<T>();
			window.Open();
			return window;
		}

		public static bool IsWindowOpened<T>() where T : WindowBase
		{
			return Instance != null && Instance.opened.Exists(_window => _window is T);
		}

		public bool AnyWindowsOpened()
		{
			return opened.Exists(_window => !_window.IsPopup);
		}

		/// <summary>
		/// Unless forced, windows set to close manually stay open and TryClose is asked.
		/// </summary>
		public void CloseAllWindows(bool _force = false)
		{
			foreach (var window in opened.ToArray())
				if (!window.IsPopup && (_force || !window.Settings.IsManualCloseOnly()))
					window.Close(_force);
		}

		public void OnAreaSelect(Area _area)
		{
			UIExtendAreaInterface.Show(_area);
		}

		internal void WindowOpened(WindowBase _window)
		{
			opened.Add(_window);
			UpdateBackground();
			if (OnWindowOpened != null)
				OnWindowOpened(_window);
		}

		internal void WindowClosed(WindowBase _window)
		{
			opened.Remove(_window);
			UpdateBackground();
			if (OnWindowClosed != null)
				OnWindowClosed(_window);
		}

		private void UpdateBackground()
		{
			var top = opened.FindLast(_window => !_window.IsPopup && !_window.Settings.IsHideDarkBack());
			if (top == null)
				WindowBackground.Close();
			else if (top.Settings.IsTransparentBack())
				WindowBackground.ShowTransparent(top);
			else
				WindowBackground.Show(true, top);
		}

		public static void ToggleSpriteMode(Image[] _images, SpriteMode _mode)
		{
			foreach (var image in _images)
				image.material = _mode == SpriteMode.Additive ? Materials.Get(MaterialType.Additive) : null;
		}

		/// <summary>
		/// Fills one label and icon per reward and hides the slots left over.
		/// </summary>
		public static void SetupRewardList(Text[] _labels, Image[] _icons, QuestReward[] _rewards)
		{
			for (int i = 0; i < _labels.Length; i++)
			{
				bool used = _rewards != null && i < _rewards.Length;
				_labels[i].gameObject.SetActive(used);
				if (i < _icons.Length)
					_icons[i].gameObject.SetActive(used);
				if (!used)
					continue;
				_labels[i].text = _rewards[i].itemCount.ToString();
				if (i < _icons.Length)
					_icons[i].sprite = ItemDatabase.instance[_rewards[i].itemID].icon;
			}
		}
	}
}
