/*
 * Hands out increasing ids: the first call returns START_ID, 10 by default, and later calls return
 * 11, 12 and so on.
 */
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	public class ComponentEntityIdSettings : ComponentSettingsBase
	{
		public int maxId;

		public short START_ID = 10;

		public int GetNextId()
		{
			if (maxId < START_ID) { maxId = START_ID; }
			else { maxId++; }

			return maxId;
		}
	}
}
