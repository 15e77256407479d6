/*
 * Drives the game through its UI and engine helpers to check sign-in, friend visits, server save
 * backups, purchases, banners, analytics events, push reminders and remote error logging. One HTTP
 * listener, held in a static field, serves saves and logs from a temp folder, and its URL reaches
 * the game through the GAME_SERVER_URL environment variable. Each test first writes a sign-in
 * settings file for a user id and points FACEBOOK_SETTINGS at it, then starts the game. Engine log
 * messages are collected per test and checked with asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

using Facebook.Unity;
using Mimenia.SDK;
using Mimenia.SDK.BannerRouter;
using Mimenia.SDK.Networking;
using Prime31;
using UnityEngine;
using UnityEngine.EventSystems;

using Xunit;

using static Game;

// The jobs that talk to outside services, through their stand-ins; the profile server stand-in runs in-process.
public class SocialTests : IDisposable
{
	/// <summary>
	/// A fresh GUID in the name means saves and logs left by earlier runs are never found here.
	/// </summary>
	private static readonly string ServerFolder = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Must stay below ServerFolder: static initializers run in text order, and StartServer reads
	/// ServerFolder.
	/// </summary>
	private static readonly HttpListener Server = StartServer();

	/// <summary>
	/// xUnit builds a new instance for each test, so each test sees only the messages logged while
	/// it ran.
	/// </summary>
	private readonly List<string> log = new List<string>();

	public SocialTests()
	{
		Application.logMessageReceived += Collect;
	}

	public void Dispose()
	{
		// Without this, handlers from finished tests would keep filling lists that no test reads
		// any more.
		Application.logMessageReceived -= Collect;
		// Cleared so a later test that starts the game directly does not pick up this test's
		// settings file.
		Environment.SetEnvironmentVariable("FACEBOOK_SETTINGS", null);
		FB.LogOut();
	}

	private void Collect(string message, string stackTrace, LogType type)
	{
		log.Add(message);
	}

	private static HttpListener StartServer()
	{
		// Binding port 0 lets the OS pick a free loopback port; the probe is then stopped so the
		// server can take that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		// Set before the server starts so the game finds it on its first start.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		return GameServer.Start(url, ServerFolder);
	}

	// Starts the game as a device whose sign-in stand-in knows the user, a friend of Ann (2001) or of the friend given.
	private static void StartAs(string id, bool fresh = true, string friend = "2001")
	{
		// Reading Server forces the static initializers to run, so the server is up and its URL
		// set before the game starts.
		GC.KeepAlive(Server);
		// Signs out and drops the cached player and friends, so each start begins signed out with
		// an empty friend list.
		FB.LogOut();
		SocialManager.player = null;
		SocialManager.friends.Clear();
		string settings = Path.Combine(ServerFolder, id + ".json");
		// For example, StartAs("1009", true, "2009") writes user 1009 with a single installed
		// friend 2009.
		File.WriteAllText(settings, "{\"id\": \"" + id + "\", \"name\": \"User " + id + "\", \"friends\": [{\"id\": \"" + friend + "\", \"name\": \"Ann\", \"installed\": true}]}");
		Environment.SetEnvironmentVariable("FACEBOOK_SETTINGS", settings);
		Game.Start(fresh);
	}

	/// <summary>
	/// Opens the friends window, taps the sign-in button, then closes the window.
	/// </summary>
	private static void SignIn()
	{
		Click("GUI/UIMainInterface/friendsButton");
		Click("GUI/UIFriendsInterface/facebookButtonHolder/facebookButton");
		Click("GUI/UIFriendsInterface/closeButton");
	}

	private static int Count(int item)
	{
		return Player.Current.Items.ItemCount(item);
	}

	[Fact]
	public void SignInListsFriendsAndInvites()
	{
		StartAs("1001");
		SignIn();
		Click("GUI/UIMainInterface/friendsButton");
		// Once signed in, the sign-in button holder is hidden.
		Assert.False(EngineHost.Find("GUI/UIFriendsInterface/facebookButtonHolder").activeSelf);
		Assert.Equal("Ann", EngineHost.Find("GUI/UIFriendsInterface/friendsList/prefab(Clone)/name").GetComponent<UnityEngine.UI.Text>().text);
		Click("GUI/UIFriendsInterface/addButton");
		// The invite button must send exactly one app request.
		Assert.Single(log, line => line == "FB.AppRequest: Please Help!");
	}

	[Fact]
	public void SaveIsBackedUpToServerAtStart()
	{
		StartAs("1002");
		SignIn();
		// Signing in does not upload the save yet; the next start of the signed-in device does,
		// within a second.
		Assert.False(File.Exists(Path.Combine(ServerFolder, "1002.zip")));
		StartAs("1002", false);
		Game.Run(1f);
		Assert.True(File.Exists(Path.Combine(ServerFolder, "1002.zip")));
	}

	[Fact]
	public void VisitFriendCollectGiftAndReturnHome()
	{
		// Gives friend 2001 a named city and a save on the server: sign in, rename, quit, then
		// restart so the backup is uploaded.
		StartAs("2001");
		SignIn();
		CityBillboard.Instance.SetCityName("annville");
		EngineHost.Quit();
		StartAs("2001", false);
		Game.Run(1f);
		StartAs("1001");
		SignIn();
		// A house put in storage before the visit (the welcome tutorial keeps the player from dragging it there).
		Player.Current.Entities.AddEntityInStorage(Player.Current.Entities.GetEntity("House"));
		Click("GUI/UIMainInterface/friendsButton");
		// The invite button on the friend's row starts a visit to that friend's city.
		Click("GUI/UIFriendsInterface/friendsList/prefab(Clone)/inviteButton");
		Game.Run(3f);
		// The active player is now the friend's loaded city, not the home one.
		Assert.False(Player.Active.IsCurrent());
		Assert.True(Player.Active.Loaded);
		Assert.Equal("2001", Player.Active.UserId);

		int coins = Count(ItemDatabase.instance.basicCurrencyId);
		// The gift on the friend's city credits coins to the home player and posts a feed share to
		// the friend.
		GameCamera.instance.Tap(EngineHost.Find("FriendGift(Clone)"));
		Game.Run(3f);
		Assert.True(Count(ItemDatabase.instance.basicCurrencyId) > coins);
		Assert.Contains("FB.FeedShare to 2001: friendRewardName", log);

		// Leaving the visit through the shop button makes the home city active again, and the
		// house stored before the visit is still in storage.
		Click("GUI/UIMainInterface/shopButton");
		Game.Run(2f);
		Assert.True(Player.Active.IsCurrent());
		Assert.Equal(1, Player.Current.Entities.storageCount());
		// The home city keeps its own name.
		EngineHost.Quit();
		StartAs("1001", false);
		// After a restart the home city still has the default name, so the friend's "annville" did
		// not carry over.
		Assert.True(CityBillboard.IsDefaultName);
	}

	[Fact]
	public void FriendWithoutServerSaveCannotBeVisited()
	{
		StartAs("1009", true, "2009");
		SignIn();
		Click("GUI/UIMainInterface/friendsButton");
		Click("GUI/UIFriendsInterface/friendsList/prefab(Clone)/inviteButton");
		Game.Run(3f);
		Assert.True(Player.Active.IsCurrent());
		// A single Player under "Players" shows that no city was built for the friend.
		Assert.Single(EngineHost.Find("Players").GetComponentsInChildren<Player>());
	}

	[Fact]
	public void FriendWhoseServerSaveDoesNotOpenCannotBeVisited()
	{
		// A save locked for another user.
		File.WriteAllBytes(Path.Combine(ServerFolder, "2010.zip"), new zipLoader().getZip("2011", new Dictionary<string, string> { { "level", "5" } }));
		StartAs("1010", true, "2010");
		SignIn();
		Click("GUI/UIMainInterface/friendsButton");
		Click("GUI/UIFriendsInterface/friendsList/prefab(Clone)/inviteButton");
		Game.Run(3f);
		Assert.True(Player.Active.IsCurrent());
		Assert.Single(EngineHost.Find("Players").GetComponentsInChildren<Player>());
		// The load ends as a failed load, not in an exception.
		Assert.DoesNotContain(log, line => line.Contains("Exception"));
	}

	[Fact]
	public void UnpaidGemPurchaseCreditsNothing()
	{
		StartAs("1003");
		int gems = Count(Player.Current.Items.Gems.id);
		Click("GUI/UIMainInterface/addCrystalButton");
		Click("GUI/UIBank/bundleList/prefab(Clone)");
		// The purchase attempt fails because billing is unavailable, and no gems are credited.
		Assert.Contains("GoogleIAB: purchase of gems_100." + CurrentBundle.identifier + " failed, billing unavailable", log);
		Assert.Equal(gems, Count(Player.Current.Items.Gems.id));
	}

	[Fact]
	public void PaidOrderIsCreditedOnceAndReportedToAnalytics()
	{
		StartAs("1004");
		int gems = Count(Player.Current.Items.Gems.id);
		var purchase = new GooglePurchase { orderId = "order-1", productId = "gems_100." + CurrentBundle.identifier };
		// Reads the private static event's delegate by reflection so the test can raise a
		// successful purchase itself.
		var succeeded = (MulticastDelegate)typeof(GoogleIABManager).GetField("purchaseSucceededEvent", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		succeeded.DynamicInvoke(purchase);
		// The same order is raised twice; it must add 100 gems only once and be reported to
		// analytics only once.
		succeeded.DynamicInvoke(purchase);
		Assert.Equal(gems + 100, Count(Player.Current.Items.Gems.id));
		Assert.Single(log, line => line.StartsWith("Tapjoy purchase: gems_100." + CurrentBundle.identifier));
		Assert.Single(log, line => line.StartsWith("Tapjoy event: Monetization Purchase"));
	}

	[Fact]
	public void OfferwallHasNothingToOffer()
	{
		StartAs("1005");
		int gems = Count(Player.Current.Items.Gems.id);
		Click("GUI/UIMainInterface/freeCrystallButton");
		Assert.Contains("Tapjoy: no offers available", log);
		Assert.Equal(gems, Count(Player.Current.Items.Gems.id));
	}

	[Fact]
	public void BannersAreLoadedFromTheServer()
	{
		StartAs("1006");
		// Fifteen seconds of game time leave room for the banner list and its image to download.
		Game.Run(15f);
		LoadedFile banner = Assert.Single(BannerRouter.banners);
		Assert.Equal("More city games", banner.GetValue(FileParam.DESCR));
		// The served image is 8 pixels wide.
		Assert.Equal(8, banner.asTexture.width);

		// The back key on the city shows the banner on the exit screen; a tap on it opens its link.
		EngineHost.PressKey(KeyCode.Escape);
		Game.Run(0.5f);
		Assert.Equal("More city games", EngineHost.Find("GUI/BannerRouterWindow/bannerButton/text").GetComponent<UnityEngine.UI.Text>().text);
		Click("GUI/BannerRouterWindow/bannerButton");
		Assert.Contains("Application.OpenURL: market://details?id=com.example.othergame", log);
	}

	// The banner router's file list finds a file by its name, and saves no file that it has dropped.
	[Fact]
	public void BannerFilesAreFoundByNameAndDroppedOnesAreNotSaved()
	{
		Game.Start();
		var files = new FileLoader("test", BannerRouter.instance, string.Empty);
		LoadedFile config = files.getFile("config", FileType.SETTINGS);
		// A second lookup by the same name returns the same object.
		Assert.Same(config, files.getFile("config", FileType.SETTINGS));
		files.Serialize();
		files.Actualize();
		files.DelNonActual();
		// After Actualize and DelNonActual, the dropped config file is left out of the saved list,
		// which serializes as an empty JSON array.
		Assert.Equal("[]", files.Serialize());
	}

	[Fact]
	public void TutorialStagesAreReportedToAnalytics()
	{
		Game.Start();
		Click("GUI/UITutorialInterface/nextButton");
		Assert.Contains(log, line => line.StartsWith("Tapjoy event: Tutorial Stage_welcome"));
		// A story quest's stage is no tutorial's, and a tutorial begun after it is still reported.
		Game.StartPlaying();
		Click("GUI/UIQuestNotification/panel");
		// Cleared so the next assert sees only what the tutorial begun after the quest logs.
		log.Clear();
		EngineHost.Find("Tutorials/Welcome").GetComponent<Mimenia.SDK.Tutorial.Tutorial>().Begin();
		Game.Run(0.5f);
		Assert.Contains(log, line => line.StartsWith("Tapjoy event: Tutorial Stage_welcome"));
	}

	[Fact]
	public void SavingSchedulesPushReminders()
	{
		StartAs("1007");
		// Cleared so only reminders scheduled by the save at quit are counted.
		LocalNotification.Notifications.Clear();
		EngineHost.Quit();
		// The last reminder comes 13 days later: 13 × 24 × 60 × 60 = 1,123,200 seconds.
		Assert.Contains(LocalNotification.Notifications, n => n.delay == 13 * 24 * 60 * 60);
		// The house's job ends within a minute, and the first reminder more than four hours after it is kept too: the
		// trader's update at five o'clock when it is that far off, else the first day's.
		DateTime now = DateTime.Now, update = now.Date.AddHours(now.Hour > 5 ? 29 : 5);
		string first = (update - now).TotalSeconds > 4 * 60 * 60 + 60 ? "TRADER_UPDATE_TRD" : "NOTIF_DAY1";
		Assert.Contains(LocalNotification.Notifications, n => n.message == Language.Get(first));
	}

	[Fact]
	public void ErrorsArePostedToTheServerLog()
	{
		StartAs("1008");
		Debug.LogError("remote log check");
		Game.Run(1f);
		// The server adds the error to remote-log.txt with an "Error: " prefix.
		Assert.Contains("Error: remote log check", File.ReadAllText(Path.Combine(ServerFolder, "remote-log.txt")));
	}
}
