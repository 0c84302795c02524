// A plain stand-in for the game's room server (what the Photon stand-in in stubs/Photon talks to): rooms, players
// and their custom properties in memory, over loopback TCP, one JSON object a line each way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

/// <summary>
/// A client says hello (application and game version: players meet only those of the same) and is in the lobby,
/// where the list of visible rooms comes each time it changes. It creates a room (a taken name is refused) or joins
/// one (missing, closed or full ones refused), and there sets properties and sends RPCs that the server relays;
/// buffered ones are kept for those who join later. When the master client leaves, the next player becomes master.
/// </summary>
public class RoomServer
{
	class Client
	{
		public StreamWriter Writer;
		public string Pool;
		public Room Room;
		public int Actor;
		public JsonData Name, Props;
	}

	class Room
	{
		public string Pool, Name;
		public int Max, Master, LastActor;
		public bool Open, Visible, Cleanup;
		public JsonData Props;
		public string[] LobbyKeys;
		public readonly List<Client> Players = new List<Client>();
		public readonly List<KeyValuePair<int, JsonData>> Buffered = new List<KeyValuePair<int, JsonData>>();
	}

	readonly int _port;
	readonly object _lock = new object();
	readonly List<Client> _clients = new List<Client>();
	readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();

	public RoomServer(int port) { _port = port; }

	/// <summary>Listens on 127.0.0.1 and serves each client on a thread of its own.</summary>
	public void Start()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, _port);
		listener.Start();
		new Thread(() =>
		{
			while (true)
			{
				TcpClient tcp = listener.AcceptTcpClient();
				new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
	}

	void Serve(TcpClient tcp)
	{
		Client c = new Client { Writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
		lock (_lock)
			_clients.Add(c);
		try
		{
			StreamReader reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
			for (string line; (line = reader.ReadLine()) != null; )
				lock (_lock)
					Handle(c, JsonMapper.ToObject(line));
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException)
		{
		}
		lock (_lock)
		{
			_clients.Remove(c);
			Leave(c);
			SendLists(c.Pool);
		}
		tcp.Close();
	}

	void Handle(Client c, JsonData m)
	{
		string op = (string)m["op"];
		Room room = c.Room;
		switch (op)
		{
			case "hello":
				c.Pool = (string)m["app"] + "/" + (string)m["version"];
				SendLists(c.Pool);
				break;
			case "ping":
				JsonData pong = Event("pong");
				pong["t"] = m["t"];
				Send(c, pong);
				break;
			case "create":
				string key = c.Pool + "/" + (string)m["room"];
				if (room != null || _rooms.ContainsKey(key))
				{
					Send(c, Event("createFailed"));
					break;
				}
				room = _rooms[key] = new Room
				{
					Pool = c.Pool, Name = (string)m["room"], Max = (int)m["max"], Open = (bool)m["open"], Visible = (bool)m["visible"],
					Cleanup = (bool)m["cleanup"], Props = m["props"], LobbyKeys = Enumerable.Range(0, m["lobby"].Count).Select(i => (string)m["lobby"][i]).ToArray(),
				};
				Enter(c, room, m, true);
				break;
			case "join":
				Room found;
				if (room != null || !_rooms.TryGetValue(c.Pool + "/" + (string)m["room"], out found) || !found.Open || found.Players.Count >= found.Max)
					Send(c, Event("joinFailed"));
				else
					Enter(c, found, m, false);
				break;
			case "leave":
				Send(c, Event("left"));
				Leave(c);
				break;
			case "roomState" when room != null:
				room.Open = (bool)m["open"];
				room.Visible = (bool)m["visible"];
				SendLists(c.Pool);
				break;
			case "playerProps" when room != null:
				Client target = room.Players.Find(p => p.Actor == (int)m["actor"]);
				foreach (string k in m["props"].Keys)
					target.Props[k] = m["props"][k];
				JsonData changed = Event("playerProps");
				changed["actor"] = m["actor"];
				changed["props"] = m["props"];
				SendOthers(room, c, changed);
				break;
			case "rpc" when room != null:
				Relay(c, room, m);
				break;
			case "removeRpcs" when room != null:
				room.Buffered.RemoveAll(b => b.Key == (int)m["actor"]);
				break;
		}
	}

	void Enter(Client c, Room room, JsonData m, bool created)
	{
		c.Room = room;
		c.Actor = ++room.LastActor;
		c.Name = m["name"];
		c.Props = m["playerProps"];
		if (room.Players.Count == 0)
			room.Master = c.Actor;
		room.Players.Add(c);
		JsonData joined = Event("joined");
		joined["created"] = created;
		joined["actor"] = c.Actor;
		joined["master"] = room.Master;
		joined["room"] = RoomData(room, false);
		joined["players"] = NewArray();
		foreach (Client p in room.Players)
			joined["players"].Add(PlayerData(p));
		Send(c, joined);
		foreach (KeyValuePair<int, JsonData> rpc in room.Buffered)
			Send(c, rpc.Value);
		JsonData arrived = Event("playerJoined");
		arrived["player"] = PlayerData(c);
		SendOthers(room, c, arrived);
		SendLists(c.Pool);
	}

	/// <summary>Takes the client out of its room; the others are told, with the master client (the next player when it was this one).</summary>
	void Leave(Client c)
	{
		Room room = c.Room;
		if (room == null)
			return;
		c.Room = null;
		room.Players.Remove(c);
		if (room.Cleanup)
			room.Buffered.RemoveAll(b => b.Key == c.Actor);
		if (room.Players.Count == 0)
			_rooms.Remove(room.Pool + "/" + room.Name);
		else
		{
			if (room.Master == c.Actor)
				room.Master = room.Players[0].Actor;
			JsonData left = Event("playerLeft");
			left["actor"] = c.Actor;
			left["master"] = room.Master;
			SendOthers(room, c, left);
		}
		SendLists(room.Pool);
	}

	/// <summary>Sends the RPC on to its targets (the sender has run its own part); buffered ones are kept for later joiners.</summary>
	void Relay(Client c, Room room, JsonData m)
	{
		JsonData rpc = Event("rpc");
		rpc["sender"] = c.Actor;
		foreach (string k in new[] { "view", "method", "prefix", "args" })
			rpc[k] = m[k];
		string target = (string)m["target"];
		if (target.EndsWith("Buffered"))
			room.Buffered.Add(new KeyValuePair<int, JsonData>(c.Actor, rpc));
		foreach (Client p in room.Players)
			if (target == "MasterClient" ? p.Actor == room.Master : target == "Player" ? p.Actor == (int)m["to"] : p != c)
				Send(p, rpc);
	}

	/// <summary>Sends the list of visible rooms to the pool's clients in the lobby.</summary>
	void SendLists(string pool)
	{
		JsonData list = Event("rooms");
		list["players"] = _clients.Count(c => c.Pool == pool);
		list["rooms"] = NewArray();
		foreach (Room room in _rooms.Values)
			if (room.Pool == pool && room.Visible)
				list["rooms"].Add(RoomData(room, true));
		foreach (Client c in _clients)
			if (c.Pool == pool && c.Room == null)
				Send(c, list);
	}

	static JsonData RoomData(Room room, bool lobby)
	{
		JsonData d = NewObject();
		d["name"] = room.Name;
		d["players"] = room.Players.Count;
		d["max"] = room.Max;
		d["open"] = room.Open;
		d["visible"] = room.Visible;
		d["props"] = NewObject();
		foreach (string k in room.Props.Keys)
			if (!lobby || room.LobbyKeys.Contains(k))
				d["props"][k] = room.Props[k];
		return d;
	}

	static JsonData PlayerData(Client c)
	{
		JsonData d = NewObject();
		d["id"] = c.Actor;
		d["name"] = c.Name;
		d["props"] = c.Props;
		return d;
	}

	static void SendOthers(Room room, Client except, JsonData message)
	{
		foreach (Client p in room.Players)
			if (p != except)
				Send(p, message);
	}

	static void Send(Client c, JsonData message)
	{
		try
		{
			c.Writer.WriteLine(message.ToJson());
		}
		catch (Exception e) when (e is IOException || e is ObjectDisposedException)
		{
			// Its own thread sees the client gone and takes it out.
		}
	}

	static JsonData Event(string name)
	{
		JsonData d = NewObject();
		d["ev"] = name;
		return d;
	}

	static JsonData NewObject()
	{
		JsonData d = new JsonData();
		d.SetJsonType(JsonType.Object);
		return d;
	}

	static JsonData NewArray()
	{
		JsonData d = new JsonData();
		d.SetJsonType(JsonType.Array);
		return d;
	}
}
