/*
 * Player-stored component that tracks running Tutorial instances and how many times each
 * SavegameKey has begun. Tutorial's begin and stop call Begin and Stop here, which update the
 * static Active list, raise the count and fire OnBegin or OnEnd with it. Counts are written to
 * JSON without empty keys or non-positive values, and read back on load. Its Update drives
 * OnUpdate for stages, and saving is vetoed while any non-weak tutorial is active.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;
using Mimenia.SDK;

/// <summary>
/// Обучение пользователя
/// </summary>
public class Tutorials: PlayerStored
{
	public const string NameShort = "tut";
	public const string NameFull = "Tutorials";

	public static event Action<Mimenia.SDK.Tutorial.Tutorial,int> OnBegin;
	public static event Action<Mimenia.SDK.Tutorial.Tutorial,int> OnEnd;
	public static event Action OnUpdate;

    private static readonly List<Mimenia.SDK.Tutorial.Tutorial> Active = new List<Mimenia.SDK.Tutorial.Tutorial>();

	readonly Dictionary<string, int>	playCount = new Dictionary<string, int>();

	private	static	Mimenia.SDK.WeakReference<Tutorials> current;
	/// <summary>
	/// Resolved lazily from the current player's components and cached.
	/// </summary>
	public	static	Tutorials Current { get { return (Tutorials)(current ?? (current = (Mimenia.SDK.WeakReference<Tutorials>)Player.Current.GetComponent<Tutorials>())); } }

	private	static bool	executeEvents = true;

	static Tutorials()
	{
		Player.CanSave += PlayerOnCanSave;
	}

	private static void PlayerOnCanSave( ref bool _canSave )
	{
		// Сейвы запрещены, если есть хоть одно обучалово, над которым нет сторожа
		var possible = true;

		// ReSharper disable once ForCanBeConvertedToForeach
		for (var i = Active.Count - 1; i >= 0; i--)
		{
			if( Active[i].IsWeak ) continue;

			possible = false;
			break;
		}

		// The AND keeps a veto already set by another handler.
		_canSave &= possible;
	}


	void Awake()
	{
		Player.OnBeforeLoad += CancelingPlaying;
	}

	void CancelingPlaying( Player _player, bool _isFirstLoad )
	{
		// Skipped only for the current player's first load; otherwise every active tutorial is
		// stopped with OnEnd suppressed.
		if( _isFirstLoad && _player.IsCurrent() ) return;

		executeEvents = false;
		// Iterates backwards because each Stop removes the tutorial from Active through
		// Tutorial.OnStop.
		for( var i = Active.Count - 1; i >= 0; i-- )
		{
			Active[i].Stop();
		}
		executeEvents = true;
	}

	public static void	Begin( Mimenia.SDK.Tutorial.Tutorial _tutorial )
	{
		Active.Add( _tutorial );

		// The stored count plus one is saved and passed to OnBegin.
		var count = Current.playCount.Request( _tutorial.SavegameKey ) + 1;

		Current.playCount[_tutorial.SavegameKey] = count;

		OnBegin.Execute( _tutorial, count );
	}

	public static void	Stop( Mimenia.SDK.Tutorial.Tutorial _tutorial )
	{
		Active.Remove( _tutorial );

		if( executeEvents )
		{
			OnEnd.Execute( _tutorial, Current.playCount.Request( _tutorial.SavegameKey ) );
		}
	}

	public static bool	IsPlaying( Mimenia.SDK.Tutorial.Tutorial _tutorial )
	{
		return Active.Contains( _tutorial );
	}

	public static int	PlayCount( Mimenia.SDK.Tutorial.Tutorial _tutorial )
	{
		return _tutorial == null ? 0 : Current.playCount.Request( _tutorial.SavegameKey );
	}
	public static void	PlayeCountSet( Mimenia.SDK.Tutorial.Tutorial _tutorial, int _count )
	{
		Current.playCount.Replace( _tutorial.SavegameKey, _count );
	}

	private void Update()
	{
		OnUpdate.Execute();
	}

	public override JsonObject Serialize()
	{
		var data = new JsonObject();

		foreach( var kvp in playCount )
		{
			if( string.IsNullOrEmpty( kvp.Key ) || kvp.Value <= 0 ) continue;

			data.Add( kvp.Key, kvp.Value );
		}

		return data;
	}

	public override void Deserialize( JsonObject _data )
	{
		// Cleared first so a load replaces the counts instead of merging them.
		playCount.Clear();

		if( _data != null )
		{
			foreach( var kvp in _data )
			{
				playCount.Add( kvp.Key, kvp.Value.Cast<int>() );
			}
		}
	}
}
