/*
 * Stage that starts all child stages together and completes when every one, or with AnyIsFine any
 * one, has completed. It reports no current stage, so each child's Complete reaches TryContinue
 * here.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

// ReSharper disable InconsistentNaming
public sealed class TutorialParallel : TutorialBranch<TutorialPrefab>
{
	public const string Name = "Branch/Parallel";

	public override	event Action<ITutorialStageController> OnStartEvent;
	public override	event Action<ITutorialStageController> OnStopEvent;

	[Tooltip("Если истина, то достаточно завершения одной из веток для перехода к следующему этапу")] public bool AnyIsFine;


	/// <summary>
	/// Null lets every child's Complete call TryContinue rather than only the current one's.
	/// </summary>
	public override Mimenia.SDK.Tutorial.TutorialStage currentStage { get { return null; } }

	protected override void Begin()
	{
		OnStartEvent.Execute(this);

		// With no children the branch completes at once.
		if( Stages.Count == 0 )
		{
			Complete();
			return;
		}

		foreach( var stage in Stages )
		{
			stage.StageBegin();
		}
	}

	protected override void End()
	{
		GameCamera.Disallow( this );
		GameCamera.Unblock( this );

		OnStopEvent.Execute( this );
	}

	public override void StateChange( Mimenia.SDK.Tutorial.TutorialStage _stage )
	{
	}

	/// <summary>
	/// Called on each child's completion; because Complete ignores repeats, later calls after the
	/// branch completes do nothing.
	/// </summary>
	public override void TryContinue()
	{
		if( !AnyIsFine )
		{
			// ждем все элементы
			foreach( var stage in Stages )
			{
				if( !stage.IsComplete ) return;
			}

			Complete();
		}
		else
		{
			// достаточно завершить первый элемент
			foreach( var stage in Stages )
			{
				if( !stage.IsComplete ) continue;

				Complete();
				break;
			}
		}
	}
}
