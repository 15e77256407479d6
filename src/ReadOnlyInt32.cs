using UnityEngine;

/// <summary>
/// Shows an int field read-only in the inspector under the given label.
/// </summary>
public class ReadOnlyInt32 : PropertyAttribute
{
	public readonly string Label;

	public ReadOnlyInt32(string _label)
	{
		Label = _label;
	}
}
