/*
 * Runs a list of stages in order as a component. Begin plays the first stage, TryContinue advances
 * once the current stage reports completion, StateChange jumps to a given stage, and Stop or Break
 * end the current stage and release the floating GUI and camera. Handlers attached in the
 * constructor feed the static Active list and the global start and stop events from the instance
 * events. RefreshLinks, run on enable, drops null stages and points each stage's Owner back here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Mimenia.SDK.Entities;

namespace Mimenia.SDK.Tutorial
{
	/// <summary>
	/// Базовый класс для хранения набора этапов обучения 
	/// </summary>
	[ExecuteInEditMode]
	[System.Serializable]
	public class TutorialBase: MonoBehaviour, ITutorialStageController
	{
		/// <summary>
		/// Holds each tutorial between its start and stop events, kept up by the constructor's
		/// handlers.
		/// </summary>
		public	static readonly List<TutorialBase>	Active = new List<TutorialBase>(5);
		public		static	event Action<TutorialBase> OnGlobalStartEvent;
		public		static	event Action<TutorialBase> OnGlobalStopEvent;


		public		event Action<ITutorialStageController> OnStartEvent;
		public		event Action<ITutorialStageController> OnStopEvent;


		protected	bool	isWeak;

		public		List<TutorialStage>					Stages = new List<TutorialStage>();
		/// <summary>
		/// -1 means no stage; Stage returns null for any index outside Stages.
		/// </summary>
		protected	int									stageIndex = -1;
		private		List<Func<bool>>					conditions;
		protected	readonly List<EntityBase>			targets		= new List<EntityBase>();
		protected	readonly List<GameObject>			uiTargets	= new List<GameObject>();

		[CanBeNull]	public		TutorialStage				Stage
		{
			get { return stageIndex < 0 || stageIndex >= Stages.Count ? null : Stages[stageIndex]; }
			// A stage not in Stages gives IndexOf -1, which means no stage.
			private set { stageIndex = value != null ? Stages.IndexOf( value ) : -1; }
		}

		public virtual bool IsWeak
		{
			get { return isWeak; }
			set { isWeak = value; }

		}
		public ITutorialStageController Root { get { return this; } }

		public List<EntityBase> Targets { get { return targets; } }
		public List<GameObject> UITargets { get { return uiTargets; } }

		public TutorialStage currentStage { get { return Stage; } }

		public List<Func<bool>>	Conditions { get { return conditions ?? (conditions = new List<Func<bool>>()); } }


		private bool	isPlaying;

		public TutorialBase()
		{
			// When Begin finds no stages only the stop event fires, so Remove is called for a
			// tutorial that was never added and leaves Active unchanged.
			OnStartEvent += delegate
			{
				Active.Add( this );
				OnGlobalStartEvent.Execute( this );
			};
			OnStopEvent += delegate
			{
				Active.Remove( this );
				OnGlobalStopEvent.Execute( this );
			};
		}


		public virtual bool IsPlaying() { return isPlaying; }
		protected virtual void OnBegin() {}

		[UsedImplicitly]
		public void Begin()
		{
			if( IsPlaying() ) return;
			// With no stages the stop event is raised although nothing was playing.
			if( Stages.Count == 0 )
			{
				OnStopEvent.Execute( this );
				return;
			}
			// Flags are set before OnBegin and the start event, so a nested Begin from their
			// handlers returns at the IsPlaying check.
			isWeak		= false;
			isPlaying	= true;

			Targets.Clear();

			OnBegin();

			OnStartEvent.Execute( this );

			stageIndex = 0;

			// An index of 0 gives a null Stage only if the first list entry is null, which ends
			// the run at once.
			if( Stage != null )
			{
				Stage.StageBegin();
			}
			else
			{
				Stop();
			}
		}

		protected virtual void OnStop() {}

		[UsedImplicitly]
		public void Stop()
		{
			if( !IsPlaying() )
			{
				return;
			}

			FloatingGUI.SetActive();

			if( Stage != null )
			{
				Stage.StageEnd();
			}
			Stage		= null;
			// Goes through the property, so a Tutorial subclass still listed in the store gets its
			// count raised by one if it was weak; OnStop unregisters it only afterwards.
			IsWeak		= false;
			isPlaying	= false;

			FloatingGUI.Hide(this);

			OnStop();

			OnStopEvent.Execute( this );

			GameCamera.Unblock( this );
			GameCamera.Disallow( this );
		}

		public void Break()
		{
			if( !IsPlaying() )
			{
				return;
			}

			// Through the property, a strong Tutorial still in the store has its count lowered by
			// one. The field is then cleared directly, bypassing the setter, so the count stays
			// lowered: 1 becomes 0, and a Once tutorial may auto-start again.
			IsWeak = true;

			FloatingGUI.SetActive();

			if( Stage != null )
			{
				Stage.StageEnd();
			}
			Stage		= null;
			isWeak		= false;
			isPlaying	= false;

			FloatingGUI.Hide(this);

			OnStop();

			OnStopEvent.Execute( this );

			GameCamera.Unblock( this );
			GameCamera.Disallow( this );
		}

		public void Destroy()
		{
			Stop();
			// Listeners are cleared after Stop so they still see this stop; this also removes the
			// constructor's Active handler.
			OnStopEvent = null;
			Destroy( gameObject );
		}

		public void StateChange( TutorialStage _newStage )
		{
			if( Stage != null )
			{
				Stage.StageEnd();
			}

			Stage = _newStage;

			if( Stage != null )
			{
				Stage.StageBegin();
				return;
			}

			Stop();
		}

		/// <summary>
		/// Advances only when the current stage is complete. Once the index passes the end, Stage
		/// turns null and the tutorial stops.
		/// </summary>
		public void TryContinue()
		{
			if( Stage == null || !Stage.IsComplete ) return;

			Stage.StageEnd();

			stageIndex++;

			if( Stage != null )
			{
				Stage.StageBegin();
				return;
			}

			Stop();
		}

		protected virtual void OnEnable() { RefreshLinks(); }

		public List<ITutorialStage>	GetStages()
		{
			var list = new List<ITutorialStage>( Stages.Count );

			foreach( var s in Stages )
			{
				list.Add( s );
			}

			return list;
		}

		public void	RefreshLinks()
		{
			for( var i = Stages.Count - 1; i >= 0; i-- )
			{
				var s = Stages[i];

				if( s == null )
				{
					Stages.RemoveAt( i );
					continue;
				}

				s.Owner = this;

				var tsc = s as ITutorialStageController;

				if( tsc != null )
				{
					tsc.RefreshLinks();
				}
			}
		}

		public Transform GetNode() { return transform; }

		/// <summary>
		/// Sum of stage costs; an empty list gives 0.
		/// </summary>
		public int GetCost()
		{
			var sum = 0;

			foreach( var s in Stages )
			{
				sum += s.GetCost();
			}

			return sum;
		}
	}
}
