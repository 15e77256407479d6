using Mimenia.SDK;
using Prime31;
using UnityEngine;

/// <summary>
/// Base of every saved component of a player. Each is saved as JSON under its short name
/// (the subclass's const NameShort unless GetNameShort is overridden).
/// </summary>
public abstract class PlayerStored : MonoBehaviour, ISerializable<JsonObject>
{
	public Player Player { get; set; }

	public virtual string GetNameShort()
	{
		return GetType().GetStaticFieldValue<string>("NameShort") ?? GetType().Name;
	}

	public virtual string GetNameFull()
	{
		return GetType().GetStaticFieldValue<string>("NameFull") ?? GetType().Name;
	}

	public virtual JsonObject Serialize()
	{
		return null;
	}

	/// <summary>
	/// Restores the state; the data is null when nothing was saved.
	/// </summary>
	public virtual void Deserialize(JsonObject _data)
	{
	}

	public virtual void BeforeDeserialize()
	{
	}

	public virtual bool CanSave()
	{
		return true;
	}

	public virtual void OnActivated()
	{
	}

	public virtual void OnDeactivated()
	{
	}
}
