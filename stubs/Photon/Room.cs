// Stand-in for Photon PUN 1.x's RoomInfo and Room: a room as the lobby lists it and the room the player is in, with
// the game's own matchmaking members (PvPID, Score, PowerScore).
using System;
using System.Collections;

public class RoomInfo
{
	public string name { get; private set; }

	public int playerCount { get; internal set; }

	public int maxPlayers { get; private set; }

	/// <summary>In a lobby list, only the properties the creator listed for the lobby.</summary>
	public Hashtable customProperties { get; private set; }

	/// <summary>The room's PvP id, read from its custom property by setPvPID.</summary>
	public string PvPID { get; private set; }

	/// <summary>How far the room's PvP score is from the player's, set by setScore.</summary>
	public int Score { get; private set; }

	/// <summary>How far the room's power score is from the player's, set by setPowerScore.</summary>
	public int PowerScore { get; private set; }

	internal RoomInfo(string name, int playerCount, int maxPlayers, Hashtable customProperties)
	{
		this.name = name;
		this.playerCount = playerCount;
		this.maxPlayers = maxPlayers;
		this.customProperties = customProperties;
	}

	public void setPvPID(string key) { PvPID = customProperties[key]?.ToString(); }

	public void setScore(string key, int ownScore) { Score = Math.Abs(Number(key) - ownScore); }

	public void setPowerScore(string key, int ownPowerScore) { PowerScore = Math.Abs(Number(key) - ownPowerScore); }

	int Number(string key)
	{
		int n;
		int.TryParse(customProperties[key]?.ToString(), out n);
		return n;
	}
}

/// <summary>The room the player is in: closing or hiding it tells the server.</summary>
public class Room : RoomInfo
{
	bool _open, _visible;

	internal Room(string name, int playerCount, int maxPlayers, Hashtable customProperties, bool open, bool visible)
		: base(name, playerCount, maxPlayers, customProperties)
	{
		_open = open;
		_visible = visible;
	}

	/// <summary>A closed room cannot be joined.</summary>
	public bool open
	{
		get { return _open; }
		set { _open = value; PhotonNetwork.SendRoomState(this); }
	}

	/// <summary>An invisible room is left out of the lobby's list.</summary>
	public bool visible
	{
		get { return _visible; }
		set { _visible = value; PhotonNetwork.SendRoomState(this); }
	}
}
