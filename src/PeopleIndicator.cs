using System.Collections;
using UnityEngine;

/// <summary>
/// The population counter; it can also flash its text in a colour.
/// </summary>
public class PeopleIndicator : ResourceIndicator
{
	private const float FlashTime = 1f;

	/// <summary>
	/// The text turns the colour at once and fades back to its own colour.
	/// </summary>
	public void StartTween(Color _color)
	{
		if (valueText == null || !gameObject.activeInHierarchy)
			return;
		StopAllCoroutines();
		StartCoroutine(Flash(_color, valueText.color));
	}

	private IEnumerator Flash(Color _from, Color _to)
	{
		for (float time = 0f; time < FlashTime; time += Time.deltaTime)
		{
			valueText.color = Color.Lerp(_from, _to, time / FlashTime);
			yield return null;
		}
		valueText.color = _to;
	}
}
