using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Ranked PvP (jobs 17 and 20 to 25) through the program's own classes, against the ranking server stand-in started
/// here on a free loopback port, with the settings pointed at it (and a room server for the lobby's connection).
/// </summary>
public class PvpTests : IDisposable
{
	static readonly int RoomPort = StartRoomServer();

	/// <summary>Midnight UTC between a Wednesday and a Thursday: the tournament (Monday to Sunday 23:00) is open.</summary>
	static readonly DateTime Wednesday = new DateTime(2026, 12, 10, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>When that week's tournament closes; the next opens an hour later.</summary>
	static readonly DateTime CloseAt = new DateTime(2026, 12, 13, 23, 0, 0, DateTimeKind.Utc);

	readonly int _port = FreePort();
	readonly PvpServer _server;
	DateTime _now = Wednesday.AddHours(-12);

	public PvpTests()
	{
		_server = new PvpServer(_port);
		_server.Clock = () => _now;
		_server.Start();
	}

	public void Dispose()
	{
		_server.Dispose();
	}

	/// <summary>A start (or, with an earlier run's folder, a restart) signed out, then the home screen.</summary>
	string BootHome(string dataFolder = null)
	{
		dataFolder = dataFolder ?? GameRun.NewDataFolder();
		ASocial.PlayGameServices.SignOut();
		GameRun.Boot(dataFolder);
		GameManager game = GameManager.Instance;
		game.LateGameConst.PVPServerAddrLive = "http://127.0.0.1:" + _port + "/v1/private/pvp";
		game.LateGameConst.PVPServerAddrStage = game.LateGameConst.PVPServerAddrLive;
		PhotonNetwork.PhotonServerSettings.ServerPort = RoomPort;
		game.PlayerProfile.ServerAreaHaveSelected = true;
		game.PlayerProfile.TutorialLevelFinished = true;
		game.PlayerProfile.TutorialUIFinished = true;
		game.GotoState(GameManager.State.HOME);
		RunUntil(() => MainMenuController.Instance != null && PvPUIController.Instance != null);
		return dataFolder;
	}

	/// <summary>Runs frames a few milliseconds apart for that long on the clock, so that replies on their way come in.</summary>
	static void RunFor(double seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end)
		{
			Engine.Frame();
			Thread.Sleep(5);
		}
	}

	static void Tap(AutoSpriteControlBase control)
	{
		Assert.True(control.Tap());
		Engine.Frame();
	}

	static string Text(string id)
	{
		return LanguageTextManager.GetString(id);
	}

	/// <summary>The ranked lobby from the main menu; a first visit links the account (the popup's Yes).</summary>
	static void EnterRankedLobby()
	{
		MainMenuController.Instance.gotoPvPLobby();
		PopupManager popup = PopupManager.Instance;
		RunUntil(() => PvPUIController.Instance.IsShowing || popup._message.Text == Text("IDS_PLAYER_NAME_GC_CONFIRM_ANDROID"));
		if (!PvPUIController.Instance.IsShowing)
		{
			Tap(popup._leftButton);
			RunUntil(() => PvPUIController.Instance.IsShowing);
		}
		RunUntil(() => PvPManager.Instance.HasEnterPvP);
	}

	/// <summary>One ranked match: its token, rounds won and lost as given, the settlement and the server's reply.</summary>
	PvpServer.Player PlayMatch(int roundsWon, int roundsLost, PvPManager.Result lastRound)
	{
		PvPManager pvp = PvPManager.Instance;
		PvpServer.Player record = _server.Find(HttpManager.Instance.GCID);
		int settled = record.Win + record.Lose + record.Draw;
		pvp.OtherRankScore = 0;
		pvp.startBattle();
		RunUntil(() => pvp.TokenInRank != string.Empty);
		pvp.roundWinTimes = roundsWon;
		pvp.roundLoseTimes = roundsLost;
		pvp.curRoundResult = lastRound;
		pvp.Settle();
		RunUntil(() => record.Win + record.Lose + record.Draw == settled + 1);
		RunUntil(() => pvp.Score == record.Score);
		return record;
	}

	/// <summary>A request as HttpManager sends it, encoded and decoded by HttpMeta: other players of the server.</summary>
	HttpMeta Post(string method, params string[] keysAndValues)
	{
		HttpMeta meta = new HttpMeta(method, false);
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			meta.addParam(keysAndValues[i], keysAndValues[i + 1]);
		}
		using (HttpClient client = new HttpClient())
		{
			FormUrlEncodedContent form = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("data", meta.encode()) });
			string text = client.PostAsync("http://127.0.0.1:" + _port + "/v1/private/pvp", form).Result.Content.ReadAsStringAsync().Result;
			return new HttpMeta(text, true);
		}
	}

	void Rival(string gcId, int score)
	{
		Post("bind_mac", "gc_id", gcId, "mac_id", "mac_" + gcId);
		HttpMeta token = Post("get_token", "scores", "0", "gc_id", gcId, "mac_id", "mac_" + gcId);
		HttpMeta settle = Post("settle", "result", "2", "scores", score.ToString(), "token", token.getString("hash_key"), "t", token.getString("t"),
			"gc_id", gcId, "mac_id", "mac_" + gcId);
		Assert.Equal("settle", settle.OP);
		Assert.Equal(score, settle.getInt("scores"));
		settle.getInt("missing");
		Assert.True(settle.isError());
	}

	[Fact]
	public void EnteringTheRankedLobbyAsksToLinkTheAccountBindsItAndShowsTheLobbyWithTheDaysScore()
	{
		string data = BootHome();
		PvPManager pvp = PvPManager.Instance;
		EnterRankedLobby();

		PvpServer.Player record = _server.Find("local_player");
		Assert.Equal("local_player", HttpManager.Instance.GCID);
		Assert.Equal(GameManager.Instance.PlayerProfile.OpenUDID, record.Mac);
		RunUntil(() => pvp.Score == PvpServer.DailyScore);
		Assert.Equal(PvpServer.DailyScore, record.Score);
		Assert.Equal(pvp.MaxTimes, pvp.LeftTimes);
		Assert.Equal("# 1", PvPUIController.Instance._rankNum.Text);
		Assert.Equal(PvpServer.DailyScore.ToString(), PvPUIController.Instance._scoreNum.Text);

		// A restart on this device finds the link and opens the lobby without asking; the day's score is taken.
		BootHome(data);
		EnterRankedLobby();
		RunFor(0.5);
		Assert.Equal(PvpServer.DailyScore, PvPManager.Instance.Score);
		Assert.Equal(PvpServer.DailyScore, record.Score);
	}

	[Fact]
	public void ThePracticeLobbyShowsItsHintAndNoneOfTheRankedControls()
	{
		BootHome();
		Engine.Execute("tap _multiplayerBtn");
		Engine.Execute("tap _multiBtnGameCenter");
		PvPUIController lobby = PvPUIController.Instance;
		Assert.True(lobby.IsShowing);
		Assert.True(lobby._practiceDes.gameObject.activeInHierarchy);
		Assert.False(lobby._rankBtn.gameObject.activeInHierarchy || lobby._energyText.gameObject.activeInHierarchy);
	}

	[Fact]
	public void SettlingAMatchSendsTheMatchResultAndMovesScoreEnergyAndCoins()
	{
		BootHome();
		EnterRankedLobby();
		PvPManager pvp = PvPManager.Instance;
		RunUntil(() => pvp.Score == PvpServer.DailyScore);
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		int coins = profile.CurrentSoftCurrency;

		// Won two rounds to one, the last one lost: a win, worth 3 * (51 - (50 - 0) / 10) = 138 below 500 points.
		PvpServer.Player record = PlayMatch(2, 1, PvPManager.Result.E_LOSE);
		Assert.Equal(1, record.Win);
		Assert.Equal(0, record.Lose);
		Assert.Equal(PvpServer.DailyScore + 138, record.Score);
		Assert.Equal(PvpServer.DailyScore + 138, pvp.Score);
		Assert.Equal(pvp.MaxTimes - 1, record.Power);
		Assert.Equal(pvp.MaxTimes - 1, pvp.LeftTimes);
		Assert.Equal(coins + 300, profile.CurrentSoftCurrency);
		Assert.Equal(1, profile.DailyPvPTime);

		// Lost one to two, the last one won: a loss, 51 + (188 - 0) / 10 = 69 off; it pays 100 coins.
		record = PlayMatch(1, 2, PvPManager.Result.E_WIN);
		Assert.Equal(1, record.Lose);
		Assert.Equal(PvpServer.DailyScore + 138 - 69, record.Score);
		Assert.Equal(PvpServer.DailyScore + 138 - 69, pvp.Score);
		Assert.Equal(pvp.MaxTimes - 2, pvp.LeftTimes);
		Assert.Equal(coins + 400, profile.CurrentSoftCurrency);

		// Dropping out of a match counts as a loss, whatever the last round was.
		pvp.startBattle();
		RunUntil(() => pvp.TokenInRank != string.Empty);
		pvp.curRoundResult = PvPManager.Result.E_WIN;
		pvp.OnSelfDisconnected();
		RunUntil(() => record.Lose == 2);
		RunUntil(() => pvp.Score == record.Score);
		Assert.Equal(1, record.Win);
		Assert.Equal(pvp.MaxTimes - 3, record.Power);
	}

	[Fact]
	public void ASearchHostsARoomTheJoinerStartsTheMatchAndRoundsEndByAFallOrTheHostsClock()
	{
		BootHome();
		RunFor(0.3);
		Engine.Execute("tap _multiplayerBtn");
		EnterRankedLobby();
		PvPManager pvp = PvPManager.Instance;
		RunUntil(() => pvp.Score == PvpServer.DailyScore);
		PvpServer.Player record = _server.Find(HttpManager.Instance.GCID);

		// No room to join: the search hosts one, and an opponent joining it starts the match on both sides.
		RunUntil(() => PopupManager.Instance._middleButton.Tap());
		RunUntil(() => PvPUIController.Instance._startBtn.Tap());
		RunUntil(() => PhotonNetwork.room != null && PhotonNetwork.isMasterClient);
		using (CoopTests.Peer rival = new CoopTests.Peer(RoomPort, "_pvp_mode"))
		{
			JsonData props = new JsonData();
			props["PVPSCORE"] = PvpServer.DailyScore.ToString();
			rival.Join(PhotonNetwork.room.name, props);
			JsonData mine = rival.Await("rpc", m => (string)m["method"] == "OnRPCNetworkInstanceObjectByPhoton");
			Assert.Equal("combat", Application.loadedLevelName);
			Assert.False(PhotonNetwork.room.open);

			// The rival's warrior stands within reach; a strike on it goes to the rival's side.
			int a = rival.Actor, prefix = (int)mine["prefix"];
			rival.Rpc(1, "OnRPCNetworkInstanceObjectByPhoton", "Others", prefix, CoopTests.ViewId(a * 1000 + 1, a), CoopTests.ViewId(a * 1000 + 2, a),
				CoopTests.ViewId(a * 1000 + 3, a), new JsonData("PlayerWarrior"), CoopTests.Vector(-2f, 0f, 0f), CoopTests.Rotation(0f, 0f, 0f));
			RunUntil(() => CombatController.Instance.Opponents.Count == 1);
			Engine.Execute("button Attack down");
			Engine.Execute("button Attack up");
			Assert.Equal(20.0, (double)rival.Await("rpc", m => (string)m["method"] == NetworkComponentController.HIT_METHOD)["args"][0]);

			// Round one: the rival reports its fall. Round two: this side's clock runs out, a draw here and, told so, on
			// the rival's side. Round three: another fall; two rounds won of three settle the match as a win.
			RunUntil(() => CombatController.Instance.PlayerAcceptInput);
			rival.Rpc(a * 1000 + 3, NetworkComponentController.HIT_POINTS_METHOD, "Others", prefix, new JsonData(0.0));
			RunUntil(() => pvp.roundWinTimes == 1);
			RunUntil(() => CombatController.Instance.PlayerAcceptInput);
			Engine.Wait(61f);
			rival.Await("rpc", m => (string)m["method"] == NetworkComponentController.ROUND_OVER_METHOD);
			Assert.Equal(1, pvp.roundDrawTimes);
			RunUntil(() => CombatController.Instance.PlayerAcceptInput);
			rival.Rpc(a * 1000 + 3, NetworkComponentController.HIT_POINTS_METHOD, "Others", prefix, new JsonData(0.0));
			RunUntil(() => record.Win == 1);
			RunUntil(() => Application.loadedLevelName == "home" && PvPUIController.Instance != null && PvPUIController.Instance.IsShowing);
			Assert.Equal(pvp.MaxTimes - 1, pvp.LeftTimes);

			// A win over a player of equal score: 3 * 51 points; both of the rival's falls are reported as kills.
			Assert.Equal(PvpServer.DailyScore + 153, record.Score);
			Assert.Equal(2, Social.ReportedScores["leaderboard_pvp_kill"]);
		}
	}

	[Fact]
	public void CancellingASearchLeavesTheRoomAndGivesTheStartButtonBackEachTimeAndALaterSearchJoinsAWaitingRoom()
	{
		BootHome();
		RunFor(0.3);
		Engine.Execute("tap _multiplayerBtn");
		EnterRankedLobby();
		RunUntil(() => PopupManager.Instance._middleButton.Tap());
		PvPUIController lobby = PvPUIController.Instance;
		for (int search = 0; search < 2; search++)
		{
			RunUntil(() => lobby._startBtn.Tap());
			RunUntil(() => PhotonNetwork.room != null);
			Assert.Equal(Text("IDS_PVP_CANCEL"), lobby._startBtnText.Text);
			Tap(lobby._startBtn);
			RunUntil(() => lobby._startBtnText.Text == Text("IDS_PVP_BATTLE_START") && lobby._startBtn.controlIsEnabled);
			Assert.Null(PhotonNetwork.room);
		}

		// A later search in the same visit still looks at the room list and joins a waiting player's room.
		using (CoopTests.Peer waiting = new CoopTests.Peer(RoomPort, "_pvp_mode"))
		{
			waiting.Create("waiting", PvPManager.Instance.getLevelId(), 2);
			RunUntil(() => PhotonNetwork.GetRoomList().Length == 1);
			Tap(lobby._startBtn);
			RunUntil(() => PhotonNetwork.room != null);
			Assert.Equal("waiting", PhotonNetwork.room.name);
		}
	}

	[Fact]
	public void BuyingEnergySpendsHardCurrencyOnlyWhenTheServerTakesTheTokenAndFillsIt()
	{
		BootHome();
		EnterRankedLobby();
		PvPManager pvp = PvPManager.Instance;
		PlayMatch(2, 0, PvPManager.Result.E_WIN);
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		PopupManager popup = PopupManager.Instance;
		int cost = pvp.getAddPowerCost();

		profile.CurrentHardCurrency = cost - 1;
		Tap(PvPUIController.Instance._addPower);
		Assert.Contains(cost + " gems", popup._message.Text);
		Tap(popup._leftButton);
		Assert.Equal(Text("IDS_HC_NOT_ENOUGH"), popup._message.Text);
		RunFor(0.5);
		Assert.Equal(cost - 1, profile.CurrentHardCurrency);
		Assert.Equal(pvp.MaxTimes - 1, pvp.LeftTimes);

		profile.CurrentHardCurrency = cost + 5;
		Tap(PvPUIController.Instance._addPower);
		Tap(popup._leftButton);
		RunUntil(() => pvp.LeftTimes == pvp.MaxTimes);
		Assert.Equal(5, profile.CurrentHardCurrency);
		Assert.Equal(pvp.MaxTimes, _server.Find("local_player").Power);
		Assert.Equal(1, profile.AddPowerTimes);
		Assert.False(PvPUIController.Instance._addPower.controlIsEnabled);
	}

	[Fact]
	public void TheLeaderboardShowsTenRowsAPageWithNamesTheOwnRowAndTheNextPageOnASwipe()
	{
		BootHome();
		EnterRankedLobby();
		RunUntil(() => PvPManager.Instance.Score == PvpServer.DailyScore);
		for (int i = 1; i <= 11; i++)
		{
			Rival("rival_" + i, 100 * i);
		}

		Tap(PvPUIController.Instance._rankBtn);
		PvPRankController rank = PvPRankController.Instance;
		RunUntil(() => rank.isShow() && rank._gcUI.IsFinishLoading);
		Engine.Frame();
		PvPRankItemController first = rank._rankAnchor.GetChild(0).GetComponent<PvPRankItemController>();
		PvPRankItemController last = rank._rankAnchor.GetChild(9).GetComponent<PvPRankItemController>();
		Assert.Equal("#1", first._rank.Text);
		Assert.Equal("1100", first._score.Text);
		Assert.Equal("rival_11", first._failText.Text);
		Assert.Equal("#10", last._rank.Text);
		Assert.Equal("rival_2", last._failText.Text);
		Assert.Equal("#12", rank._selfController._rank.Text);
		Assert.Equal(PvpServer.DailyScore.ToString(), rank._selfController._score.Text);
		Assert.Equal(12, PvPManager.Instance.RankLength);

		// A steep upward swipe over the list turns to the second page: the last rival and the player's own name.
		Engine.Execute("touch 0 Began 100 100");
		Tap(rank._listBtn);
		Input.SetTouch(0, TouchPhase.Ended, new Vector2(105f, 300f));
		Input.SetKey(KeyCode.Mouse0, true);
		Input.SetKey(KeyCode.Mouse0, false);
		Engine.Frame();
		RunUntil(() => rank._gcUI.IsFinishLoading);
		Engine.Frame();
		Assert.Equal("#11", first._rank.Text);
		Assert.Equal("rival_1", first._failText.Text);
		PvPRankItemController own = rank._rankAnchor.GetChild(1).GetComponent<PvPRankItemController>();
		Assert.Equal("#12", own._rank.Text);
		Assert.Equal(ASocial.PlayGameServices.GetDisplayName(), own._failText.Text);
		Assert.False(rank._rankAnchor.GetChild(2).gameObject.activeSelf);

		// The back key closes the prize detail alone, then the board, and leaves the lobby open.
		Tap(rank._detailBtn);
		Engine.Execute("key Escape");
		Assert.True(rank.isShow());
		Assert.False(HomeUIController.Instance.isShowingCompare);
		Engine.Execute("key Escape");
		Assert.False(rank.isShow());
		Assert.True(PvPUIController.Instance.IsShowing);
	}

	[Fact]
	public void TheDailyRewardIsClaimedOnceAfterTheDaysMatchesAndTheMatchesTierAfterTheServerCountsThem()
	{
		BootHome();
		EnterRankedLobby();
		PvPManager pvp = PvPManager.Instance;
		for (int i = 0; i < pvp.DailyRewardTimes; i++)
		{
			PlayMatch(2, 0, PvPManager.Result.E_WIN);
		}
		PvPUIController.Instance.hide();
		EnterRankedLobby();
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		int gems = profile.CurrentHardCurrency;

		Tap(PvPUIController.Instance._rewardBtn);
		PvPRewardListController rewards = PvPRewardListController.Instance;
		Assert.True(rewards._dailyRewardBtn.controlIsEnabled);
		Tap(rewards._dailyRewardBtn);
		Assert.Equal(gems + pvp.DailyReward, profile.CurrentHardCurrency);
		Assert.True(profile.HasGetPvPDailyReward);
		Assert.False(rewards._dailyRewardBtn.controlIsEnabled);

		// Three matches reach the first tier; the server confirms the count before the gems are given.
		Assert.Equal(5, pvp.CurrentPvPTimesReward);
		Assert.True(rewards._totalTimeRewardBtn.controlIsEnabled);
		Tap(rewards._totalTimeRewardBtn);
		RunUntil(() => profile.HasGetPvPTimeReward);
		Assert.Equal(gems + pvp.DailyReward + 5, profile.CurrentHardCurrency);
		Assert.False(rewards._totalTimeRewardBtn.controlIsEnabled);
	}

	[Fact]
	public void TheTournamentClockClosesTheRankingAndTheNextTournamentHandsOverTheTopAward()
	{
		// Half a minute before the close: a player of this tournament, back on the main menu, which shows its clock.
		_now = CloseAt.AddSeconds(-30);
		string data = BootHome();
		EnterRankedLobby();
		PvPUIController.Instance.hide();
		MainMenuController menu = MainMenuController.Instance;
		PvPManager pvp = PvPManager.Instance;
		RunUntil(() => menu._pvpTimer.curTime > 0f);
		RunFor(0.5);
		Assert.False(pvp.IsRankClose);
		Assert.Equal(Text("IDS_PVP_LOBBY"), menu._dailyMissionText.Text);
		Assert.Matches(@"^00:00:[0-3]\d$", menu._pvpTimerText.Text);

		// The clock runs out: the server has closed the tournament, the menu counts down to the next one.
		_now = CloseAt.AddSeconds(5);
		Engine.Wait(menu._pvpTimer.curTime + 0.1f);
		RunUntil(() => menu._dailyMissionText.Text == Text("IDS_PVP_TOURNAMENT_START"));
		Assert.True(pvp.IsRankClose);
		Assert.True(menu._pvpTimer.curTime > 3000f);

		EnterRankedLobby();
		Tap(PvPUIController.Instance._rankBtn);
		RunUntil(() => PopupManager.Instance._message.Text == Text("IDS_PVP_TOURNAMENT_END"));

		// The next week: the first of the last one gets rank 1's pack and the top item at the next visit.
		_now = CloseAt.AddHours(1).AddSeconds(10);
		PlayerProfile saved = GameManager.Instance.PlayerProfile;
		int gems = saved.CurrentHardCurrency, coins = saved.CurrentSoftCurrency;
		BootHome(data);
		EnterRankedLobby();
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		Assert.Equal(gems + 100, profile.CurrentHardCurrency);
		Assert.Equal(coins + 20000, profile.CurrentSoftCurrency);
		Assert.Contains(profile.PlayerInventory.Items, item => item._itemId == PvpServer.TopRewardItem);
		Assert.Equal("100", PvPRewardPanelControl.Instance._hc.Text);
		RunUntil(() => PvPManager.Instance.Score == PvpServer.DailyScore);
		Assert.Null(_server.Find("local_player").Award);

		// The board left on last week's tab opens again on this week's, with its page bar.
		Tap(PvPUIController.Instance._rankBtn);
		PvPRankController rank = PvPRankController.Instance;
		RunUntil(() => rank.isShow() && rank._gcUI.IsFinishLoading);
		Tap(rank._lastWeekTab);
		Assert.True(rank._slideBar._knob.IsHidden());
		Tap(rank._back);
		Tap(PvPUIController.Instance._rankBtn);
		Assert.True(rank.isShow());
		Assert.False(rank._slideBar._knob.IsHidden());
	}

	[Fact]
	public void TheTournamentClockIsAskedForAgainEveryHalfMinuteWhileItTimesOutAndARequestBehindItWaits()
	{
		BootHome();
		EnterRankedLobby();
		RunUntil(() => PvPManager.Instance.Score == PvpServer.DailyScore);
		PvPUIController.Instance.hide();
		MainMenuController menu = MainMenuController.Instance;
		RunUntil(() => menu._pvpTimer.curTime > 0f);
		LateGameConst settings = GameManager.Instance.LateGameConst;
		string live = settings.PVPServerAddrLive;
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		string silentAddress = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/v1/private/pvp";
		_now = _now.AddHours(1);

		// The ask goes to a server that never answers, another request waits behind it; it times out, and so does the
		// ask again half a minute later. The third ask, to the live server, brings the clock an hour on.
		settings.PVPServerAddrLive = silentAddress;
		HttpManager.Instance.requestRankTime();
		Engine.Frame();
		settings.PVPServerAddrLive = live;
		HttpManager.Instance.requestIsBindID();
		Engine.Wait(20.5f);
		RunFor(0.5);
		settings.PVPServerAddrLive = silentAddress;
		Engine.Wait(50.5f);
		settings.PVPServerAddrLive = live;
		float before = menu._pvpTimer.curTime;
		Engine.Wait(30.5f);
		RunUntil(() => menu._pvpTimer.curTime < before - 3000f);
		silent.Stop();
	}

	[Fact]
	public void TheDaysScoreComesOnceADayAndTheDaysEndClearsTheDailyFlags()
	{
		_now = Wednesday.AddSeconds(-60);
		string data = BootHome();
		EnterRankedLobby();
		RunUntil(() => PvPManager.Instance.Score == PvpServer.DailyScore);
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		profile.DailyPvPTime = 2;
		profile.HasGetPvPDailyReward = true;
		profile.HasGetPvPTimeReward = true;
		profile.AddPowerTimes = 1;
		GameManager.Instance.Save();

		// A restart the same day: no second score, the flags stay until the day ends a minute later.
		BootHome(data);
		EnterRankedLobby();
		profile = GameManager.Instance.PlayerProfile;
		RunFor(0.5);
		Assert.Equal(2, profile.DailyPvPTime);
		Assert.True(profile.HasGetPvPDailyReward);
		Assert.Equal(PvpServer.DailyScore, PvPManager.Instance.Score);

		// Unlinked and linked again, the day's end is counted once: it moves on by one day.
		Engine.Execute("tap _backBtn");
		Engine.Execute("tap _optionButton");
		Engine.Execute("tap _unbindBtn");
		RunUntil(() => PopupManager.Instance._middleButton.Tap());
		Engine.Execute("tap _backButton");
		EnterRankedLobby();
		int dayEnd = profile.TodayEndTime;
		_now = Wednesday.AddSeconds(5);
		Engine.Wait(60.5f);
		Assert.Equal(dayEnd + 86400, profile.TodayEndTime);
		Assert.Equal(0, profile.DailyPvPTime);
		Assert.False(profile.HasGetPvPDailyReward);
		Assert.False(profile.HasGetPvPTimeReward);
		Assert.Equal(0, profile.AddPowerTimes);

		// The next day's score, at the next visit to the lobby.
		PvPUIController.Instance.hide();
		EnterRankedLobby();
		RunUntil(() => PvPManager.Instance.Score == 2 * PvpServer.DailyScore);
		Assert.Equal(2 * PvpServer.DailyScore, _server.Find("local_player").Score);
	}
}
