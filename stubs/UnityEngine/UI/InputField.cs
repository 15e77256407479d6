// Stand-in of the Unity engine: UnityEngine.UI.InputField (the text is kept; no typing is read).
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[SerializeField]
		private string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}
}
