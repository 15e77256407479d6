// Stand-in for the Facebook SDK for Unity 7.x: signs in the user named in a local settings file and answers
// the Graph paths the game asks for from it.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity.Mobile.Android;
using Prime31;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IFacebook
	{
	}

	class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; internal set; }

		// The permissions of the last login, all of which the stand-in grants.
		public IEnumerable<string> Permissions { get; internal set; }
	}

	/// <summary>
	/// The settings file is the path in the environment variable FACEBOOK_SETTINGS, else facebook.json in
	/// Application.persistentDataPath: {"id": "...", "name": "...", "gender": "...", "birthday": "MM/DD/YYYY",
	/// "email": "...", "friends": [{"id": "...", "name": "...", "installed": true}]}; only "id" is required.
	/// Without the file a login is cancelled.
	/// </summary>
	public static class FB
	{
		static JsonObject user;

		public static bool IsLoggedIn
		{
			get { return user != null; }
		}

		public static IFacebook FacebookImpl { get; } = new AndroidFacebook();

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			user = null;
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var result = new Result();
			string path = query.Split('?')[0].Trim('/');
			if (user == null)
				result.Error = "Not logged in";
			else if (path == "me")
			{
				var me = new JsonObject();
				foreach (string key in new[] { "id", "name", "gender", "birthday", "email" })
					if (user.ContainsKey(key))
						me[key] = user[key];
				result.RawResult = Json.encode(me);
			}
			else if (path == "me/friends")
			{
				var answer = new JsonObject();
				answer["data"] = user.ContainsKey("friends") ? user["friends"] : new JsonArray();
				result.RawResult = Json.encode(answer);
			}
			else
				result.Error = "Unsupported graph path: " + query;
			// The callback runs before API returns; with the SDK it arrives later, once the Graph
			// request completes.
			if (callback != null)
				callback(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Debug.Log("FB.AppRequest: " + message);
			// No dialog opens: where the SDK lets the user choose recipients, this answers at once
			// with a fixed result.
			Answer(callback, "{\"request\":\"0\",\"to\":[]}");
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB.ShareLink: " + contentTitle);
			// No share dialog opens; the SDK shows one and reports the post only after the user
			// confirms.
			Answer(callback, "{\"postId\":\"0\"}");
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB.FeedShare to " + toId + ": " + linkName);
			Answer(callback, "{\"postId\":\"0\"}");
		}

		static void Answer<T>(FacebookDelegate<T> callback, string rawResult) where T : IResult
		{
			var result = new Result();
			if (user == null)
				result.Error = "Not logged in";
			else
				result.RawResult = rawResult;
			if (callback != null)
				callback((T)(IResult)result);
		}

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			var result = new Result();
			string path = Environment.GetEnvironmentVariable("FACEBOOK_SETTINGS");
			if (string.IsNullOrEmpty(path))
				path = Application.persistentDataPath + "/facebook.json";
			if (!File.Exists(path))
				result.RawResult = "{\"cancelled\":true}";
			else
			{
				var settings = Json.decode(File.ReadAllText(path)) as JsonObject;
				if (settings == null || !settings.ContainsKey("id"))
					result.Error = "Invalid Facebook settings file " + path;
				else
				{
					user = settings;
					AccessToken.CurrentAccessToken = new AccessToken { TokenString = "standin-" + settings["id"], Permissions = permissions ?? new string[0] };
					result.RawResult = Json.encode(new JsonObject { { "user_id", settings["id"] }, { "access_token", AccessToken.CurrentAccessToken.TokenString } });
				}
			}
			if (callback != null)
				callback(result);
		}
	}
}

namespace Facebook.Unity.Mobile.Android
{
	public class AndroidFacebook : IFacebook
	{
		public string KeyHash
		{
			// Always empty here; the SDK's Android implementation reports the key hash of the
			// app's signing certificate.
			get { return string.Empty; }
		}
	}
}
