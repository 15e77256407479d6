/*
 * Begin hooks OnSelect into the first-select event of each target's map data and keeps that data
 * in maps, so End unhooks just those. A tap on any target completes the stage, and with no such
 * data Begin completes at once.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.Tutorial
{
	/// <summary>
	/// Waits until the player taps one of the targets. With HighPriority the tap does nothing else.
	/// </summary>
	public class TutorialStageClickEntity : TutorialAction
	{
		public const string Name = "Entities/ClickEntity";

		public bool HighPriority = true;

		private readonly List<ComponentMapObjectData> maps = new List<ComponentMapObjectData>();

		public override int GetCost()
		{
			return 1;
		}

		protected override void Begin()
		{
			foreach (var target in Owner.Targets)
			{
				var map = target != null ? target.GetData<ComponentMapObjectData>() : null;
				if (map == null)
					continue;
				map.OnSelectFirst += OnSelect;
				maps.Add(map);
			}

			if (maps.Count == 0)
				Complete();
		}

		private bool OnSelect(bool _isSelf)
		{
			// A select that is not on the object itself leaves the stage waiting.
			if (!_isSelf)
				return false;

			Complete();
			return HighPriority;
		}

		protected override void End()
		{
			foreach (var map in maps)
				map.OnSelectFirst -= OnSelect;
			maps.Clear();
		}
	}
}
