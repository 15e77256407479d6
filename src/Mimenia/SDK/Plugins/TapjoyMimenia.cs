using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Tapjoy = TapjoyUnity.Tapjoy;

using Mimenia.SDK.Items;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using Mimenia.SDK.Tutorial;

using Object = UnityEngine.Object;

namespace Mimenia.SDK.Plugins
{
	public class TapjoyMimenia : MonoBehaviour
	{
		[NonSerialized]
		public bool isConnected = false;

		private TutorialStage lastStage;
		private long lastTimeAdd;

		#region Методы MonoBehaviour
		/// <summary>
		/// Автоматическое ненавязчивое подключение при запуске
		/// </summary>
		void Start()
		{
			Tapjoy.OnConnectSuccess += HandleConnectSuccess;
			Tapjoy.OnConnectFailure += HandleConnectFailure;

			Tapjoy.OnViewWillOpen += HandleViewWillOpen;
			Tapjoy.OnViewDidOpen += HandleViewDidOpen;
			Tapjoy.OnViewWillClose += HandleViewWillClose;
			Tapjoy.OnViewDidClose += HandleViewDidClose;

			Tapjoy.OnGetCurrencyBalanceResponse += OnGetCurrencyBalanceResponseHandler;
			Tapjoy.OnGetCurrencyBalanceResponseFailure += OnGetCurrencyBalanceResponseFailureHandler;
			Tapjoy.OnEarnedCurrency += OnGetCurrencyEarnedHandler;

			Tapjoy.Connect();

			Player.OnAfterLoaded += OnGameLoaded;
			Player.OnLevelUp += OnLevelUp;
			TutorialStage.OnStageBegin += SendTutorialEvent;
		}

		private void OnLevelUp(Player pPlayer)
		{
			Tapjoy.SetUserLevel(Player.Current.level);
			Mimenia.SDK.BannerRouter.BannerRouter.SetEvent(RouterEvent.LevelUp, Player.Current.level.ToString());
		}

		private void OnGameLoaded(Player pPlayer, bool firstLoad)
		{
			if (!firstLoad || !pPlayer.IsCurrent()) return;
			Tapjoy.SetUserLevel(Player.Current.level);
		}

		private void SendTutorialEvent(TutorialStage _tutorialStage)
		{
			if (lastStage == null)
				StartCoroutine(TimeoutSendTutorial());
			lastStage = _tutorialStage;
		}

		private IEnumerator TimeoutSendTutorial()
		{
			yield return new WaitForSeconds(0.1f);
			if (lastStage != null)
			{
				var tut = lastStage.Root as Tutorial.Tutorial;
				if (tut == null) { lastStage = null; yield break; }
				string name = lastStage.name.Replace(' ', '_');
				Statistics.TrackEvent("Tutorial", "Stage_" + tut.SavegameKey, string.Empty, 0);
			}
			lastStage = null;
		}

		/// <summary>
		/// Отписка от событий.
		/// </summary>
		void OnDestroy()
		{
			Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
			Tapjoy.OnConnectFailure -= HandleConnectFailure;

			Tapjoy.OnViewWillOpen -= HandleViewWillOpen;
			Tapjoy.OnViewDidOpen -= HandleViewDidOpen;
			Tapjoy.OnViewWillClose -= HandleViewWillClose;
			Tapjoy.OnViewDidClose -= HandleViewDidClose;

			Tapjoy.OnGetCurrencyBalanceResponse -= OnGetCurrencyBalanceResponseHandler;
			Tapjoy.OnGetCurrencyBalanceResponseFailure -= OnGetCurrencyBalanceResponseFailureHandler;
			Tapjoy.OnEarnedCurrency -= OnGetCurrencyEarnedHandler;

			TutorialStage.OnStageBegin -= SendTutorialEvent;
		}
		#endregion

		public static void ShowOffer()
		{
			Tapjoy.ShowOffers();
		}

		IEnumerator lateAsk()
		{
			yield return new WaitForSeconds(3f);
			Tapjoy.GetCurrencyBalance();
		}
		void addItems(int balance)
		{
			if ((Clocks.time - lastTimeAdd) < 5)
			{
				StopAllCoroutines();
				StartCoroutine(lateAsk());
				return;
			}
			lastTimeAdd = Clocks.time;
			Tapjoy.SpendCurrency(balance);

			// Берем здание, имеющее интерфейс уведомления о полученных предметах
			var bank = Player.Current.Entities.GetEntity("Farm_House");

			Player.Current.Items.AddItem(
				ItemDatabase.instance.bankCurrencyId,		// идентификатор предмета
				balance,									// количество предмета
				bank != null ? bank.ViewGameObject : null,	// родительский объект для уведомления, если находим такой, если он не нужен, то передаем null
				ProcessMethod.MachineMoney,					// таблица получения/траты проверки можно подключить через аркгумент ProcessMethod
				DisplayType.Normal							// тип отображения предмета (строка/скриншот иконки)
			);

		}
		// эта функция должна реагировать на успешное получение старой и новой валюты прошлого. Сама принимает новую валюту.
		private void OnGetCurrencyEarnedHandler(string currencyName, int balance)
		{
			if (balance <= 0) return;		// Если наших новых средств меньше нуля, то выходим.
			addItems(balance);
		}
		/// <summary>
		/// Подтягиваем баланс с ТапДжойда вместе с бонусами, например за просмотр видео
		/// </summary>
		/// <param name="currencyName"></param>
		/// <param name="balance"></param>
		private void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance)
		{
			if (balance <= 0) return;		// Если наших новых средств меньше нуля, то выходим.
			addItems(balance);


		}

		/// <summary>
		/// Ошибка получения баланса
		/// </summary>
		/// <param name="errorMessage"></param>
		void OnGetCurrencyBalanceResponseFailureHandler(string errorMessage)
		{
			StartCoroutine(lateConnect());
		}

		/// <summary>
		/// Подключение к сервису Tapjoy закончилось успешно.
		/// </summary>
		public void HandleConnectSuccess()
		{
			Tapjoy.GetCurrencyBalance();
			isConnected = true;
		}

		/// <summary>
		/// Подключение к сервису Tapjoy потерпело неудачу.
		/// </summary>
		public void HandleConnectFailure()
		{
			StartCoroutine(lateConnect());
		}

		IEnumerator lateConnect()
		{
			yield return new WaitForSeconds(10f);
			Tapjoy.Connect();
		}

		/// <summary>
		/// Вьюха Tapjoy собирается показываться.
		/// </summary>
		public void HandleViewWillOpen(int viewType)
		{
		}

		/// <summary>
		/// Вьюха Tapjoy только что показалась.
		/// </summary>
		public void HandleViewDidOpen(int viewType)
		{
		}

		/// <summary>
		/// Вьюха Tapjoy собирается скрываться.
		/// </summary>
		public void HandleViewWillClose(int viewType)
		{
		}

		/// <summary>
		/// Вьюха Tapjoy только что скрылась.
		/// </summary>
		public void HandleViewDidClose(int viewType)
		{
			Tapjoy.GetCurrencyBalance();
		}

	}
}
