/*
 * Queues Job on the job queue of every current target and can then run those queues to the end.
 * Entities without a queue are skipped, builders never get the job, and when Job is unset the step
 * does nothing but complete.
 */
using UnityEngine;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;

public class TutorialActionJobAdd : TutorialAction
{
	public const string Name = "Entities/JobAdd";

	[Tooltip("Работа, добавляемая на выполнение. Для прикола можно поставить выращивать морковь на лимонном дереве. Можно не указывать.")]
	public ItemData Job;
	[Tooltip("Если true, то работа будет добавлена только производствам без работы и дропа.")]
	public bool FreeOnly = true;
	[Tooltip("Если true, то завершит все выполнеямые работы у сущностей. Совсем все.")]
	public bool InstantFinished = true;

	protected override void Begin()
	{
		if (Job != null)
		{
			foreach (var entity in Owner.Targets)
			{
				ComponentJobQueueData jobQueue = entity.GetData<ComponentJobQueueData>();
				if (jobQueue == null) continue;

				if (!(entity is EntityBuilder) && Job != null)
				{
					// With FreeOnly, only queues that hold neither a job nor a drop receive Job.
					if (!FreeOnly || (!jobQueue.GotJob() && !jobQueue.GotDrop()))
					{
						var entityJob = jobQueue.AddJob(Job);
						if (entityJob == null)
						{
							string message = "Error adding job for object " + entity.name + " at " + Owner + ", " + Root + ". Full list: ";
							for (int i = 0; i < Owner.Targets.Count; i++) {
								if (i > 0) message += ", ";
								message += Owner.Targets[i].name;
							}
							Debug.LogError(message);
						}
					}
				}

				if (InstantFinished)
				{
					// Calls DoCurrentJob until GetCurrentJob returns null, so every queued job of
					// this entity is finished at once.
					while (jobQueue.GetCurrentJob() != null)
					{
						jobQueue.DoCurrentJob();
					}
				}
			}
		}
		Complete();
	}
}
