/*
 * Init sets GPGID to a dash for the Default app name. Every path through Init logs that the
 * application is not configured.
 */
using UnityEngine;

namespace Mimenia.SDK.Config
{
	public static class Config
	{
		public static string GPGID;

		public static void Init(AppNames pName)
		{
			switch (pName)
			{
				case AppNames.Default:
				{
					Config.GPGID = "-";
					Debug.LogError("Application not configured!");
					return;
				}
			}
			Debug.LogError("Application not configured!");
		}
	}
}
