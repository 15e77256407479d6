/*
 * A tutorial that registers with the per-player Tutorials store when it begins and stops. It can
 * start itself after a player profile loads, depending on its auto-start mode, with play counts
 * kept in the store under SavegameKey.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Mimenia.SDK.Tutorial
{
	[Serializable,
	 ExecuteInEditMode]
	public sealed class Tutorial : TutorialBase
	{
		[SerializeField,Tooltip("Если true, то будет автоматически запущен при загрузке профиля игрока.")]


		AutoStartType AutoStart;

		public string SavegameKey = string.Empty;

		public override bool IsWeak
		{
			set
			{
				// When weakness flips while the store lists this tutorial as active, its stored
				// count moves: becoming weak lowers it by one and becoming strong raises it. For
				// example, a count of 3 with value true gives 2.
				if( isWeak != value && Tutorials.IsPlaying( this ) )
				{
					if( value ) Tutorials.PlayeCountSet( this, Tutorials.PlayCount( this ) - 1 );
					else Tutorials.PlayeCountSet( this, Tutorials.PlayCount( this ) + 1 );
				}

				base.IsWeak = value;
			}
		}

		/// <summary>
		/// Counts as playing if either the base flag or the store's active list says so.
		/// </summary>
		public override bool IsPlaying() { return base.IsPlaying() || Tutorials.IsPlaying( this ); }

		protected override void OnBegin()
		{
			Tutorials.Begin( this );
		}

		protected override void OnStop()
		{
			Tutorials.Stop( this );
		}

		protected override void OnEnable()
		{
			Player.OnAfterLoaded += OnLoad;

			base.OnEnable();
		}

		void OnDisable()
		{
			Player.OnAfterLoaded -= OnLoad;
		}

		public void TryBegin()
		{
			if( !IsPlaying() )
			{
				OnLoad( Player.Current, false );
			}
		}

		void OnLoad( Player _player, bool _isFirstLoad )
		{
			// Loads of any player but the current one are ignored; the first-load flag is not
			// read, so TryBegin can pass false.
			if( !_player.IsCurrent() ) return;

			// Once starts only while the stored count for SavegameKey is zero.
			if( AutoStart == AutoStartType.EveryTime || ( AutoStart == AutoStartType.Once && Tutorials.PlayCount( this ) == 0 ) )
			{
				Begin();
			}
		}

		private enum AutoStartType { None, EveryTime, Once }
	}
}
