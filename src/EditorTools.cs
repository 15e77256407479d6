using UnityEngine;

/// <summary>
/// Editor asset helpers; nothing to do outside the editor.
/// </summary>
public static class EditorTools
{
	public static void AddObjectToAsset(Object _object, Object _asset)
	{
	}
}
