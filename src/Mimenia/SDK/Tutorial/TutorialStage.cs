/*
 * Base component for one tutorial step. The owning controller calls StageBegin and StageEnd, which
 * set the playing and complete flags and run the Begin and End hooks. A subclass signals
 * completion with Complete or CompleteDelayed, which asks the owner to advance through
 * TryContinue. EnableUpdate hooks StageUpdate to the store's per-frame event until StageEnd
 * removes it.
 */
using System;
using System.Collections;
using System.Reflection;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Tutorial
{
	// ReSharper disable UnusedMember.Global
	[ExecuteInEditMode]
	[Serializable]
	public abstract class TutorialStage: MonoBehaviour, ITutorialStage
	{
		public const string Name			= "";
		public const string Description		= "";

		public	bool		IsComplete		{ get; protected set; }
		public	bool		IsPlaying		{ get; protected set; }

		[NonSerializedAttribute] public	ITutorialStageController	Owner;
		[NonSerialized]					public TutorialStageView View;

		public ITutorialStageController Root { get { return Owner != null ? Owner.Root : null; } }

		protected	TutorialStage() {}


		public		abstract int GetCost();

		/// <summary>
		/// When the component is reset, it is hidden from the hierarchy and the inspector.
		/// </summary>
		protected virtual void	Reset() { hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector; }


		public static event Action<TutorialStage> OnStageBegin;

		public void ResetComplete()
		{
			IsComplete = false;
		}

		protected void Complete()
		{
			// Repeated calls do nothing once the flag is set.
			if( IsComplete )
			{
				return;
			}

			IsComplete = true;

			if( Owner == null )
			{
				Debug.LogError( "Owner is not assigned: " + name );

				// Falls back to any controller on the same object whose stage list contains this
				// stage.
				var controllers = GetComponents<ITutorialStageController>();

				foreach( var c in controllers )
				{
					if( c.GetStages().Contains( this ) )
					{
						Owner = c;
						break;
					}
				}


				if( Owner == null )
				{
					Debug.LogError( "Owner not found in components!" );
					return;
				}
			}

			// The owner advances only when this is its current stage or it reports none, as a
			// parallel branch does.
			if( Owner.currentStage == this || Owner.currentStage == null )
			{
				Owner.TryContinue();
			}
		}

		protected void CompleteDelayed( float _time = 0 )
		{
			// The coroutine runs on the current player, so that component must be active and
			// enabled.
			if( !IsComplete && Player.Current.isActiveAndEnabled )
			{
				Player.Current.StartCoroutine(completeDelayed(_time));
			}
		}

		private IEnumerator	completeDelayed( float _time = 0 )
		{
			// The flag is set at once, so further calls during the wait are ignored; a negative
			// time yields null and waits one frame.
			IsComplete = true;

			yield return _time >= 0.0f ? new WaitForSeconds( _time ) : null;

			Owner.TryContinue();
		}

		protected void EnableUpdate()
		{
			Tutorials.OnUpdate += StageUpdate;
		}

		[UsedImplicitly]
		public void StageBegin()
		{
			IsPlaying	= true;
			IsComplete	= false;

			OnStageBegin.Execute(this);

			Begin();
		}

		[UsedImplicitly]
		public void StageEnd()
		{
			IsPlaying	= false;
			// Ending a stage also marks it complete, whether or not it finished.
			IsComplete	= true;

			Tutorials.OnUpdate -= StageUpdate;

			End();
		}

		protected virtual void Begin() {}
		protected virtual void StageUpdate() {}
		protected virtual void End() {}
		public void Destroy() { DestroyImmediate( this, true ); }

		protected virtual string Autoname()
		{
			// Reads the static Name through the type hierarchy and keeps the part after the last
			// slash: "Branch/Parallel" gives "Parallel", and the base's empty Name gives an empty
			// string.
			var name = Candlelight.ObjectX.GetStaticFieldValue<string>( GetType(), "Name", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy );

			var split = name.Split( '/' );

			return split[split.Length-1];
		}
	}
}
