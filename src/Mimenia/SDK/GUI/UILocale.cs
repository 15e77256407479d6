/*
 * Keeps a UI Text showing its tag's translation from Language.Get. It rewrites the text on enable,
 * on Localize or UpdateData, and on each language change from the LanguageReciever base; the Text
 * is found on this object or as its first child Text, and is cached.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using UnityEngine.UI;

namespace Mimenia.SDK.GUI
{
	public class UILocale : LanguageReciever
	{
		[SerializeField]
		private string _tag;

		public string LocaleTag { get { return _tag; } }

		[SerializeField]
		private object[] data;
		private Text _text;

		public override void ChangedLanguage(LanguageCode language)
		{
			reWrite();
		}

		void reWrite()
		{
			if(string.IsNullOrEmpty(_tag))return;

			if(_text == null) {
					_text = GetComponent<Text>();
				}
				if(_text == null) {
					Text[] _txts = GetComponentsInChildren<Text>();
					if (_txts != null && _txts.Length>0) {
						_text = _txts[0];
					}
				}
			
			if (_text != null) {
				// Calling Localize or UpdateData with no extra arguments stores an empty array,
				// not null, so the translation still goes through string.Format.
				if(data != null)
					_text.text = string.Format(Language.Get(_tag), data);
				else
					_text.text = Language.Get(_tag);
			}
		}

		public void Localize (string pTag, params object[] data) 
		{
			_tag = pTag;
			this.data = data;
			reWrite();
		}

		public void UpdateData(params object[] data)
		{
			this.data = data;
			reWrite();
		}

		protected override void OnEnable ()
		{
			base.OnEnable ();
			reWrite();
		}
	}
}
