/*
 * Global list of animation states, looked up by their own Index field rather than by list
 * position; the indexer returns the first match, or null when none matches.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities.Items;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	public class ComponentAnimatorSettings : ComponentSettingsBase
	{
		[SettingCategoryGlobal]
		public List<AnimState> States = new List<AnimState>();

		public AnimState? this[byte _index]
		{
			get
			{
				var i = States.FindIndex(t => t.Index == _index);
				if (i < 0) { return null; }

				return States[i];
			}
		}
	}
}
