using Mimenia.SDK.Entities;

namespace Mimenia.SDK.Behaviours
{
	public static class _ComponentJobQueueDataHelper
	{
		/// <summary>
		/// The entity after the given one, among the player's entities of its category, whose current job
		/// has the given id; with loop the search goes on from the start of the list.
		/// </summary>
		public static EntityBase GetNextByCategory(EntityBase _entity, bool _loop, int _jobId)
		{
			var entities = _entity.Controller.GetEntities(_entity.EntityData.Category);
			var start = entities.IndexOf(_entity);
			var count = _loop ? entities.Count - 1 : entities.Count - 1 - start;
			for (var i = 1; i <= count; i++)
			{
				var next = entities[(start + i) % entities.Count];
				var jobs = next.GetData<ComponentJobQueueData>();
				if (jobs != null && jobs.GotJob() && jobs.GetCurrentJob().ID == _jobId)
					return next;
			}
			return null;
		}
	}
}
