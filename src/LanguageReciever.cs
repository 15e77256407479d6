using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component whose text follows the current language: it is told of every switch while enabled.
/// </summary>
public abstract class LanguageReciever : MonoBehaviour
{
	internal static readonly List<LanguageReciever> Enabled = new List<LanguageReciever>();

	public abstract void ChangedLanguage(LanguageCode language);

	protected virtual void OnEnable()
	{
		Enabled.Add(this);
	}

	protected virtual void OnDisable()
	{
		Enabled.Remove(this);
	}
}
