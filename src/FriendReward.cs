/*
 * Tracks which friends' cities have already given this player a reward. When another player's city
 * is shown, OnLoad spawns one clickable object from Prefab on a free node of a random unlocked
 * area. Collecting it grants a random pack and records that friend's id. Two seconds later, it
 * posts a feed share to that friend. Loading a player destroys the spawned object and re-arms
 * spawning. The list is saved under "l" and cleared when the player's date changes.
 */
using System;
using System.Collections.Generic;
using Prime31;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Facebook.Unity;

public class FriendReward : PlayerStored
{
	public const string NameShort = "frew", NameFull = "Friend Reward";

	public ClickerObject Prefab;

	[Serializable]
	public class ItemPack
	{
		public List<Item> Rewards = new List<Item>();
	}

	public List<ItemPack> Packs;

	private class RewardInfo : ISerializable<JsonObject>
	{
		public string PlayerID = string.Empty;

		public RewardInfo() {}

		public RewardInfo(JsonObject _data)
		{
			Deserialize(_data);
		}

		public JsonObject Serialize()
		{
			// An entry without an id is written as null.
			if(string.IsNullOrEmpty(PlayerID))
				return null;

			JsonObject data = new JsonObject();
			data["id"] = PlayerID;
			return data;
		}

		public void Deserialize(JsonObject _data)
		{
			PlayerID = _data.Get<string>("id", null);
		}
	}

	private List<RewardInfo> collectInfo = new List<RewardInfo>();

	public override bool CanSave ()
	{
		return true;
	}

	private void Awake()
	{
		MapObject.OnAllCollidersActivated += OnLoad;
		Player.OnAfterLoaded += OnLoad;
	}

	private void OnDestroy()
	{
		MapObject.OnAllCollidersActivated -= OnLoad;
		Player.OnAfterLoaded -= OnLoad;
	}

	private ClickerObject existing;

	public bool CanCollectReward(string _id)
	{
		if(string.IsNullOrEmpty(_id))
			return false;

		// A null or empty id can never collect, and a recorded id cannot collect again.
		return collectInfo.Find(t=>t.PlayerID == _id) == null;
	}

	/// <summary>
	/// Allows only one spawn per load; OnLoad(Player, bool) sets it back to true.
	/// </summary>
	private bool IsReady = true;

	private void OnLoad()
	{
		// When Player.IsCurrent() is false, this instance stops listening for collider activation
		// permanently.
		if(!Player.IsCurrent())
		{
			MapObject.OnAllCollidersActivated -= OnLoad;
			return;
		}
		if(!IsReady)
			return;

		IsReady = false;

		if(existing != null)
		{
			UnityEngine.Object.Destroy(existing.gameObject);
			existing = null;
		}

		// No reward is spawned in the player's own city.
		if(Mimenia.SDK.Player.Active.IsCurrent())
			return;

		// A friend already recorded in the list gets no new object.
		RewardInfo info = collectInfo.Find(t=>t.PlayerID == Mimenia.SDK.Player.Active.UserId);

		if(info != null)
			return;

		existing = UnityEngine.Object.Instantiate(Prefab.gameObject).GetComponent<ClickerObject>();

		Area area = AreaManager.instance.AreasUnlocked.GetRandom();
		// A usable node has no map object, no safety zones and tag 0. If no node qualifies, a
		// random point on the area border is used.
		List<Pathfinding.GraphNode> points = area.Nodes.FindAll(n=>n.mapObject == null && (n.SafetyZones == null || n.SafetyZones.Count == 0) && n.Tag == 0);

		if(points.Count > 0)
			existing.transform.position = (UnityEngine.Vector3)points.GetRandom().position;
		else
			existing.transform.position = area.ZoneBorder.GetRandomPoint();

		existing.OnCollectThis += () => {
			Player.Current.Items.AddItems(Packs.GetRandom().Rewards, null, ProcessMethod.NoCheck, DisplayType.Normal);

			// Recording the id stops further spawns in this friend's city until the list is
			// cleared.
			collectInfo.Add(new RewardInfo(){PlayerID = Mimenia.SDK.Player.Active.UserId});

			// The share is delayed by two seconds, and its result is only logged.
			this.CallTimeout(()=>FB.FeedShare(linkCaption: Language.Get("friendRewardCaption"), link: new Uri("https://www.facebook.com/games/?app_id=YOUR_FACEBOOK_APP_ID"),
					toId: Mimenia.SDK.Player.Active.UserId, linkName: Language.Get("friendRewardName"), linkDescription: Language.Get("friendRewardDescription"), picture: null, mediaSource: null,
					callback: (IShareResult _result)=>{UnityEngine.Debug.Log(_result.RawResult);}), 2f);
		};
	}

	void OnLoad(Player _player, bool _first)
	{
		if(!Player.IsCurrent())
		{
			Player.OnAfterLoaded -= OnLoad;
			return;
		}
		if(existing != null)
		{
			UnityEngine.Object.Destroy(existing.gameObject);
			existing = null;
		}
		IsReady = true;
	}

	public override JsonObject Serialize()
	{
		// After a date change, or when nothing was collected, the list is cleared and null is
		// saved, so every friend can give a reward again.
		if(Player.IsDateChangedNow || collectInfo.Count == 0)
		{
			collectInfo.Clear();
			return null;
		}

		JsonObject json = new JsonObject();
		JsonArray array = new JsonArray();

		foreach(RewardInfo info in collectInfo)
		{
			array.Add(info.Serialize());
		}

		json["l"] = array;

		return json;
	}

	public override void Deserialize ( JsonObject _data )
	{
		collectInfo.Clear();

		// The same date rule applies on load: a changed date leaves the list empty.
		if(Player.IsDateChanged)
			return;

		JsonArray array = _data.Get<JsonArray>("l", null);

		if(array != null)
		{
			foreach(JsonObject entry in array)
			{
				collectInfo.Add(new RewardInfo(entry));
			}
		}
	}
}
