/*
 * Keeps the signed-in player's social profile and a static friend list, filled from Graph API
 * responses after login or from the game's save data. Player loads start SDK init on the first
 * load and refresh friends on later ones. Login then fetches the profile and the friends, and each
 * parsed entry asks the game server whether a save exists for that id. Serialize and Deserialize
 * use the same JSON keys that Parse reads. Profile pictures are downloaded once into a folder
 * under persistent storage and read from disk after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Facebook.Unity.Mobile.Android;
using Mimenia.SDK.BannerRouter;
using JetBrains.Annotations;
using Prime31;
using UnityEngine;
using Object = UnityEngine.Object;

using Mimenia.SDK;
using Mimenia.SDK.Networking;

public class SocialManager : PlayerStored
{
	public delegate void EventHandler();

	public delegate void PhotoEventHandler(Texture2D photo);

	/// <summary>
	/// One social profile, either the player or a friend. Serialize writes back the keys that Parse
	/// reads, so a saved entry round-trips.
	/// </summary>
	public class SocialData
	{
		public enum SaveStatus
		{
			Unknown,
			WaitingForResponse,
			Unavailable,
			Available
		}

		public string id;

		public string name;

		public string email;

		/// <summary>
		/// Local path of the cached PNG, set only when that file exists on disk.
		/// </summary>
		public string photo;

		public int level;

		public string gender;

		public string bdate;

		/// <summary>
		/// Result of the last server check for a save under this id. It stays Unknown when the
		/// check was not run for the current player.
		/// </summary>
		public SaveStatus Status;

		/// <summary>
		/// Raised once per finished check with the entry and its new status. It is not raised on
		/// the Unknown path.
		/// </summary>
		public event Action<SocialData, SaveStatus> OnServerResponse;

		public void Parse(Prime31.JsonObject data)
		{
			// Both a plain and a quote-prefixed id key are accepted. If neither is present, id
			// keeps its earlier value.
			if (data.ContainsKey("id"))
				id = data["id"].ToString();
			else if (data.ContainsKey("\"id"))
				id = data["\"id"].ToString();


			// A full name wins over a first name when both are present.
			if (data.ContainsKey("name") || data.ContainsKey("first_name"))
			{
				if (data.ContainsKey("name"))
					name = data["name"].ToString().Trim();
				else name = data["first_name"].ToString().Trim();
				
				
				if (name.Contains("u0"))
				{
	
					name = name.Replace("\\", "");
					name = name.Replace(" ", "u0020");
					name = name.Replace("u0", "\\u0");

					name = UnicodeToCharacter(name);
				}
			}
				
			if (data.ContainsKey("email") && data["email"] != null)
				email = data["email"].ToString();

			// A missing or null level leaves the old value, and int.Parse throws on a non-numeric
			// one.
			if (data.ContainsKey("level") && data["level"] != null)
				level = int.Parse(data["level"].ToString());

			if (data.ContainsKey("birthday"))
				bdate = data["birthday"].ToString();
			
			if (data.ContainsKey("gender"))
				gender = data["gender"].ToString();

			// Only a picture that is already cached is picked up here; downloading is left to
			// LoadIcon.
			string photoPath = string.Format("{0}/{1}.png", basePath, id);

			if (File.Exists(photoPath))
				photo = photoPath;
			
			// Every parse, including those from saves and friend lists, starts a server check.
			CheckSaves();
		}

		public void CheckSaves()
		{
			if (!instance.Player.IsCurrent())
			{
				Status = SaveStatus.Unknown;
				return;
			}
			
			instance.StartCoroutine(Checker());
		}
		
		IEnumerator Checker()
		{
			Status = SaveStatus.WaitingForResponse;
			// Waits for the request coroutine, then reads the static profileURI. A length over 2
			// counts as a save being available.
			yield return instance.StartCoroutine(ServerDataTransfer.askProfileURI(id));
			Status = ServerDataTransfer.profileURI.Length > 2 ? SaveStatus.Available : SaveStatus.Unavailable;
			
			if (OnServerResponse != null)
				OnServerResponse(this, Status);
		}

		public JsonObject Serialize()
		{
			JsonObject jo = new JsonObject();
			jo.Add("id", id);
			jo.Add("name", name);
			
			if (!string.IsNullOrEmpty(gender))
				jo.Add("gender", gender);
			if (!string.IsNullOrEmpty(bdate))
				jo.Add("birthday", bdate);
			
			if (!string.IsNullOrEmpty(email))
				jo.Add("email", email);
			
			// Zero is treated as no level and left out.
			if (level > 0)
				jo.Add("level", level);
			
			return jo;
		}
	}

	public enum FriendSelectionType
	{
		ALL,
		PLAYERS,
		NON_PLAYERS
	}
	
	public const string NameShort = "sm";
	public const string NameFull = "SocialManager";
	
	private static SocialManager _instance;
	
	public static SocialData player;
	public static readonly List<SocialData> friends = new List<SocialData>();
	
	public static string basePath;
	private static bool _FirstLoad = false;
	
	/// <summary>
	/// Indexed by FriendSelectionType: PLAYERS (1) maps to app_users and NON_PLAYERS (2) maps to
	/// app_non_users. ALL never indexes it.
	/// </summary>
	private static string[] FriendFilterTypes = { "None (default)", "app_users", "app_non_users"};
	
	/// <summary>
	/// Looked up on the current player's GameObject, and reused once it has been found.
	/// </summary>
	public static SocialManager instance
	{
		get
		{
			if (_instance != null) return _instance;

			_instance = Player.Current.GetComponent<SocialManager>();
			
			return _instance;
		}
	}

	public override string GetNameShort()
	{
		return NameShort;
	}

	public override string GetNameFull()
	{
		return NameFull;
	}
	
	public static bool facebookLoggedIn
	{
		get { return FB.IsLoggedIn;; }
	}

	
	void Awake()
	{
		// Picture cache folder under persistent storage, with backslashes stripped from the joined
		// path.
		basePath = string.Format("{0}/{1}", Application.persistentDataPath, "FBTextures").Replace("\\", string.Empty).Trim();
		Player.OnAfterLoaded += OnAfterLoaded;
	}

	void OnAfterLoaded(Player pPlayer, bool pFirstLoad)
	{
		// Only the first load starts SDK init, and the stored flag tells OnFBInitComplete to fetch
		// friends. Later loads just refresh friends when a session already exists.
		if (pFirstLoad)
		{
			_FirstLoad = pFirstLoad;
			Init();
		}
		else if (facebookLoggedIn)
			GetFriends();
	}
	
	public static void Init()
	{
		FB.Init(OnFBInitComplete);
	}

	/// <summary>
	/// Writes the friend list under "friends" and the player under "pl", the keys Deserialize
	/// reads.
	/// </summary>
	public override JsonObject Serialize()
	{
		JsonObject jo = new JsonObject();

		JsonArray data = new JsonArray();

		foreach(var f in friends)
		{
			data.Add(f.Serialize());
		}

		jo.Add("friends", data);
		
		if (player != null)
		{
			jo["pl"] = player.Serialize();
		}
	
		return jo;
	}
 
	public override void Deserialize([CanBeNull] JsonObject _data)
	{
		// Data for any player other than the current one is ignored, and the static lists stay
		// untouched.
		if (!Player.IsCurrent())
			return;
		
		// The list is cleared first, so the saved friends replace those in memory rather than
		// merging with them.
		friends.Clear();

		var data = JSONHelper.Get(_data, "friends", (JsonArray)null);
		if (data != null)
		{
			Load(data, true);
		}	
		
		var pl = JSONHelper.Get(_data, "pl", (JsonObject)null);
		if (pl != null)
		{
			player = new SocialData();
			// Parse also starts a save check for the restored player.
			player.Parse(pl);
		}
	}
	
	private static void OnFBInitComplete()
	{
		// Friends are fetched here only when init follows a first load and a session already
		// exists. The flag is then cleared for any later init.
		if (facebookLoggedIn && _FirstLoad)
			GetFriends();
		
		_FirstLoad = false;
		
		AndroidFacebook android = FB.FacebookImpl as AndroidFacebook;
		// The key hash comes only from the Android implementation; on other platforms an empty
		// string is logged.
		string hash = android != null ? android.KeyHash : string.Empty;
		
		Debug.Log("Hash ["+hash+"]");

		if (FB.IsLoggedIn)
			return;
	}

	public static void FacebookLogin(InitDelegate callback = null)
	{
		// The game is saved before the login dialog takes over.
		Player.Current.Save();
		
		var perms = new[] { "public_profile", "user_friends" };
		FB.LogInWithReadPermissions(perms, delegate (ILoginResult result) 
		{
			if (result.Error != null)
			{
				Debug.LogError(result.Error);
			}
			else if (FB.IsLoggedIn)
			{
				// The caller's callback runs before the profile and friend requests are sent. A
				// failed or cancelled login calls neither.
				if (callback != null)
					callback();
				
				OnFBLogin();
			}
		});
	}

	private static void OnFBLogin()
	{
		GetMyInfo();
		GetFriends();
	}
	
	static void GetMyInfo()
	{
		FB.API("/me?fields=id,birthday,name,gender", HttpMethod.GET, delegate (IGraphResult result) 
		{
			// A failed request leaves player as it is.
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("FB Me error: " + result.Error);
				return;
			}

			// The decoded response replaces player entirely, and the game is then saved so the
			// profile persists.
			JsonObject data = (JsonObject)Json.decode(result.RawResult);
			player = new SocialData();
			player.Parse(data);
			
			Player.Current.Save();
			
			// Gender and birthday are passed on as banner router events only when they are
			// present.
			if (!string.IsNullOrEmpty(player.gender))
				BannerRouter.SetEvent(RouterEvent.SEX, player.gender);

			if (!string.IsNullOrEmpty(player.bdate))
				BannerRouter.SetEvent(RouterEvent.BDATE, player.bdate);
			
		});
	}
	
	static void GetFriends()
	{
		FB.API("/me/friends?limit=500&fields=installed,id,birthday,name,email,gender", HttpMethod.GET, delegate (IGraphResult result) 
		{
			// Any error ends the social session, so later calls see the player as logged out.
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError("FB Friends error: " + result.Error);
				FacebookLogout();
				return;
			}
			
			var raw = result.RawResult;
			JsonObject data = (JsonObject)Json.decode(raw);
			
			// Friends from the response are merged into the list with fromSave set to false.
			if (data.ContainsKey("data"))
				Load((JsonArray)data["data"], false);
		});
	}
	
	public static void FriendSelector(string _title, string _message, int _max = -1, FriendSelectionType _selectionType = FriendSelectionType.NON_PLAYERS)
	{
		// A max of zero or less means no cap: _max 5 gives 5, and _max -1 gives null.
		int? max = _max > 0 ? (int?)_max : null;

		var filters = new List<object>();

		if (_selectionType != FriendSelectionType.ALL)
			filters.Add(FriendFilterTypes[(int)_selectionType]);
		
		// With ALL the filter list stays empty and null is passed, so no filter applies.
		FB.AppRequest(_message, null, filters.Count > 0 ? filters : null, null, max, "{}", _title, null);
	}
	
	public static void AppRequest()
	{
		// Without a session this only starts login; the request is not sent once login finishes.
		if (facebookLoggedIn)
		{
			Player.Current.Save();
			FB.AppRequest("Please Help!");
		}
		else FacebookLogin();
	}

	public static void FacebookLogout()
	{
		FB.LogOut();
	}
	
	public static void FacebookPostLevelUp(int level)
	{
		// Posts only while a session exists. The localized title is formatted with the level.
		if (!FB.IsLoggedIn) return;

		Player.Current.Save();
		
		FB.ShareLink(
				new Uri("https://community.example/citybuilder/"), 
				string.Format(
					Language.Get("lvl_up_post_title"), 
					level),
				
				Language.Get("lvl_up_post"),
				new Uri("https://images.example/citybuilder/512_builder.jpg"),
				ShareResultCall);
	}

	private static void ShareResultCall(IResult results)
	{
		// A failed share asks for publish permission. When that login grants it, the post is
		// retried with the current player's level.
		if (!string.IsNullOrEmpty(results.Error))
		{
			var permissions = new List<String>();
			permissions.Add("publish_actions");
					
			FB.LogInWithPublishPermissions(permissions, (result) => 
			{
				if (AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
				{
					FacebookPostLevelUp(Player.Current.level);
				}
			});
		}
	}
	
	public static string UnicodeToCharacter(string inStr)
	{
		string outStr = inStr;

		// Strings with no backslash-u sequence are returned unchanged.
		if (Regex.Match(inStr, ".*\\\\u.*").Success)
		{
			Regex reg = new Regex(@"\\[uU]([0-9A-Fa-f]{4})");
			outStr = reg.Replace(outStr,
				match =>
				((char)Int32.Parse(
					match.Value.Substring(2),
					System.Globalization.NumberStyles.HexNumber)).
					ToString());
			

		}
		return outStr;
	}
	
	public static void Load(JsonArray data, bool fromSave)
	{
		// A null array leaves the friend list as it is.
		if(data == null)
			return;
		
		var friendCount = 0;

		foreach (JsonObject item in data)
		{
			if(item == null)
				continue;
			
			friendCount++;
			// friend parse
			string id;
			if (item.ContainsKey("id"))
				id = item["id"].ToString();
			else if (item.ContainsKey("\"id"))
				id = item["\"id"].ToString();
			else if (item.ContainsKey("uid"))
				id = item["uid"].ToString();
			else id = data.ToString();

			// Entries without an id are skipped.
			if (id == string.Empty)
				continue;

			// An id already in the list is parsed again in place, so repeated ids within one array
			// or across loads keep a single entry and the later data wins.
			var friend = friends.Find(sd => (sd.id == id));
			if (friend == null)
			{
				friend = new SocialData();
				friend.Parse(item);
				friends.Add(friend);
				continue;
			}
			friend.Parse(item);
		}
	}

	public void LoadIcon(SocialData socialData, PhotoEventHandler onLoaded)
	{
		StartCoroutine(LoadIconRoutine(socialData, onLoaded));
	}
	
	private IEnumerator LoadIconRoutine(SocialData socialData, PhotoEventHandler onLoaded)
	{
		// Cache file named by id under basePath, the same path DownloadPicture writes to.
		var path = string.Format("{0}/{1}.png", basePath, socialData.id);
		
		if (File.Exists(path))
		{
			socialData.photo = path;
		}
		else
		{
			// Downloads only when no cached file exists. The access token is appended only when
			// there is a current one.
			yield return StartCoroutine(DownloadPicture(string.Format("https://graph.facebook.com/{0}/picture?access_token={1}", socialData.id, AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.TokenString), socialData));
		}
		
		// onLoaded is called only if a picture file exists, whether it was cached before or just
		// written. A failed download calls nothing.
		if (File.Exists(socialData.photo))
		{
			// LoadImage replaces this starting size with the image's own size.
			var pic = new Texture2D(160, 160);
			pic.LoadImage(File.ReadAllBytes(socialData.photo));
			
			if (onLoaded != null)
				onLoaded(pic);
		}
	}
	
	private static IEnumerator DownloadPicture(string url, SocialData socialData)
	{
		// The short waits before and after the request delay both the start of the download and
		// the caller's resume.
		yield return new WaitForSeconds(0.1f);
		
		WWW www = new WWW(url);
		yield return www;

		if (www != null && www.texture != null)
		{
			try
			{
				var path = string.Format("{0}/{1}.png", basePath, socialData.id);

				// The cache folder is created on the first write.
				if (!Directory.Exists(basePath))
					Directory.CreateDirectory(basePath);
 
				Texture2D newTextureFromWeb = www.texture;
				File.WriteAllBytes(path, newTextureFromWeb.EncodeToPNG());
				
				socialData.photo = path;
				
			}
			catch (Exception e)
			{
				// A failed write is only logged. photo keeps its previous value, so
				// LoadIconRoutine may find no file.
				Debug.Log(e.Message);
			}
		}
		
		yield return new WaitForSeconds(0.1f);
	}
}
