/*
 * Holds a localisation tag that converts both ways with string: reading Text, calling ToString or
 * converting to string looks the tag up through Language.Get, while assigning Text or a string
 * stores it as the tag.
 */
using UnityEngine;

[System.Serializable]
public class StringLocale {
	[SerializeField]
	private string tag;

	public StringLocale(string _tag)
	{
		tag = _tag;
	}

	public string Tag
	{
		get { return tag; }
		set { tag = value; }
	}

	public string Text
	{
		get{ return tag == null ? null : Language.Get(tag); } 
		set { tag = value; }
	}

	public override string ToString ()
	{
		return Text;
	}

	public static implicit operator string (StringLocale _text)
	{
		return _text == null ? null : _text.Text;
	}

	public static implicit operator StringLocale (string _text)
	{
		return new StringLocale(_text);
	}
}

public static class _StringLocale
{
	public static bool IsAssigned(this StringLocale _str)
	{
		return _str != null && !string.IsNullOrEmpty(_str.Tag);
	}
}
