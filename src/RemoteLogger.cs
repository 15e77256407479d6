/*
 * Forwards Unity errors and exceptions to a remote log endpoint. Awake subscribes to
 * Application.logMessageReceived, and each error becomes a GET request. Its query carries the
 * message, stack trace, log type, device model, platform and bundle version, each encoded by a
 * local URL encoder.
 */
using System;
using System.Collections;
using System.IO;
using Mimenia.SDK.Config;
using Mimenia.SDK.Tools;
using UnityEngine;

public class RemoteLogger : MonoBehaviour
{
	public static RemoteLogger instance;

	private string url = ServerConfig.uServer + "log";

	private string UrlEncode(string instring)
	{
		StringReader stringReader = new StringReader(instring);
		StringWriter stringWriter = new StringWriter();
		int code;
		while ((code = stringReader.Read()) != -1)
		{
			// ASCII digits and letters pass through, space becomes '+', and any other character
			// becomes '%' and its code in lowercase hex of at least two digits, so '/' becomes
			// "%2f".
			if ((code >= 48 && code <= 57) || (code >= 65 && code <= 90) || (code >= 97 && code <= 122))
			{
				stringWriter.Write((char)code);
			}
			else if (code == 32)
			{
				stringWriter.Write("+");
			}
			else
			{
				stringWriter.Write("%{0:x2}", code);
			}
		}
		return stringWriter.ToString();
	}

	private IEnumerator WaitForRequest(UnityEngine.WWW www)
	{
		yield return www;
	}

	public void Awake()
	{
		UnityEngine.Application.logMessageReceived += HandleLog;
	}

	private void HandleLog(string logString, string stackTrace, UnityEngine.LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			// When no network is reachable the message is dropped, not queued.
			if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
			{
				string platformName = UnityEngine.Application.platform + (BundleManager.isAmazon ? " Amazon" : " Google");
				string requestUrl = url + "?l=" + UrlEncode(logString) + "&s=" + UrlEncode(stackTrace) + "&t=" + type + "&m=" + UrlEncode(UnityEngine.SystemInfo.deviceModel) + "&p=" + UrlEncode(platformName) + "&v=\"" + UrlEncode(CurrentBundle.version) + "\"";
				UnityEngine.WWW www = new UnityEngine.WWW(requestUrl);
				// The coroutine only waits for the request to finish; the reply is ignored.
				StartCoroutine(WaitForRequest(www));
			}
		}
	}
}
