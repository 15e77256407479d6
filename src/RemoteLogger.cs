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
		int num;
		while ((num = stringReader.Read()) != -1)
		{
			if ((num >= 48 && num <= 57) || (num >= 65 && num <= 90) || (num >= 97 && num <= 122))
			{
				stringWriter.Write((char)num);
			}
			else if (num == 32)
			{
				stringWriter.Write("+");
			}
			else
			{
				stringWriter.Write("%{0:x2}", num);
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
			if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
			{
				string text = UnityEngine.Application.platform + (BundleManager.isAmazon ? " Amazon" : " Google");
				string text2 = url + "?l=" + UrlEncode(logString) + "&s=" + UrlEncode(stackTrace) + "&t=" + type + "&m=" + UrlEncode(UnityEngine.SystemInfo.deviceModel) + "&p=" + UrlEncode(text) + "&v=\"" + UrlEncode(CurrentBundle.version) + "\"";
				UnityEngine.WWW www = new UnityEngine.WWW(text2);
				StartCoroutine(WaitForRequest(www));
			}
		}
	}
}
