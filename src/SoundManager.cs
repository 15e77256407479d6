/*
 * Plays sound effects when items are gained or spent, on level-ups and on timed builds, plus
 * random idle sounds for entity types the player owns. Also holds the music and effects switches,
 * which are read from PlayerPrefs at startup (on by default) and written back on every toggle.
 * Effects are muted through the SFX category volume, while music fades out and its category is
 * muted a second later. The Sustain, Interrupt and FadeOut helpers work on a pooled reference held
 * by the caller.
 */
using UnityEngine;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tools;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;
	
	public static bool sfx { get; private set; }
	public static bool music { get; private set; }

	/// <summary>
	/// Sounds keyed by item id. OnItemUpdate plays each entry that matches an item whose count
	/// rises (soundsOnGet) or falls (soundsOnSpend).
	/// </summary>
	[SerializeField] protected ItemSound[] soundsOnGet;
	[SerializeField] protected ItemSound[] soundsOnSpend;
	/// <summary>
	/// Entity types that can play an idle sound while the player owns at least one of them.
	/// </summary>
	[SerializeField] protected EntitySound[] soundsOnIdle;
	[SerializeField] protected string congrats;
	
	[System.Serializable]
	protected class ItemSound
	{
		[Id(typeof(ItemDatabase))]
		public int id;
		public string soundID;
	}
	
	[System.Serializable]
	protected class EntitySound
	{
		[Id(typeof(EntityDatabase))]
		public int id;
		public string soundID;
	}
	
	void Awake()
	{
		// Set before InitializeSettings because StopMusic reaches this component through instance.
		instance = this;
		
		InitializeSettings();
		
		Player.Current.Items.ItemsUpdatedEvent += OnItemUpdate;

		Player.OnLevelUp += (a) => 
		{
			if(sfx && Player.Current.Loaded)
				AudioController.Play(congrats);
		};
		
		EntityBuilder.OnGlobalBuilt += OnEntityBuild;
		
		// The first idle sound comes no sooner than 10 clock units after start.
		nextAnimalSound = Clocks.time + 10;
	}

	/// <summary>
	/// Clock time at which Update may next try an idle sound.
	/// </summary>
	private long nextAnimalSound;
	
	void Update()
	{
		// Nothing happens until the player is loaded, the due time has passed and idle sounds are
		// configured.
		if (!Player.Current.Loaded || nextAnimalSound > Clocks.time || soundsOnIdle.Length == 0)
			return;
		
		var idleSound = soundsOnIdle[Random.Range(0, soundsOnIdle.Length)];
		var ents = Player.Current.Entities.GetEntities(idleSound.id);
		
		// After a sound plays, the next try waits 7; a type the player owns none of retries after
		// 1. With Clocks.time at 100, the next attempt is at 107 or 101.
		if (ents.Count > 0)
		{
			AudioController.Play(idleSound.soundID);
			nextAnimalSound = Clocks.time + 7;
		}
		else nextAnimalSound = Clocks.time + 1;
	}
	
	void OnEntityBuild(EntityBase ent, bool timed)
	{
		// Only builds flagged as timed get the congratulation sound.
		if (sfx && timed && Player.Current.Loaded)
			AudioController.Play(congrats);
	}
	
	void OnItemUpdate(int id, int count)
	{
		if(!sfx || !Player.Current.Loaded) 
			return;
		
		// A count of zero plays nothing. Every matching entry plays, so duplicate ids sound
		// together.
		if (count > 0)
		{
			foreach (var itemSound in soundsOnGet)
				if (itemSound.id == id)
					AudioController.Play(itemSound.soundID);
		}
		else if (count < 0)
		{
			foreach (var itemSound in soundsOnSpend)
				if (itemSound.id == id)
					AudioController.Play(itemSound.soundID);
		}
	}
	
	public static void ToggleSound(bool value)
	{
		sfx = value;

		// Effects are muted through category volume rather than being stopped.
		if (sfx)
			AudioController.SetCategoryVolume("SFX", 1);
		else AudioController.SetCategoryVolume("SFX", 0);

		PlayerPrefs.SetInt("SFX", sfx ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static void ToggleMusic(bool value)
	{
		music = value;

		if (music)
			PlayMusic();
		else StopMusic();

		PlayerPrefs.SetInt("Music", music ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	private static void PlayMusic()
	{
		AudioController.SetCategoryVolume("Music", 1);
		
		// Always plays the first item of the Music category.
		AudioController.PlayMusic(AudioController.GetCategory("Music").AudioItems[0].Name);
		
		// Cancels any pending mute, so an earlier stop cannot silence the restarted music a second
		// later.
		instance.StopCoroutine("StopMusicRoutine");
	}

	private static void StopMusic()
	{
		AudioController.StopMusic(1);

		// Coroutines cannot run on an inactive object, so in that case the category is muted at
		// once. Otherwise the mute is restarted to wait for the one-second fade.
		if(instance.gameObject.activeInHierarchy)
		{
			instance.StopCoroutine("StopMusicRoutine");
			instance.StartCoroutine("StopMusicRoutine");
		}
		else AudioController.SetCategoryVolume("Music", 0);
	}
	
	private IEnumerator StopMusicRoutine()
	{
		yield return new WaitForSeconds(1);
		AudioController.SetCategoryVolume("Music", 0);
	}
	
	/// <summary>
	/// Missing keys default to on, so a first launch has both sound and music enabled.
	/// </summary>
	private static void InitializeSettings()
	{
		if (!PlayerPrefs.HasKey("SFX"))
			PlayerPrefs.SetInt("SFX", 1);
		if (!PlayerPrefs.HasKey("Music"))
			PlayerPrefs.SetInt("Music", 1);

		bool initialSfx = PlayerPrefs.GetInt("SFX") == 1;
		bool initialMusic = PlayerPrefs.GetInt("Music") == 1;
		
		ToggleSound(initialSfx);
		ToggleMusic(initialMusic);
	}
	
	public static void SustainSound(ref PoolableReference<AudioObject> sound, string audioItemName, Vector3 position)
	{
		AudioObject audioObject = null;

		if(sound != null) 
			audioObject = sound.Get();

		// A new sound starts when there is no reference, its object is gone or it has finished; a
		// sound still playing is only moved. The ref parameter lets the caller's field hold the
		// new reference.
		if (audioObject == null || !audioObject.IsPlaying())
		{
			sound = new PoolableReference<AudioObject>(AudioController.Play(audioItemName, position));
		}
		else 
			audioObject.transform.position = position;
	}
	
	public static bool InterruptSound(ref PoolableReference<AudioObject> sound)
	{
		AudioObject audioObject = null;
		
		if(sound != null)
			audioObject = sound.Get();

		// Returns true only when a playing sound was stopped.
		if (audioObject != null && audioObject.IsPlaying())
		{
			audioObject.Stop();
			return true;
		}
		
		return false;
	}

	public static bool FadeOutSound(ref PoolableReference<AudioObject> sound)
	{
		AudioObject audioObject = null;
		
		if(sound != null)
			audioObject = sound.Get();

		if (audioObject != null && audioObject.IsPlaying())
		{
			// Stops after a one-second fade instead of cutting off. Returns false when nothing was
			// playing.
			audioObject.stopAfterFadeOut = true;
			audioObject.FadeOut(1);
			return true;
		}
		
		return false;
	}
}
