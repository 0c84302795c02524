using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players of the room on the room screen, a card each (name and level), kept up to date as
/// players come and go. It also holds the room's start button: wired to RoomController.StartLevel,
/// and shown to the master client once a partner is in the room.
/// </summary>
public class PlayerCardListController : MonoBehaviour
{
	public GameObject _playerCardPrefab;

	List<SpriteText> _cards = new List<SpriteText>();

	RoomController _room;

	bool _isShowing;

	void Awake()
	{
		_playerCardPrefab.SetActive(false);
		_room = RoomController.Instance;
		if (_room != null)
		{
			UIButton start = _room._startButton.GetComponent<UIButton>();
			start.scriptWithMethodToInvoke = _room;
			start.methodToInvoke = "StartLevel";
		}
	}

	void Update()
	{
		if (_isShowing)
		{
			Refresh();
		}
	}

	/// <summary>
	/// Lists the room's players, from now on as they change.
	/// </summary>
	public void Show()
	{
		_isShowing = true;
		Refresh();
	}

	public void Hide()
	{
		_isShowing = false;
		ResetData();
	}

	/// <summary>
	/// Drops the cards.
	/// </summary>
	public void ResetData()
	{
		foreach (SpriteText card in _cards)
		{
			Destroy(card.gameObject);
		}
		_cards.Clear();
	}

	void Refresh()
	{
		PhotonPlayer[] players = PhotonNetwork.room != null ? PhotonNetwork.playerList : new PhotonPlayer[0];
		while (_cards.Count < players.Length)
		{
			GameObject go = (GameObject)Instantiate(_playerCardPrefab);
			go.name = "PlayerCard" + _cards.Count;
			go.transform.parent = transform;
			go.SetActive(true);
			_cards.Add(go.GetComponent<SpriteText>());
		}
		while (_cards.Count > players.Length)
		{
			Destroy(_cards[_cards.Count - 1].gameObject);
			_cards.RemoveAt(_cards.Count - 1);
		}
		for (int i = 0; i < players.Length; i++)
		{
			object level = players[i].customProperties[NetworkManager.PlayerCustomPropertiesType.Level.ToString()];
			_cards[i].Text = NetworkManager.Instance.GetPlayerNameFull(players[i].name)
				+ (level == null ? string.Empty : " " + string.Format(LanguageTextManager.GetString("IDS_LEVEL"), level));
		}
		if (_room != null)
		{
			_room._startButton.SetActive(NetworkManager.IsMasterClient && players.Length >= 2);
		}
	}
}
