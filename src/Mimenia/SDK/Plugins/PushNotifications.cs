/*
 * Rebuilds local notifications on every player save: one reminder per job category with builders
 * sharing one, daily reminders for days one to thirteen, and trader arrival and 05:00 refresh
 * reminders. Candidates are sorted by time and thinned to gaps over four hours, then scheduled on
 * Android only. Statistics forwards purchases and events to Tapjoy with the player's level.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Tapjoy = TapjoyUnity.Tapjoy;

using Mimenia.SDK.Items;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.GUI.Window;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Tutorial;

using Object = UnityEngine.Object;

namespace Mimenia.SDK.Plugins
{
	public class PushNotifications : UnityEngine.MonoBehaviour
	{
		public const string GameName = "Cartoon City";
		public static PushNotifications instance = null;
		public static int nextSec;

		private uint keylessCounter = 0;
		/// <summary>
		/// Minimum gap between scheduled notifications in seconds: 4 × 60 × 60 = 14400, four hours.
		/// </summary>
		private int minNextTime = 4 * 60 * 60;

		private readonly Dictionary<string, TimeState> states = new Dictionary<string, TimeState>();

		public class TimeState
		{
			public long TimeTillEvent;
			public string Message;

			public TimeState(string _message, long _timeTillEvent)
			{
				Message = _message;
				TimeTillEvent = _timeTillEvent;
			}
		}

		private void GenPushes()
		{
			states.Clear();

			long now = Clocks.time;
			List<EntityBase> entities = Player.Current.Entities.GetEntities();
			foreach (EntityBase entity in entities)
			{
				ComponentJobQueueData jq = entity.GetData<ComponentJobQueueData>();
				if (jq == null || !jq.GotJob()) continue;
				EntityJob job = jq.GetCurrentJob();
				// Every builder uses the key build, so only the one finishing last is announced,
				// with its localized name.
				if (entity is EntityBuilder)
				{
					NotificationPush("build", job.endingTime - now, "NOTIF_BUILD", entity.EntityData.name.CapitalLocalize());
					continue;
				}
				EntityCategory category = entity.EntityData.Category;
				// Other producers are keyed by category, keeping the latest ending job of each
				// category.
				NotificationPush(category.ToString(), job.endingTime - now, "NOTIF_" + category.ToString());
			}

			// Keyless reminders one to thirteen days ahead; for example, i = 2 gives 172800
			// seconds.
			for (int i = 1; i < 14; i++)
				NotificationPush(i * 24 * 60 * 60, "NOTIF_DAY" + i);

			DateTime currDate = DateTime.Now;

			foreach (Trader trader in Trader.Traders)
			{
				if (string.IsNullOrEmpty(trader.SaveKey)) continue;
				if (trader.NextAvailable > currDate)
					NotificationPush((long)(trader.NextAvailable - currDate).TotalSeconds, "TRADER_ARIVE_" + trader.SaveKey.ToUpper());
				// Next 05:00: at 14:00 it is tomorrow, 54000 seconds away; at 03:00 it is today,
				// 7200 seconds away.
				DateTime dt = new DateTime(currDate.Year, currDate.Month, currDate.Day, 5, 0, 0);
				if (currDate.Hour > 5)
					dt = dt.AddDays(1);
				NotificationPush((long)(dt - currDate).TotalSeconds, "TRADER_UPDATE_" + trader.SaveKey.ToUpper());
			}

			var notifications = states.Values.ToList();
			// Ascending by seconds left, so the loop below sees the earliest first.
			notifications.Sort(CompByTime);

			states.Clear();
			keylessCounter = 0;

			int pId = 1;
			TimeState dummyNotif = null;
			long lastTime = 0;

			// Until something is scheduled, the latest candidate within four hours is held and
			// scheduled once a later one lies over four hours out, which must then clear four
			// hours after it; later ones within four hours of the last scheduled are skipped.
			// Example 1h, 2h, 5h, 7h: 2h gets id 1, 5h is skipped, 7h gets id 2.
			foreach (TimeState current in notifications)
			{
				if (lastTime == 0 && dummyNotif != null)
				{
					if (current.TimeTillEvent - lastTime > minNextTime)
					{
						if (SetNotif(dummyNotif, pId))
						{
							pId++;
							lastTime = dummyNotif.TimeTillEvent;
						}
					}
				}
				if (current.TimeTillEvent - lastTime > minNextTime)
				{
					if (SetNotif(current, pId))
					{
						pId++;
						lastTime = current.TimeTillEvent;
					}
				}
				else
					dummyNotif = current;
			}
		}

		/// <summary>
		/// Keeps the later time for a repeated key and returns true only when storing or replacing;
		/// farms ending at 600 and 1800 seconds leave one Farm entry at 1800.
		/// </summary>
		private bool NotificationPush(string _key, long _timeTillEvent, string _messageTag, params string[] _tagValues)
		{
			TimeState state;
			if (states.TryGetValue(_key, out state))
			{
				if (_timeTillEvent > state.TimeTillEvent)
				{
					state.TimeTillEvent = _timeTillEvent;
					state.Message = Language.Get(_messageTag, _tagValues);
					return true;
				}
			}
			else
			{
				states.Add(_key, new TimeState(Language.Get(_messageTag, _tagValues), _timeTillEvent));
				return true;
			}
			return false;
		}

		private void NotificationPush(long _timeTillEvent, string _messageTag, params string[] _tagValues)
		{
			// The counter gives each keyless reminder a distinct key for this run; it is reset
			// after sorting.
			states.Add((keylessCounter++).ToString(), new TimeState(Language.Get(_messageTag, _tagValues), _timeTillEvent));
		}

		private bool SetNotif(TimeState _notif, int _pId)
		{
			scheduleLocalNotification(_notif.Message, _notif.TimeTillEvent, _pId);
			return true;
		}

		public static int CompByTime(TimeState x, TimeState y)
		{
			// The sign of the long difference gives -1, 0 or 1 without narrowing it to int.
			return Math.Sign(x.TimeTillEvent - y.TimeTillEvent);
		}

		private void Awake()
		{
			Player.OnSaved += _player => GenPushes();
		}

		void OnEnable()
		{
			clearLocalNotifications();
		}

		void Start()
		{
			instance = this;
			if (Application.platform != RuntimePlatform.Android) return;
			clearLocalNotifications();
		}

		public void clearLocalNotifications()
		{

		}

		public void scheduleLocalNotification(string message, long seconds, int ID)
		{
			if (Application.platform != RuntimePlatform.Android) return;
			LocalNotification.SendNotification(ID, seconds, GameName, message, Color.white, true, true, true, string.Empty,
				LocalNotification.NotificationExecuteMode.ExactAndAllowWhileIdle);
		}
	}


	/// <summary>
	/// Отправлялка событий и покупок для статистики.
	/// </summary>
	public static class Statistics
	{
		public static void TrackPurchase(Mimenia.SDK.IAP.virtualGood pGood)
		{
			float price;
			// A price that does not parse is sent as 0; the currency is fixed to USD.
			float.TryParse(pGood.price, out price);
			Tapjoy.TrackPurchase(pGood.tag, "USD", price, null);
			Tapjoy.TrackEvent("Monetization", "Purchase", UIBank.statisticTag, pGood.tag, "Level", Player.Current.level);
		}

		/// <summary>
		/// Отправляет событие в статистику.
		/// </summary>
		/// <param name="pCategory">Категория события.</param>
		/// <param name="pEvent">Тип события.</param>
		/// <param name="pEntity">Тип сущности или специальная метка события.</param>
		/// <param name="pAmount">Количество данных.</param>
		public static void TrackEvent(string pCategory, string pEvent, string pEntity, int pAmount)
		{
			// With no entity given, an event written as name:entity is split, so Build: Farm
			// becomes Build and Farm; any further parts are ignored.
			if (string.IsNullOrEmpty(pEntity) && pEvent.Contains(":"))
			{
				string[] tmp = pEvent.Split(':');
				pEvent = tmp[0].Trim();
				pEntity = tmp[1].Trim();
			}
			Tapjoy.TrackEvent(pCategory, pEvent, pEntity, string.Empty, "Level", Player.Current.level, "Amount", pAmount);
		}
	}
}
