/*
 * Linear branch that plays child stages one after another. Begin snapshots Stages into
 * sourceStages, so stages appended during a run, such as dialogs and pauses, are destroyed in End
 * and the snapshot restored. TryContinue advances the index, skips stages already complete, and at
 * the end asks OnStageChangedLast whether to repeat the check, continue to completion or pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;
using UnityEngine.SceneManagement;


// ReSharper disable InconsistentNaming
public class TutorialPrefab : TutorialBranch<TutorialStage>
{
	public const string Name = "Branch/Linear";

	protected enum StateRes { Continue, Repeat, Stop }

	bool paused;
	List<TutorialStage> sourceStages = new List<TutorialStage>();

	public override	event Action<ITutorialStageController> OnStartEvent;
	public override	event Action<ITutorialStageController> OnStopEvent;


	/// <summary>
	/// An assigned string gives a dialog stage; otherwise a weak dialog-close stage is added
	/// instead.
	/// </summary>
	protected TutorialAction AddDialog( StringLocale _string, bool _hideNextButton, UITutorialInterface.TutorialPosition _position = UITutorialInterface.TutorialPosition.BottomCenter, bool _doNotWait = false )
	{
		if( _StringLocale.IsAssigned( _string ) )
		{
			var stage = AddStage<TutorialStageDialog>();
			stage.Text = _string;
			stage.HideNextButton = _hideNextButton;
			stage.Position = _position;
			stage.DoNotWait = _doNotWait;

			return stage;
		}

		var close = AddStage<TutorialStageDialogClose>();
		close.Weak = true;

		return close;
	}

	protected void AddPause()
	{
		AddStage<TutorialActionPause>();
	}

	public override int GetCost()
	{
		// Cost is 2 when the relevant list is empty: the snapshot while playing, Stages otherwise.
		return IsPlaying ? ( sourceStages.Count > 0 ? base.GetCost() : 2 ) : ( Stages.Count > 0 ? base.GetCost() : 2 );
	}

	protected sealed override void Begin()
	{
		sourceStages.Clear();
		sourceStages.AddRange( Stages );

		OnStartEvent.Execute( this );

		OnBegin();

		// With nothing to play and ContinueOnEmpty true, control goes straight to TryContinue to
		// finish.
		if( Stages.Count == 0 && ContinueOnEmpty() )
		{
			TryContinue();
			return;
		}

		paused = false;

		stageIndex = 0;

		if( currentStage != null )
		{
			currentStage.StageBegin();
		}
	}

	protected virtual bool ContinueOnEmpty() { return true; }

	protected sealed override void End()
	{
		if( currentStage != null )
		{
			currentStage.StageEnd();
		}

		GameCamera.Disallow( this );
		GameCamera.Unblock( this );

		OnEnd();

		OnStopEvent.Execute( this );

		currentStage = null;

		// Stages not in the snapshot were added during the run and are destroyed before the list
		// is restored.
		for( var i = Stages.Count - 1; i >= 0; i-- )
		{
			if( !sourceStages.Contains( Stages[i] ) )
			{
				Stages[i].Destroy();
			}
		}
		Stages.Clear();
		Stages.AddRange( sourceStages );
	}

	protected virtual void OnBegin() {}
	protected virtual void OnEnd() {}
	protected virtual StateRes OnStageChangedLast() { return StateRes.Continue; }
	protected virtual void OnStageChanged( TutorialStage _completeStage ) {}

	public override void StateChange( TutorialStage _newStage )
	{
		if( currentStage != null )
		{
			currentStage.StageEnd();
			OnStageChanged( currentStage );
		}

		currentStage = _newStage;

		// Stages after the new index are reset so they play again rather than being skipped as
		// complete.
		for( var i = stageIndex + 1; i < Stages.Count; i++ )
		{
			Stages[i].ResetComplete();
		}

		if( currentStage != null )
		{
			currentStage.StageBegin();
		}
		else
		{
			currentStage = null;
			Complete();
		}

	}

	public override void TryContinue()
	{
		// While paused, the end-of-stage step and the end-of-list check are skipped and play
		// resumes at the current index.
		if( !paused )
		{
			if( !ReferenceEquals( currentStage, null ) )
			{
				currentStage.StageEnd();
				OnStageChanged( currentStage );

				++stageIndex;
			}


			// Example with 3 stages: finishing index 2 makes the index 3, equal to the count, so
			// the hook decides; Continue leads to Complete below unless the hook appended stages.
			if( stageIndex == Stages.Count )
			{
				StateRes res;

				do
				{
					res = OnStageChangedLast();
				}
				while( res == StateRes.Repeat );

				if( res == StateRes.Stop )
				{
					paused = true;
					return;
				}
			}
		}

		paused = false;

		if( stageIndex >= 0 && stageIndex < Stages.Count )
		{
			currentStage = Stages[stageIndex];

			// An already complete stage is skipped by advancing and recursing.
			if( currentStage.IsComplete )
			{
				++stageIndex;
				TryContinue();
				return;
			}

			currentStage.StageBegin();
			return;
		}

		currentStage = null;
		Complete();
	}
}
