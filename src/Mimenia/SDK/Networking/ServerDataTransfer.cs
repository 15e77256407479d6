/*
 * Static helpers for profile storage. They build signed form requests and load or save profile
 * data through zipLoader, either on the server or in PlayerPrefs. The last successfully loaded
 * profile is cached together with its user ID. Coroutines run on a hidden host object created on
 * first use, and that object's name also feeds the request signature.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Networking;

public class ServerDataTransfer
{
	/// <summary>
	/// Holds data only for lastUID; emptied whenever a load fails.
	/// </summary>
	public static Dictionary<string, string> lastLoadedData;

	public static string lastUID = string.Empty;

	public static string profileURI = string.Empty;

	private static MonoBehaviour _coroutiner;

	private class Transfers : MonoBehaviour
	{
	}

	private static MonoBehaviour Coroutiner
	{
		get
		{
			// Unity's null check is also true after the host is destroyed, so a new one is created
			// then.
			if (_coroutiner == null)
			{
				_coroutiner = new GameObject().AddComponent<Transfers>();
				_coroutiner.name = "ServerDataTransfers";
			}
			return _coroutiner;
		}
	}

	/// <summary>
	/// Only an Error status counts as offline; any other tester status counts as online.
	/// </summary>
	public static bool isOnline => Network.TestConnection(true) != ConnectionTesterStatus.Error;

	public static string UIDatServer
	{
		get
		{
			if (SocialManager.player != null && !string.IsNullOrEmpty(SocialManager.player.id))
			{
				return SocialManager.player.id;
			}
			return string.Empty;
		}
	}

	public static WWWForm makeRequest(ServerModeName pMode, MessageArgs pParams)
	{
		string code = pMode.ToString();
		if (!pParams.ContainsKey(StoreParamName.LEVEL))
		{
			// Adds LEVEL to the caller's own arguments, so it is also sent as a form field.
			pParams.Add(StoreParamName.LEVEL, Player.Current.level.ToString());
		}
		// Values are appended in ascending enum value order, not insertion order. For example,
		// mode DROP with values "42" and "5" gives "DROP" followed by those two strings in enum
		// order.
		foreach (StoreParamName value in Enum.GetValues(typeof(StoreParamName)))
		{
			if (pParams.ContainsKey(value))
			{
				code += pParams[value];
			}
		}
		// The key joins the host object's name with ServerConfig.Sole.
		code = StringUtils.Md5Sum(code, Coroutiner.name + ServerConfig.Sole);
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<StoreParamName, string> pParam in pParams)
		{
			form.AddField(pParam.Key.ToString(), pParam.Value);
		}
		form.AddField("mode", pMode.ToString());
		form.AddField("code", code);
		return form;
	}

	public static string getCachedString(string pUserID, string pKey)
	{
		// Cached values are served only for the user who was last loaded successfully.
		if (pUserID != lastUID)
		{
			return string.Empty;
		}
		if (lastLoadedData == null || !lastLoadedData.ContainsKey(pKey))
		{
			return string.Empty;
		}
		return lastLoadedData[pKey];
	}

	public static IEnumerator getDataFromServer(string userId)
	{
		zipLoader z = new zipLoader();
		yield return Coroutiner.StartCoroutine(z.Load(ServerConfig.uServer + ServerConfig.uProfile, userId));
		if (z.doneNorm)
		{
			lastLoadedData = z.loaded;
			lastUID = userId;
			yield break;
		}
		lastUID = string.Empty;
		if (lastLoadedData != null)
		{
			lastLoadedData.Clear();
		}
	}

	public static bool getDataFromPref(string userId, string _key = "data")
	{
		zipLoader loader = new zipLoader();
		loader.loadFromPref(userId, _key);
		if (loader.doneNorm)
		{
			lastLoadedData = loader.loaded;
			lastUID = userId;
			return true;
		}
		lastUID = string.Empty;
		if (lastLoadedData != null)
		{
			lastLoadedData.Clear();
		}
		return false;
	}

	public static IEnumerator SaveDataOnServer(string userId, Dictionary<string, string> profileData, MessageArgs pParams)
	{
		zipLoader z = new zipLoader();
		yield return Coroutiner.StartCoroutine(z.save(ServerConfig.uServer + ServerConfig.uProfile, userId, profileData, pParams));
	}

	public static void SaveDataOnPref(string userID, Dictionary<string, string> profileData, string _key = "data")
	{
		zipLoader loader = new zipLoader();
		loader.saveToPref(userID, profileData, _key);
	}

	public static IEnumerator Drop(string pUserId)
	{
		// Local preferences are wiped before the request is sent, and the app quits after the
		// response whatever its result.
		PlayerPrefs.DeleteAll();
		string uri = ServerConfig.uServer + ServerConfig.uProfile;
		ServerModeName pMode = ServerModeName.DROP;
		MessageArgs pParams = new MessageArgs { { StoreParamName.USERID, pUserId } };
		yield return new UnityEngine.WWW(uri, makeRequest(pMode, pParams));
		UnityEngine.Application.Quit();
	}

	public static IEnumerator askProfileURI(string pUserId)
	{
		ServerModeName pMode = ServerModeName.SOC_LOAD;
		MessageArgs pParams = new MessageArgs { { StoreParamName.USERID, pUserId } };
		WWWForm form = makeRequest(pMode, pParams);
		UnityEngine.WWW www = new UnityEngine.WWW(ServerConfig.uServer + ServerConfig.uProfile, form);
		yield return www;
		if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
		{
			// Set to empty when the request fails or the reply is empty.
			profileURI = www.text;
		}
		else
		{
			profileURI = string.Empty;
		}
	}
}
