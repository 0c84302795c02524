// Stand-in for Photon PUN 1.x's PhotonNetwork: the connection to the room server (stubs/Server), the lobby's room
// list, rooms, players and RPCs, and the callbacks, sent as messages to every active MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class PhotonNetwork
{
	static readonly ConcurrentQueue<Action> _inbox = new ConcurrentQueue<Action>();
	static readonly List<PhotonPlayer> _players = new List<PhotonPlayer>();
	static readonly HashSet<int> _mutedGroups = new HashSet<int>();
	static readonly Stopwatch _clock = Stopwatch.StartNew();
	static PhotonLink _link;
	static ConnectionState _state;
	static bool _offline, _joining, _listSeen;
	static RoomInfo[] _rooms;
	static int _master, _countOfPlayers, _lastViewID, _levelPrefix, _ping, _lobbyMax;
	static long _nextPing;
	static Hashtable _lobbyFilter;

	static PhotonNetwork() { Reset(); }

	public static ServerSettings PhotonServerSettings { get; private set; }

	public static PhotonPlayer player { get; private set; }

	public static string playerName
	{
		get { return player.name; }
		set { player.name = value; }
	}

	/// <summary>The room the player is in; null outside one.</summary>
	public static Room room { get; private set; }

	/// <summary>The players in the room, the local one among them.</summary>
	public static PhotonPlayer[] playerList { get { return _players.ToArray(); } }

	public static bool isMasterClient { get { return _offline || room != null && _master == player.ID; } }

	/// <summary>Players on the server with the same application and game version, as the last room list said.</summary>
	public static int countOfPlayers { get { return _offline ? 1 : _countOfPlayers; } }

	/// <summary>Read when a room is created: the server then drops a leaving player's buffered RPCs.</summary>
	public static bool autoCleanUpPlayerObjects { get; set; }

	/// <summary>While false, what has arrived (messages, RPCs, callbacks) waits in the queue.</summary>
	public static bool isMessageQueueRunning { get; set; }

	public static bool connected { get { return _offline || _state == ConnectionState.Connected; } }

	public static ConnectionState connectionState { get { return _offline ? ConnectionState.Connected : _state; } }

	public static PeerState connectionStateDetailed
	{
		get
		{
			if (room != null)
				return PeerState.Joined;
			if (_joining)
				return PeerState.Joining;
			if (_offline)
				return PeerState.ConnectedToMaster;
			switch (_state)
			{
				case ConnectionState.Connecting: return PeerState.Connecting;
				case ConnectionState.Connected: return PeerState.ConnectedToMaster;
				case ConnectionState.Disconnecting: return PeerState.Disconnecting;
				default: return PeerState.Disconnected;
			}
		}
	}

	/// <summary>Without a server: rooms are local, with the local player as master, and RPCs run here.</summary>
	public static bool offlineMode
	{
		get { return _offline; }
		set
		{
			if (value == _offline)
				return;
			if (value && _link != null)
			{
				Debug.LogError("PhotonNetwork: can't go offline while connected");
				return;
			}
			_offline = value;
			ClearRoom();
		}
	}

	/// <summary>Drops the connection, the room and every queued message, as a fresh run has them (Engine.Reset).</summary>
	internal static void Reset()
	{
		_link?.Close();
		_link = null;
		_inbox.Clear();
		_outbox.Clear();
		_nextSend = 0f;
		_state = ConnectionState.Disconnected;
		_offline = _listSeen = false;
		player = new PhotonPlayer(-1, true, string.Empty);
		ClearRoom();
		_rooms = new RoomInfo[0];
		_mutedGroups.Clear();
		_countOfPlayers = _lastViewID = _ping = 0;
		_levelPrefix = -1;
		_lobbyMax = int.MaxValue;
		_lobbyFilter = null;
		PhotonServerSettings = new ServerSettings();
		autoCleanUpPlayerObjects = isMessageQueueRunning = true;
	}

	static void ClearRoom()
	{
		room = null;
		_players.Clear();
		player.ID = -1;
		_master = 0;
		_joining = false;
	}

	// ---- connection ----

	/// <summary>Connects in the background; the lobby's room list follows. Players meet only those of the same appID and gameVersion.</summary>
	public static void Connect(string serverAddress, int port, string appID, string gameVersion)
	{
		JsonData hello = Op("hello");
		hello["app"] = appID;
		hello["version"] = gameVersion;
		_state = ConnectionState.Connecting;
		_listSeen = false;
		_link = new PhotonLink(serverAddress, port, hello);
	}

	/// <summary>Leaves the server (or offline mode); OnDisconnectedFromPhoton follows.</summary>
	public static void Disconnect()
	{
		if (_offline)
		{
			_offline = false;
			ClearRoom();
			Post(() => Broadcast("OnDisconnectedFromPhoton", null));
			return;
		}
		if (_link == null)
			return;
		Flush();
		_link.Close();
		_link = null;
		_state = ConnectionState.Disconnecting;
		Post(() =>
		{
			if (_state != ConnectionState.Disconnecting)
				return;
			_state = ConnectionState.Disconnected;
			ClearRoom();
			Broadcast("OnDisconnectedFromPhoton", null);
		});
	}

	public static int GetPing() { return _ping; }

	internal static void Post(Action action) { _inbox.Enqueue(action); }

	/// <summary>Once a frame, before Update (Engine.Frame): pings the server now and then and handles what has arrived.</summary>
	internal static void Pump()
	{
		if (_link != null && _state == ConnectionState.Connected && _clock.ElapsedMilliseconds >= _nextPing)
		{
			_nextPing = _clock.ElapsedMilliseconds + 2000;
			JsonData ping = Op("ping");
			ping["t"] = (int)_clock.ElapsedMilliseconds;
			Send(ping);
		}
		// What arrives after a message that loads a level is handled in the new level, as a peer
		// whose frames go on would do.
		while (isMessageQueueRunning && !Engine.LevelPending && _inbox.TryDequeue(out Action action))
			action();
		if (Time.realtimeSinceStartup >= _nextSend)
		{
			_nextSend = Time.realtimeSinceStartup + 1f / sendRate;
			Flush();
		}
	}

	static void Flush()
	{
		foreach (JsonData op in _outbox)
			_link?.Send(op);
		_outbox.Clear();
	}

	internal static void Opened(PhotonLink link)
	{
		if (link == _link)
			_state = ConnectionState.Connected;
	}

	internal static void Closed(PhotonLink link, bool opened)
	{
		if (link != _link)
			return;
		_link = null;
		_state = ConnectionState.Disconnected;
		ClearRoom();
		Broadcast(opened ? "OnDisconnectedFromPhoton" : "OnFailedToConnectToPhoton", null);
	}

	internal static void Received(PhotonLink link, JsonData m)
	{
		if (link == _link)
			Handle(m);
	}

	static JsonData Op(string name)
	{
		JsonData op = PhotonLink.NewObject();
		op["op"] = name;
		return op;
	}

	/// <summary>Outgoing operations leave sendRate times a second, after the frame's incoming ones are handled, as PUN sends them.</summary>
	public static int sendRate = 20;

	static readonly List<JsonData> _outbox = new List<JsonData>();

	static float _nextSend;

	static void Send(JsonData op)
	{
		if (_link != null && _state == ConnectionState.Connected)
			_outbox.Add(op);
		else
			Debug.LogError("PhotonNetwork: not connected, " + op["op"] + " not sent");
	}

	/// <summary>Sends the message to every active MonoBehaviour that has a method of that name, as PUN does.</summary>
	static void Broadcast(string method, object arg)
	{
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			Engine.Call(mb, method, arg);
	}

	// ---- lobby and rooms ----

	/// <summary>The rooms the lobby lists (visible ones), at most as many as SetLobbyFilter allows.</summary>
	public static RoomInfo[] GetRoomList()
	{
		IEnumerable<RoomInfo> rooms = _rooms;
		if (_lobbyFilter != null)
			rooms = rooms.Where(r => _lobbyFilter.Keys.Cast<object>().All(k => Equals(r.customProperties[k], _lobbyFilter[k])));
		return rooms.Take(_lobbyMax).ToArray();
	}

	/// <summary>Limits the room list to maxRooms rooms, and to rooms with these property values when given.</summary>
	public static void SetLobbyFilter(int maxRooms, Hashtable properties)
	{
		_lobbyMax = maxRooms;
		_lobbyFilter = properties;
	}

	/// <summary>OnCreatedRoom and OnJoinedRoom follow, or OnPhotonCreateRoomFailed when the name is taken.</summary>
	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (_offline)
		{
			EnterOfflineRoom(new Room(roomName, 1, maxPlayers, new Hashtable(customRoomProperties ?? new Hashtable()), isOpen, isVisible));
			Post(() => Broadcast("OnCreatedRoom", null));
			Post(() => Broadcast("OnJoinedRoom", null));
			return;
		}
		JsonData op = EnterOp("create", roomName);
		op["visible"] = isVisible;
		op["open"] = isOpen;
		op["max"] = maxPlayers;
		op["cleanup"] = autoCleanUpPlayerObjects;
		op["props"] = PhotonLink.EncodeTable(customRoomProperties);
		op["lobby"] = PhotonLink.EncodeAll(propsToListInLobby ?? new string[0]);
		Send(op);
	}

	/// <summary>OnJoinedRoom follows, or OnPhotonJoinRoomFailed when the room is missing, full or closed.</summary>
	public static void JoinRoom(string roomName)
	{
		if (_offline)
		{
			EnterOfflineRoom(new Room(roomName, 1, 0, new Hashtable(), true, true));
			Post(() => Broadcast("OnJoinedRoom", null));
			return;
		}
		Send(EnterOp("join", roomName));
	}

	/// <summary>OnLeftRoom follows; back in the lobby, the room list comes again.</summary>
	public static void LeaveRoom()
	{
		ClearRoom();
		if (_offline)
			Post(() => Broadcast("OnLeftRoom", null));
		else
			Send(Op("leave"));
	}

	static JsonData EnterOp(string name, string roomName)
	{
		JsonData op = Op(name);
		op["room"] = roomName;
		op["name"] = playerName;
		op["playerProps"] = PhotonLink.EncodeTable(player.customProperties);
		_joining = true;
		return op;
	}

	static void EnterOfflineRoom(Room offlineRoom)
	{
		room = offlineRoom;
		player.ID = _master = 1;
		_players.Clear();
		_players.Add(player);
	}

	internal static void SendRoomState(Room changed)
	{
		if (_offline || changed != room)
			return;
		JsonData op = Op("roomState");
		op["open"] = changed.open;
		op["visible"] = changed.visible;
		Send(op);
	}

	internal static void SendPlayerProperties(PhotonPlayer target, Hashtable properties)
	{
		if (_offline || room == null)
			return;
		JsonData op = Op("playerProps");
		op["actor"] = target.ID;
		op["props"] = PhotonLink.EncodeTable(properties);
		Send(op);
	}

	internal static PhotonPlayer PlayerOf(int actor)
	{
		return _players.Find(p => p.ID == actor) ?? (actor == player.ID ? player : new PhotonPlayer(actor, false, string.Empty));
	}

	static PhotonPlayer NewPlayer(JsonData p)
	{
		PhotonPlayer made = new PhotonPlayer((int)p["id"], false, (string)p["name"]);
		foreach (DictionaryEntry e in PhotonLink.DecodeTable(p["props"]))
			made.customProperties[e.Key] = e.Value;
		return made;
	}

	static void Handle(JsonData m)
	{
		switch ((string)m["ev"])
		{
			case "rooms":
				_countOfPlayers = (int)m["players"];
				List<RoomInfo> rooms = new List<RoomInfo>();
				foreach (JsonData r in m["rooms"])
					rooms.Add(new RoomInfo((string)r["name"], (int)r["players"], (int)r["max"], PhotonLink.DecodeTable(r["props"])));
				_rooms = rooms.ToArray();
				Broadcast(_listSeen ? "OnReceivedRoomListUpdate" : "OnReceivedRoomList", null);
				_listSeen = true;
				break;
			case "joined":
				JsonData info = m["room"];
				room = new Room((string)info["name"], (int)info["players"], (int)info["max"], PhotonLink.DecodeTable(info["props"]), (bool)info["open"], (bool)info["visible"]);
				player.ID = (int)m["actor"];
				_master = (int)m["master"];
				_joining = false;
				_players.Clear();
				foreach (JsonData p in m["players"])
					_players.Add((int)p["id"] == player.ID ? player : NewPlayer(p));
				if ((bool)m["created"])
					Broadcast("OnCreatedRoom", null);
				Broadcast("OnJoinedRoom", null);
				break;
			case "createFailed":
				_joining = false;
				Broadcast("OnPhotonCreateRoomFailed", null);
				break;
			case "joinFailed":
				_joining = false;
				Broadcast("OnPhotonJoinRoomFailed", null);
				break;
			case "left":
				Broadcast("OnLeftRoom", null);
				break;
			case "pong":
				_ping = (int)_clock.ElapsedMilliseconds - (int)m["t"];
				break;
			default:
				if (room != null)
					HandleInRoom(m);
				break;
		}
	}

	/// <summary>What the others in the room do; dropped once the player has left it.</summary>
	static void HandleInRoom(JsonData m)
	{
		switch ((string)m["ev"])
		{
			case "playerJoined":
				PhotonPlayer joined = NewPlayer(m["player"]);
				_players.Add(joined);
				room.playerCount = _players.Count;
				Broadcast("OnPhotonPlayerConnected", joined);
				break;
			case "playerLeft":
				PhotonPlayer left = PlayerOf((int)m["actor"]);
				_players.Remove(left);
				room.playerCount = _players.Count;
				_master = (int)m["master"];
				Broadcast("OnPhotonPlayerDisconnected", left);
				break;
			case "playerProps":
				foreach (DictionaryEntry e in PhotonLink.DecodeTable(m["props"]))
					PlayerOf((int)m["actor"]).customProperties[e.Key] = e.Value;
				break;
			case "rpc":
				if (_levelPrefix >= 0 && (int)m["prefix"] != _levelPrefix)
					break;
				PhotonView view = PhotonView.Find((int)m["view"]);
				if (view == null)
					Debug.LogWarning("PhotonNetwork: no view " + m["view"] + " here for the RPC " + m["method"]);
				else
					view.Receive((string)m["method"], PhotonLink.DecodeAll(m["args"]), PlayerOf((int)m["sender"]));
				break;
		}
	}

	// ---- views and RPCs ----

	/// <summary>A view id of the local player's own (its actor number times 1000, plus a count).</summary>
	public static PhotonViewID AllocateViewID()
	{
		_lastViewID = _lastViewID % 999 + 1;
		return new PhotonViewID(player.ID * 1000 + _lastViewID, player);
	}

	/// <summary>Runs the local part at once and sends the rest through the server, which keeps buffered ones for late joiners.</summary>
	internal static void Rpc(PhotonView view, string method, PhotonTargets target, PhotonPlayer to, object[] args)
	{
		if (!_offline && room == null)
		{
			Debug.LogError("PhotonView.RPC " + method + ": not in a room");
			return;
		}
		bool local, remote;
		if (to != null)
			remote = !(local = to.isLocal);
		else if (target == PhotonTargets.MasterClient)
			remote = !(local = isMasterClient);
		else
		{
			local = target == PhotonTargets.All || target == PhotonTargets.AllBuffered;
			remote = true;
		}
		if (remote && !_offline && !_mutedGroups.Contains(0))
		{
			JsonData op = Op("rpc");
			op["view"] = view.viewID.ID;
			op["method"] = method;
			op["target"] = to != null ? "Player" : target.ToString();
			op["to"] = to != null ? to.ID : 0;
			op["prefix"] = _levelPrefix;
			op["args"] = PhotonLink.EncodeAll(args);
			Send(op);
		}
		if (local)
			view.Receive(method, args, player);
	}

	/// <summary>Drops the player's buffered RPCs on the server, so late joiners do not get them.</summary>
	public static void RemoveRPCs(PhotonPlayer target)
	{
		if (_offline || room == null)
			return;
		JsonData op = Op("removeRpcs");
		op["actor"] = target.ID;
		Send(op);
	}

	/// <summary>
	/// Destroys what PhotonNetwork.Instantiate made for that player. The game makes none that way (it instantiates
	/// locally and binds view ids), so there is nothing to destroy.
	/// </summary>
	public static void DestroyPlayerObjects(PhotonPlayer target)
	{
	}

	/// <summary>RPCs carry the sender's prefix; while one is set (not -1), those of another prefix are dropped.</summary>
	public static void SetLevelPrefix(int prefix) { _levelPrefix = prefix; }

	/// <summary>While a group's sending is off, its RPCs are not sent (every view here is in group 0).</summary>
	public static void SetSendingEnabled(int group, bool enabled)
	{
		if (enabled)
			_mutedGroups.Remove(group);
		else
			_mutedGroups.Add(group);
	}
}
