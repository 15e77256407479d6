/*
 * Filter over quest generator entries, serialized through FilterQuestLocalData. GetInstances and
 * GetContent each walk the generator database and build arrays of equal length, so index i of the
 * instances matches label i of the GUI content. Each label takes the entry's name and icon
 * texture.
 */
using Mimenia.SDK.Entities;
using UnityEngine;

public class FilterQuest : FilterSerialized<GeneratorData, FilterQuestLocalData>
{
	public override string GetFilterName() { return "By Generator Field"; }
	public override string GetFilterDescription() { return "Allows to filter by any field of Generator database entry"; }

	protected GeneratorData[] GetInstances()
	{
		var result = new GeneratorData[GeneratorDatabase.instance.entries.Count];
		for (int i = GeneratorDatabase.instance.entries.Count - 1; i >= 0; i--)
		{
			result[i] = (GeneratorData)GeneratorDatabase.instance.entries[i];
		}
		return result;
	}

	protected GUIContent[] GetContent()
	{
		var result = new GUIContent[GeneratorDatabase.instance.entries.Count];
		for (int i = GeneratorDatabase.instance.entries.Count - 1; i >= 0; i--)
		{
			var entry = GeneratorDatabase.instance.entries[i];
			result[i] = new GUIContent(entry.name, entry.icon.texture);
		}
		return result;
	}

}
