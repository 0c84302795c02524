using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Plugins.ASocial;

/// <summary>
/// The Play Game Services side of multiplayer. UsingPGS is false in this build: rooms, players and
/// RPCs go through Photon (NetworkManager), so what the shared code asks here (the room, the local
/// participant, the host) is answered for the Photon room the player is in.
/// </summary>
public class PGSNetworkManager : MonoBehaviour
{
	/// <summary>
	/// The methods a packet may call on this manager, by name.
	/// </summary>
	public enum Method_Names
	{
		OnNetworkLoadedLevel,
	}

	/// <summary>
	/// False: the game takes the Photon path.
	/// </summary>
	public static readonly bool UsingPGS = false;

	/// <summary>
	/// Methods whose packets name the synced object by its guid (IObjectEW.SendRPC).
	/// </summary>
	public static readonly List<string> NetworkSync_Methods = new List<string> { NetworkSyncController.SYNC_METHOD };

	static PGSNetworkManager _instance;

	Dictionary<string, ActionController> _guidToActionControllerMap = new Dictionary<string, ActionController>();

	bool _isPVPEnabled;

	int _tagCount;

	public static PGSNetworkManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// The synced objects of the match by the guid their controller carries.
	/// </summary>
	public Dictionary<string, ActionController> GUIDToActionControllerMap
	{
		get { return _guidToActionControllerMap; }
	}

	public bool IsPVPEnabled
	{
		get { return _isPVPEnabled; }
		set { _isPVPEnabled = value; }
	}

	/// <summary>
	/// True while the player is in a room, where a match with others goes on.
	/// </summary>
	public bool IsMultiplayerMode
	{
		get { return PhotonNetwork.room != null; }
	}

	/// <summary>
	/// True for the room's host: the master client of the room the player is in.
	/// </summary>
	public bool IsServer
	{
		get { return PhotonNetwork.room != null && PhotonNetwork.isMasterClient; }
	}

	/// <summary>
	/// The local player as a participant of the room: the signed-in id, the player's name and
	/// whether it hosts the room.
	/// </summary>
	public PlayGameServices.Participant LocalParticipant
	{
		get
		{
			PlayGameServices.Participant local = new PlayGameServices.Participant();
			local.ParticipantID = PlayGameServices.ParticipantID;
			local.DisplayName = PhotonNetwork.playerName;
			local.IsRoomCreator = IsServer;
			return local;
		}
	}

	/// <summary>
	/// The room's custom properties (level id, ...); empty outside a room.
	/// </summary>
	public Hashtable RoomInfo
	{
		get { return PhotonNetwork.room != null ? PhotonNetwork.room.customProperties : new Hashtable(); }
	}

	/// <summary>
	/// A guid for a new synced object, unique across the peers.
	/// </summary>
	public static string GetNewGUID()
	{
		return Guid.NewGuid().ToString("N");
	}

	/// <summary>
	/// A tag for a new synced object: its name and a running number ("Sync" gives "Sync_1", then
	/// "Sync_2").
	/// </summary>
	public string GetNewGameObjectTag(string name)
	{
		_tagCount++;
		return name + "_" + _tagCount;
	}

	/// <summary>
	/// Forgets what the last match left: its synced objects and the tag count. The Photon room is
	/// left through NetworkManager.
	/// </summary>
	public void Reset()
	{
		_guidToActionControllerMap.Clear();
		_tagCount = 0;
	}

	/// <summary>
	/// Asks for a room for a PvP match. On the Photon path the PvP screen searches the listed
	/// rooms for a match to join and hosts one when there is none.
	/// </summary>
	public void CreateRoomForPvP()
	{
		_isPVPEnabled = true;
		PvPUIController.Instance.StartCoroutine("searchRoom");
	}

	/// <summary>
	/// The receiver of NetworkManager.StartLevel's packet (stage id, bullet seed): every peer,
	/// the sender included, enters combat on that stage with that seed.
	/// </summary>
	public void OnNetworkLoadedLevel(Packet packet)
	{
		object[] parameters = packet.GetParameters();
		GameManager.Instance.SelectedStageId = (string)parameters[0];
		CombatController.BULLET_RANDOM_SEED = Convert.ToSingle(parameters[1]);
		if (GameManager.Instance.CurrentState != GameManager.State.COMBAT)
		{
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		}
		else
		{
			GameManager.Instance.GotoState(GameManager.State.COMBAT, true);
		}
	}
}
