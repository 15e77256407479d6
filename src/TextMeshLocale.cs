/*
 * Keeps a TextMesh showing its tag's translation, formatted with the stored arguments if any. It
 * rewrites the text on enable, on Localize or UpdateData, and on each language change from the
 * LanguageReciever base; the mesh comes from this object, else its first child mesh, and is
 * cached.
 */
using UnityEngine;

public class TextMeshLocale : LanguageReciever
{
	[SerializeField]
	private string _tag;

	public string LocaleTag { get { return _tag; } }

	[SerializeField]
	private object[] data;
	private TextMesh _text;

	public override void ChangedLanguage(LanguageCode language)
	{
		reWrite();
	}

	void reWrite()
	{
		// Without a tag the mesh keeps its current text.
		if(string.IsNullOrEmpty(_tag))return;

		if(_text == null) {
			_text = GetComponent<TextMesh>();
		}
		if(_text == null) {
			TextMesh[] _txts = GetComponentsInChildren<TextMesh>();
			if (_txts != null && _txts.Length>0) {
				_text = _txts[0];
			}
		}
		
		if (_text != null) {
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
