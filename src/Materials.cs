using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared materials, made once per type from the shader of that name.
/// </summary>
public static class Materials
{
	private static readonly Dictionary<MaterialType, Material> materials = new Dictionary<MaterialType, Material>();

	public static Material Get(MaterialType _type)
	{
		Material material;
		if (!materials.TryGetValue(_type, out material))
		{
			material = new Material(Shader.Find(_type == MaterialType.Sprite ? "Sprites/Default" : "UI/" + _type));
			material.name = _type.ToString();
			materials[_type] = material;
		}
		return material;
	}
}
