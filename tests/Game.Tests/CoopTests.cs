/*
 * Plays co-op end to end: each test boots the game at home, points it at a fresh room server on a
 * loopback port, and acts as the other player through Peer. Peer writes one JSON op per line over
 * TCP, and a background thread collects the server's replies. The game's side is driven by
 * Engine.Execute and direct calls on its singletons. RunUntil advances frames until the game, or a
 * peer's inbox, reaches the awaited state, and gives up after ten seconds. A Peer must be made
 * after the game has booted, because its hello reads the game's settings and device level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Co-op (jobs 13-16): the server region, the lobby and rooms over the room server (stubs/Server, started
/// on a free loopback port), networked objects and the funnel tracking. PhotonNetwork is one per process,
/// so the other player is the test itself, talking to the room server as the Photon stand-in does.
/// </summary>
public class CoopTests
{
	/// <summary>
	/// The level StartAtHome unlocks and both sides host; a tower_02 room stands for a level the
	/// player has not unlocked.
	/// </summary>
	const string LEVEL = "tower_01_level_01";

	/// <summary>The other player: one connection to the room server, one JSON object a line each way.</summary>
	internal sealed class Peer : IDisposable
	{
		readonly TcpClient _tcp = new TcpClient();
		readonly StreamWriter _writer;
		/// <summary>
		/// Every message from the server, appended by the reader thread and read by Await and Got
		/// under a lock on this list. Nothing is removed, so a match that arrived before the call
		/// still counts.
		/// </summary>
		readonly List<JsonData> _received = new List<JsonData>();

		/// <summary>
		/// The actor number from the last "joined" reply, zero until Create or Join returns; tests
		/// build the peer's own view IDs from it.
		/// </summary>
		public int Actor;

		/// <summary>Connects with the game's application and version (PvP adds its mode to it), so both are in one lobby.</summary>
		public Peer(int port, string mode = "")
		{
			_tcp.Connect(IPAddress.Loopback, port);
			// UTF8Encoding(false) writes no byte-order mark, so the server's first line starts
			// with the JSON. AutoFlush sends each op at once, and "\n" keeps the line ending the
			// same on every platform.
			_writer = new StreamWriter(_tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
			StreamReader reader = new StreamReader(_tcp.GetStream(), Encoding.UTF8);
			// The reader ends quietly when the stream ends or Dispose closes the socket. As a
			// background thread, it does not keep the test process alive.
			new Thread(() =>
			{
				try
				{
					for (string line; (line = reader.ReadLine()) != null; )
						lock (_received)
							_received.Add(JsonMapper.ToObject(line));
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException)
				{
				}
			}) { IsBackground = true }.Start();
			// The hello goes first; matching application and version place the peer in the game's
			// lobby. For example, a mode of "_PvP" would be appended after the device level.
			JsonData hello = Op("hello");
			hello["app"] = PhotonNetwork.PhotonServerSettings.AppID;
			hello["version"] = EW_CONST.PHOTON_CONNECT_VERSION_LIVE + "_" + GameManager.Instance.DeviceLevel + mode;
			Send(hello);
		}

		/// <summary>
		/// Builds {"op": name}; callers add the op's fields and pass it to Send.
		/// </summary>
		public static JsonData Op(string name)
		{
			JsonData op = new JsonData();
			op["op"] = name;
			return op;
		}

		public void Send(JsonData op)
		{
			_writer.WriteLine(op.ToJson());
		}

		/// <summary>Runs the game's frames until a message of that event (and match) has come; the newest such.</summary>
		public JsonData Await(string ev, Func<JsonData, bool> match = null)
		{
			// Waiting through RunUntil keeps the game running frames, so its replies arrive, and
			// shares the ten-second limit. LastOrDefault picks the newest match.
			JsonData found = null;
			RunUntil(() =>
			{
				lock (_received)
					found = _received.LastOrDefault(m => (string)m["ev"] == ev && (match == null || match(m)));
				return found != null;
			});
			return found;
		}

		/// <summary>
		/// Looks only at what has already arrived; it runs no frames and does not wait.
		/// </summary>
		public bool Got(string ev, Func<JsonData, bool> match = null)
		{
			lock (_received)
				return _received.Any(m => (string)m["ev"] == ev && (match == null || match(m)));
		}

		/// <summary>Hosts a room of that level, listing its level and player level in the lobby as the game does.</summary>
		public void Create(string room, string level, int max)
		{
			JsonData op = Op("create");
			op["room"] = room;
			op["name"] = room;
			// An empty object rather than a missing field, for a host with no player properties.
			op["playerProps"] = Object();
			op["visible"] = true;
			op["open"] = true;
			op["max"] = max;
			op["cleanup"] = false;
			op["props"] = Object();
			// LevelID is what the game filters the lobby list by; PLAYER_LV shows on the card as
			// "Lv. 3".
			op["props"]["LevelID"] = level;
			op["props"]["PLAYER_LV"] = 3;
			// Names the room properties that are listed in the lobby alongside the room.
			op["lobby"] = Array("LevelID", "PLAYER_LV");
			Send(op);
			// Blocks until the server confirms this room, then keeps the assigned actor number.
			Actor = (int)Await("joined", m => (string)m["room"]["name"] == room)["actor"];
		}

		public void Join(string room, JsonData props = null)
		{
			JsonData op = Op("join");
			op["room"] = room;
			op["name"] = "peer";
			// Join passes props through unchanged when given; otherwise it sends an empty object.
			op["playerProps"] = props ?? Object();
			Send(op);
			Actor = (int)Await("joined", m => (string)m["room"]["name"] == room)["actor"];
		}

		public void Leave()
		{
			Send(Op("leave"));
		}

		/// <summary>
		/// Sends one RPC on a view. target is a group name such as "AllBuffered", "Others" or
		/// "MasterClient", and prefix is passed as given (-1 or the level's prefix). JsonData args
		/// go into the array unchanged.
		/// </summary>
		public void Rpc(int view, string method, string target, int prefix, params JsonData[] args)
		{
			JsonData op = Op("rpc");
			op["view"] = view;
			op["method"] = method;
			op["target"] = target;
			op["to"] = 0;
			op["prefix"] = prefix;
			op["args"] = Array(args);
			Send(op);
		}

		public void Dispose()
		{
			// Closing the socket also ends the reader thread, through its caught exception or end
			// of stream.
			_tcp.Close();
		}
	}

	static JsonData Object()
	{
		JsonData d = new JsonData();
		// Setting the type makes this a JSON object even when no member is ever added.
		d.SetJsonType(JsonType.Object);
		return d;
	}

	static JsonData Array(params object[] values)
	{
		JsonData d = new JsonData();
		d.SetJsonType(JsonType.Array);
		foreach (object v in values)
			d.Add(v is JsonData j ? j : v is string s ? new JsonData(s) : new JsonData(Convert.ToDouble(v)));
		return d;
	}

	/// <summary>
	/// Matches the {"view", "owner"} pair that spawn RPC arguments carry; tests build a peer's
	/// three views as actor * 1000 + 1, 2 and 3.
	/// </summary>
	internal static JsonData ViewId(int id, int owner)
	{
		JsonData d = Object();
		d["view"] = id;
		d["owner"] = owner;
		return d;
	}

	/// <summary>
	/// Three numbers under "v", as position arguments are sent.
	/// </summary>
	internal static JsonData Vector(float x, float y, float z)
	{
		JsonData d = Object();
		d["v"] = Array(x, y, z);
		return d;
	}

	/// <summary>
	/// Three numbers under "q", in the same shape the rotation arguments use.
	/// </summary>
	internal static JsonData Rotation(float x, float y, float z)
	{
		JsonData d = Object();
		d["q"] = Array(x, y, z);
		return d;
	}

	/// <summary>A fresh start at home past the menu tutorial, with the first level open, talking to the room server on that port.</summary>
	static void StartAtHome(int port, bool regionChosen = true)
	{
		GameRun.Boot();
		// Boot starts the game anew; this port then sends its connections to this test's room
		// server.
		PhotonNetwork.PhotonServerSettings.ServerPort = port;
		Profile.UnlockTower("tower_01");
		Profile.UnlockLevel(LEVEL, 0);
		// With false, going to the lobby first shows the region chooser, offline.
		Profile.ServerAreaHaveSelected = regionChosen;
		TutorialManager.Instance.IsTutorialUIFInish = true;
		// Cleared so the tracking assertions count only events from this test.
		PluginCalls.Recorded.Clear();
		GameManager.Instance.GotoState(GameManager.State.HOME);
		// The frames let the HOME state and its scene take effect before the test acts.
		Engine.Frame();
		Engine.Frame();
	}

	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	static bool Shown(MonoBehaviour screen)
	{
		// A screen that does not exist yet counts as not shown, rather than throwing.
		return screen != null && screen.gameObject.activeInHierarchy;
	}

	static void GoToLobby()
	{
		HomeUIController.Instance.GoToLobby();
		// Waits for the lobby screen itself; this needs a region already chosen, as StartAtHome
		// does by default.
		RunUntil(() => Shown(LobbyController.Instance));
	}

	static bool Tracked(string eventText)
	{
		return TrackedCount(eventText) > 0;
	}

	static int TrackedCount(string eventText)
	{
		// Matches by substring, so "ROOM_BACK" counts every recorded LogEvent line that contains
		// it, whatever parameters follow. The count is read under a lock on the list.
		lock (PluginCalls.Recorded)
			return PluginCalls.Recorded.Count(c => c.Contains("LogEvent " + eventText));
	}

	/// <summary>The game hosts a room of the first level, as the level select does for a multiplayer game.</summary>
	static void HostRoom()
	{
		// The stage is set first because the room's LevelID comes from it; a later test finds
		// LEVEL in the listing.
		GameManager.Instance.SelectedStageId = LEVEL;
		NetworkManager.Instance._isServer = true;
		NetworkManager.Instance.LaunchServer();
		// Waits for both the room and its screen, since the room can exist a frame before the
		// screen shows.
		RunUntil(() => PhotonNetwork.room != null && Shown(RoomController.Instance));
	}

	/// <summary>The peer hosts, the game joins from its lobby card and the peer starts the level.</summary>
	static Peer JoinPeersRoomAndStart(int port)
	{
		Peer peer = new Peer(port);
		// Room "4242" for two, so the game's join fills it.
		peer.Create("4242", LEVEL, 2);
		GoToLobby();
		RunUntil(() => LobbyController.Instance._roomCardListController.RoomsInfo.Count == 1);
		Engine.Execute("tap Join");
		RunUntil(() => PhotonNetwork.room != null);
		// The buffered start RPC carries the level and the bullet seed 12.5; the joiner takes
		// both, as the lobby test checks.
		peer.Rpc(1, "OnRPCNetworkLoadedLevel", "AllBuffered", -1, new JsonData(LEVEL), new JsonData(12.5));
		// Combat counts as started once at least one player controller exists.
		RunUntil(() => CombatController.Instance != null && CombatController.Instance.PlayerControllers.Count > 0);
		return peer;
	}

	[Fact]
	public void ChoosingARegionStoresItsAreaAndAddressAndGoesOnToTheLobby()
	{
		int port = StartRoomServer();
		StartAtHome(port, false);
		HomeUIController.Instance.GoToLobby();
		Assert.True(Shown(HomeUIController.Instance.ServerController));
		// Before a region is chosen, the game has not gone online.
		Assert.True(PhotonNetwork.offlineMode);

		Engine.Execute("tap Europe");
		// Europe is area 1, and that area indexes PHOTON_SERVER_ADDRESS for the address checked
		// below.
		Assert.Equal(1, Profile.ServerAreaId);
		Engine.Execute("tap OK");
		Assert.True(Profile.ServerAreaHaveSelected);
		Assert.Equal(GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[1], PhotonNetwork.PhotonServerSettings.ServerAddress);
		RunUntil(() => Shown(LobbyController.Instance));
		Assert.False(PhotonNetwork.offlineMode);
		Assert.True(PhotonNetwork.connected);
	}

	[Fact]
	public void ARegionInMaintenanceSendsThePlayerHomeWithoutConnecting()
	{
		int port = StartRoomServer();
		StartAtHome(port, false);
		// With this PlayerPrefs value set before the region is confirmed, the game stays offline
		// and goes back to HomePanel.
		PlayerPrefs.SetString("isServerOnLine", "101");
		HomeUIController.Instance.GoToLobby();
		Engine.Execute("tap Europe");
		Engine.Execute("tap OK");
		// Half a second gives the lobby time to appear, had the game connected.
		Engine.Wait(0.5f);
		Assert.False(Shown(LobbyController.Instance));
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Equal("HomePanel", HomeUIController.Instance._panelManager.CurrentPanel.name);
		// The region choice is kept even though no connection was made.
		Assert.True(Profile.ServerAreaHaveSelected);
	}

	[Fact]
	public void TheLobbyListsOnlyOpenRoomsOfUnlockedLevelsAndAJoinerEntersTheHostsLevelWithItsSeed()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		using (Peer host = new Peer(port))
		using (Peer locked = new Peer(port))
		using (Peer full = new Peer(port))
		{
			// Three candidates: an open room of LEVEL; a room of a level the player has not
			// unlocked; and a one-seat room already filled by its own host. Only the first should
			// be listed.
			host.Create("4242", LEVEL, 2);
			locked.Create("5151", "tower_02_level_01", 2);
			full.Create("6060", LEVEL, 1);
			GoToLobby();
			RunUntil(() => LobbyController.Instance._roomCardListController.RoomsInfo.Count > 0);
			// An extra frame lets the cards be built from the room list.
			Engine.Frame();
			Assert.Equal(new[] { "4242" }, LobbyController.Instance._roomCardListController.RoomsInfo.Select(r => r.name));
			RoomCardBoxController card = LobbyController.Instance.GetComponentsInChildren<RoomCardBoxController>().Single();
			// The card's name, member count "1/2" and "Lv. 3" come from the room's name, its max
			// of 2 and its PLAYER_LV.
			Assert.Equal("Guest 4242", card._roomName.Text);
			Assert.Equal("1/2", card._membersInfo.Text);
			Assert.Equal("Lv. 3", card._playerLevelText.Text);
			Assert.Equal(string.Empty, LobbyController.Instance._message.Text);

			Engine.Execute("tap Join");
			RunUntil(() => Shown(RoomController.Instance) && PhotonNetwork.room != null);
			Assert.Equal("4242", PhotonNetwork.room.name);
			Assert.Equal("Guest 4242's room", RoomController.Instance._roomNameText.Text);
			Assert.Equal(LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST"), RoomController.Instance._waitingText.Text);
			// A joiner waits for the host: the waiting text shows and there is no start button.
			Assert.False(RoomController.Instance._startButton.activeSelf);
			host.Await("playerJoined");
			// Two name texts appear once the host's side has counted the joiner.
			RunUntil(() => RoomController.Instance._playerListController.GetComponentsInChildren<SpriteText>().Length == 2);

			host.Rpc(1, "OnRPCNetworkLoadedLevel", "AllBuffered", -1, new JsonData(LEVEL), new JsonData(12.5));
			RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.COMBAT);
			Assert.Equal(LEVEL, GameManager.Instance.SelectedStageId);
			Assert.Equal(12.5f, CombatController.BULLET_RANDOM_SEED);
			// The game takes the host's level and seed, and counts both players at the start.
			Assert.Equal(2, NetworkManager.Instance.PlayerCountStartLevel);
		}
	}

	[Fact]
	public void TheLobbyShufflesMoreOpenRoomsThanItShowsSoEachComesUp()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		List<Peer> hosts = new List<Peer>();
		// One more room than the lobby shows at once, named "4000", "4001" and so on.
		for (int i = 0; i < GameManager.Instance.LateGameConst.GET_RANDOM_ROOMS_COUNT + 1; i++)
		{
			hosts.Add(new Peer(port));
			hosts[i].Create("400" + i, LEVEL, 2);
		}
		GoToLobby();
		RoomCardListController list = LobbyController.Instance._roomCardListController;
		RunUntil(() => list.RoomsInfo.Count == hosts.Count);
		HashSet<string> shown = new HashSet<string>();
		// Ten redraws, collecting every card name shown; the lobby passes if every room came up at
		// least once.
		for (int i = 0; i < 10; i++)
		{
			list.UpdateRoomCard();
			Engine.Frame();
			foreach (RoomCardBoxController card in LobbyController.Instance.GetComponentsInChildren<RoomCardBoxController>())
				shown.Add(card._roomName.Text);
		}
		Assert.Equal(hosts.Count, shown.Count);
		hosts.ForEach(host => host.Dispose());
	}

	[Fact]
	public void AnEmptyLobbySaysSoAndShowsARoomHostedLater()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		GoToLobby();
		// The empty-list message shows, and it clears once a hosted room's card appears.
		RunUntil(() => LobbyController.Instance._message.Text == LanguageTextManager.GetString("IDS_MASSAGE_NO_ROOM_LIST"));
		using (Peer host = new Peer(port))
		{
			host.Create("4242", LEVEL, 2);
			RunUntil(() => LobbyController.Instance.GetComponentsInChildren<RoomCardBoxController>().Length == 1);
			Assert.Equal(string.Empty, LobbyController.Instance._message.Text);
		}
	}

	[Fact]
	public void AHostedRoomIsListedToOthersAndStartingSendsEveryPeerIntoTheLevelWithOneSeed()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		using (Peer other = new Peer(port))
		{
			GoToLobby();
			HostRoom();
			string roomName = PhotonNetwork.room.name;
			// The game names its hosted room after its nickname.
			Assert.Equal(NetworkManager.Instance.NickName, roomName);
			// The other peer sees the room in the listing, with LevelID among the listed
			// properties.
			JsonData listed = other.Await("rooms", m => m["rooms"].Count == 1);
			Assert.Equal(roomName, (string)listed["rooms"][0]["name"]);
			Assert.Equal(LEVEL, (string)listed["rooms"][0]["props"]["LevelID"]);
			Assert.Equal(string.Empty, RoomController.Instance._waitingText.Text);
			// A host alone sees neither the waiting text nor the start button; the button shows
			// once a second player is in.
			Assert.False(RoomController.Instance._startButton.activeSelf);

			other.Join(roomName);
			RunUntil(() => RoomController.Instance._startButton.activeSelf);
			Engine.Execute("tap _startButton");
			JsonData start = other.Await("rpc", m => (string)m["method"] == "OnRPCNetworkLoadedLevel");
			Assert.Equal(LEVEL, (string)start["args"][0]);
			// The seed the host sent is the one it uses itself, so both sides draw the same
			// bullets.
			Assert.Equal(CombatController.BULLET_RANDOM_SEED, (float)(double)start["args"][1]);
			RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.COMBAT);
			// A started room is closed and hidden, so the lobby stops offering it.
			Assert.False(PhotonNetwork.room.open);
			Assert.False(PhotonNetwork.room.visible);
		}
	}

	[Fact]
	public void BackToLobbyLeavesTheRoomOnTheServerSoTheRoomCanBeJoinedAgain()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		using (Peer host = new Peer(port))
		{
			host.Create("4242", LEVEL, 2);
			GoToLobby();
			RunUntil(() => LobbyController.Instance._roomCardListController.RoomsInfo.Count == 1);
			Engine.Execute("tap Join");
			RunUntil(() => PhotonNetwork.room != null);
			host.Await("playerJoined");

			// Escape in the room goes back to the lobby and leaves the room on the server, which
			// the host sees as playerLeft.
			Engine.Execute("key Escape");
			host.Await("playerLeft");
			RunUntil(() => Shown(LobbyController.Instance) && LobbyController.Instance._roomCardListController.RoomsInfo.Count == 1);
			Assert.Null(PhotonNetwork.room);
			// The listing shows only the host again, so the room has space to rejoin.
			Assert.Equal(1, LobbyController.Instance._roomCardListController.RoomsInfo[0].playerCount);

			Engine.Execute("tap Join");
			RunUntil(() => PhotonNetwork.room != null);
			Assert.Equal("4242", PhotonNetwork.room.name);
		}
	}

	[Fact]
	public void EachPeersObjectsAreMadeOnTheOtherOnTheSameViewsAndOnlyTheOwnerMovesAndHitsThem()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		using (Peer host = JoinPeersRoomAndStart(port))
		{
			// The local warrior: bound to views of this player's own, and announced to the other player.
			PlayerWarrior mine = CombatController.Instance.PlayerController;
			JsonData spawn = host.Await("rpc", m => (string)m["method"] == "OnRPCNetworkInstanceObjectByPhoton");
			Assert.True(mine.IsMine);
			// The spawn's third argument is the warrior's main view, owned by this player; the
			// second argument is the view that sends its place.
			Assert.Equal(mine.Networkcontroller.strViewID, "View " + (int)spawn["args"][2]["view"]);
			Assert.Equal(PhotonNetwork.player.ID, (int)spawn["args"][2]["owner"]);
			Assert.Equal("PlayerWarrior", (string)spawn["args"][3]);

			// Only the owner's copy sends its place.
			int unreliable = (int)spawn["args"][1]["view"];
			host.Await("rpc", m => (string)m["method"] == NetworkSyncController.SYNC_METHOD && (int)m["view"] == unreliable);
			// No sync message has come on any other view; the game sends places only for what it
			// owns.
			Assert.False(host.Got("rpc", m => (string)m["method"] == NetworkSyncController.SYNC_METHOD && (int)m["view"] != unreliable));

			// The waves are the master client's: none of this peer's own; the host's enemy is made here on the host's views.
			Assert.Empty(CombatController.Instance.Enemys);
			int owner = host.Actor;
			// The peer's enemy on views owner * 1000 + 1 to 3; with actor 1 these are 1001, 1002
			// and 1003. The enemy's main view is 1003, and its place comes on 1002.
			host.Rpc(1, "OnRPCNetworkInstanceObjectByPhoton", "Others", 1,
				ViewId(owner * 1000 + 1, owner), ViewId(owner * 1000 + 2, owner), ViewId(owner * 1000 + 3, owner),
				new JsonData("enemy_goblin"), Vector(1f, 0f, 0f), Rotation(0f, 90f, 0f));
			RunUntil(() => CombatController.Instance.Enemys.Count == 1);
			ActionController enemy = CombatController.Instance.Enemys[0];
			Assert.Equal("View " + (owner * 1000 + 3), enemy.Networkcontroller.strViewID);
			Assert.False(enemy.IsMine);
			// A sync on the second view moves the enemy here to x = 1.5.
			host.Rpc(owner * 1000 + 2, NetworkSyncController.SYNC_METHOD, "Others", 1, Vector(1.5f, 0f, 0f), Rotation(0f, 0f, 0f));
			RunUntil(() => enemy.transform.position == new Vector3(1.5f, 0f, 0f));

			// A strike on it goes to its owner, and it falls here when the owner reports it has.
			Engine.Execute("button Attack down");
			Engine.Execute("button Attack up");
			// The strike goes out as a hit RPC on the enemy's main view, and the enemy stays alive
			// here. It is removed only when the owner reports 0 hit points.
			host.Await("rpc", m => (string)m["method"] == NetworkComponentController.HIT_METHOD && (int)m["view"] == owner * 1000 + 3);
			Assert.True(enemy.IsAlive);
			host.Rpc(owner * 1000 + 3, NetworkComponentController.HIT_POINTS_METHOD, "Others", 1, new JsonData(0.0));
			RunUntil(() => CombatController.Instance.Enemys.Count == 0);
		}
	}

	[Fact]
	public void APartnersHitOnTheHostsEnemyDrawsTheEnemyToThePartner()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		using (Peer partner = new Peer(port))
		{
			GoToLobby();
			HostRoom();
			partner.Join(PhotonNetwork.room.name);
			RunUntil(() => RoomController.Instance._startButton.activeSelf);
			Engine.Execute("tap _startButton");
			// Waits for a spawn other than the warrior, which is an enemy from the game's waves.
			JsonData spawn = partner.Await("rpc", m => (string)m["method"] == "OnRPCNetworkInstanceObjectByPhoton" && (string)m["args"][3] != "PlayerWarrior");
			int a = partner.Actor, prefix = (int)spawn["prefix"], view = (int)spawn["args"][2]["view"];
			// The partner announces its warrior with the game's prefix and on views built from its
			// own actor number, so the game adds a second player controller.
			partner.Rpc(1, "OnRPCNetworkInstanceObjectByPhoton", "Others", prefix, ViewId(a * 1000 + 1, a), ViewId(a * 1000 + 2, a),
				ViewId(a * 1000 + 3, a), new JsonData("PlayerWarrior"), Vector(0f, 0f, 0f), Rotation(0f, 0f, 0f));
			RunUntil(() => CombatController.Instance.PlayerControllers.Count == 2);
			EnemyController enemy = (EnemyController)CombatController.Instance.Enemys.Find(e => e.Networkcontroller.strViewID == "View " + view);
			// The enemy's threat starts on the host's own warrior.
			Assert.Equal(CombatController.Instance.PlayerController, enemy.Threat.CurrentActor);

			// The partner's hit of 5 goes to the master client, which is the game. The hit both
			// lowers the enemy's hit points and moves its threat to the partner's warrior.
			partner.Rpc(view, NetworkComponentController.HIT_METHOD, "MasterClient", prefix, new JsonData(5.0));
			RunUntil(() => enemy.HitPoints < enemy.MaxHitPoints);
			Assert.Equal(CombatController.Instance.PlayerControllers[1], enemy.Threat.CurrentActor);
		}
	}

	[Fact]
	public void TheFunnelIsTrackedFromTheLobbyThroughTheRoomIntoCombat()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		using (Peer other = new Peer(port))
		{
			GoToLobby();
			// Entering the lobby tracks the lobby visit and both the connection attempt and its
			// success.
			Assert.True(Tracked("MULTI_LOBBY"));
			Assert.True(Tracked("CONNECT result=Attempt"));
			Assert.True(Tracked("CONNECT result=Succeed"));

			HostRoom();
			// joined=False marks a room the game hosted rather than joined.
			Assert.True(Tracked("LOBBY_SUCCESS joined=False"));
			other.Join(PhotonNetwork.room.name);
			RunUntil(() => RoomController.Instance._startButton.activeSelf);
			Engine.Execute("tap _startButton");
			RunUntil(() => CombatController.Instance != null && GameManager.Instance.CurrentState == GameManager.State.COMBAT);
			// The extra frame lets ROOM_SUCCESS be tracked after combat begins.
			Engine.Frame();
			Assert.True(Tracked("ROOM_SUCCESS"));

			other.Leave();
			// Another player dropping mid-level is tracked as an in-game failure at the drop step.
			RunUntil(() => Tracked("IN_GAME_FAIL step=In_Game_Drop_Other"));
		}
	}

	[Fact]
	public void AFailedJoinAndGoingBackFromARoomAreTrackedAsSuch()
	{
		int port = StartRoomServer();
		StartAtHome(port);
		using (Peer host = new Peer(port))
		{
			host.Create("4242", LEVEL, 2);
			GoToLobby();
			// Joining a room the server does not have fails and is tracked with its step and
			// reason; no room is entered.
			NetworkManager.Instance.JoinRoom("no such room", string.Empty);
			RunUntil(() => Tracked("LOBBY_FAIL step=Lobby_Join_Fail reason=Join_Room_Failed"));
			Assert.Null(PhotonNetwork.room);

			// After Close, the lobby lists the host's room again, and joining it from the card
			// tracks joined=True.
			Engine.Execute("tap Close");
			RunUntil(() => Shown(LobbyController.Instance) && LobbyController.Instance._roomCardListController.RoomsInfo.Count == 1);
			Engine.Execute("tap Join");
			RunUntil(() => PhotonNetwork.room != null);
			Assert.True(Tracked("LOBBY_SUCCESS joined=True"));
			// The count is taken relative to earlier events, so exactly one ROOM_BACK is added by
			// this Escape.
			int backs = TrackedCount("ROOM_BACK");
			Engine.Execute("key Escape");
			Assert.Equal(backs + 1, TrackedCount("ROOM_BACK"));
		}
	}
}
