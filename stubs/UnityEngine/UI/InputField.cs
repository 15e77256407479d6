// Stand-in of the Unity engine: UnityEngine.UI.InputField. A click focuses it and selects its text; while focused,
// the keys the host presses type into it (letters, digits, space; backspace deletes), the first replacing the
// selection, and Return or Escape ends the editing. The text is not drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		[SerializeField]
		private string m_Text = string.Empty;

		private static InputField s_Focused;
		private bool m_AllSelected;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public bool isFocused => s_Focused == this;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!IsInteractable())
				return;
			s_Focused = this;
			m_AllSelected = true;
		}

		private void Update()
		{
			if (!isFocused)
				return;
			foreach (KeyCode key in Input.s_KeysDown)
			{
				if (key == KeyCode.Return || key == KeyCode.Escape)
				{
					s_Focused = null;
					return;
				}
				char typed = key == KeyCode.Space ? ' ' : key >= KeyCode.A && key <= KeyCode.Z || key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 ? (char)key : '\0';
				if (typed == '\0' && key != KeyCode.Backspace)
					continue;
				if (m_AllSelected)
					m_Text = string.Empty;
				else if (typed == '\0' && m_Text.Length > 0)
					m_Text = m_Text.Substring(0, m_Text.Length - 1);
				m_AllSelected = false;
				if (typed != '\0')
					m_Text += typed;
			}
		}

		private void OnDisable()
		{
			if (isFocused)
				s_Focused = null;
		}
	}
}
