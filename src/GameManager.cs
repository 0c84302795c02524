using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Survives scene loads and owns the game state: the current scene (HOME or COMBAT), the stage,
/// tower and mode the player picked, the flags that open a home screen on return from combat,
/// the data tables and the player's profile.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum State
	{
		HOME,
		COMBAT,
	}

	public enum GameMode
	{
		SinglePlay,
		Multiplay,
	}

	const string PROFILE_KEY = "PlayerProfile";

	const string FIRST_TOWER = "tower_01";

	/// <summary>
	/// The store entry of the special equipment offer.
	/// </summary>
	public const string GANGNAM_STORE_ID = "store_gangnam_set";

	static GameManager _instance;

	public LevelDataBase _levelDataBase;

	public LevelRecommendDataBase _levelRecommendDataBase;

	public LateGameConst _lateGameConst;

	public ItemDataList _itemDataList;

	LevelManager _levelManager;

	ItemDatabase _itemDatabase;

	PlayerProfile _playerProfile;

	List<TowerData> _towers;

	State _currentState;

	bool _stateLoaded;

	public GameMode SelectedGameMode;

	public string SelectedStageId;

	public string SelectedTowerId;

	public bool IsSinglePlayer;

	public bool IsHardMode;

	public int DeviceLevel = 1;

	public bool FirstEnterMainMenu = true;

	public bool DontSave;

	public bool GoToInventory;

	public bool GoToStore;

	public bool GoToLevelSelect;

	public bool GoToLobby;

	public bool GoToSkill;

	public bool GotoTowerSelect;

	public bool GoToOption;

	public bool GoToGCLobby;

	public bool GoToDratonTitle;

	public bool GoToPvpLobby;

	public bool GoToPracticeLobby;

	public int GCInviteState;

	public bool NeedShowPlayHaven;

	public bool NeedTryShowFailRecommendInStore;

	/// <summary>
	/// Double coins for this session (a subscription restored by IAPManager).
	/// </summary>
	public bool forceDoubleCoin;

	public DragonTitleDataBase _dragonTitleDataBase;

	public static GameManager Instance
	{
		get { return _instance; }
	}

	public State CurrentState
	{
		get { return _currentState; }
	}

	public ItemDatabase ItemDatabase
	{
		get { return _itemDatabase; }
	}

	public LevelManager LevelManager
	{
		get { return _levelManager; }
	}

	public PlayerProfile PlayerProfile
	{
		get { return _playerProfile; }
	}

	public LateGameConst LateGameConst
	{
		get { return _lateGameConst; }
	}

	public bool IsDungeon
	{
		get
		{
			TowerData tower = GetTowerData(SelectedTowerId);
			return tower != null && tower._isDungeon;
		}
	}

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		_levelManager = new LevelManager(_levelDataBase);
		_itemDatabase = new ItemDatabase(new ItemDataList[] { _itemDataList });
		_towers = new List<TowerData>();
		foreach (LevelData level in _levelDataBase._dataTable)
		{
			// Hard-mode rows sit in a tower id ending in "_h"; the base tower stands for both.
			if (LevelManager.isHardLevel(level._towerId) || GetTowerData(level._towerId) != null)
			{
				continue;
			}
			TowerData tower = new TowerData();
			tower._towerId = level._towerId;
			tower._isDungeon = level._towerId.StartsWith("dungeon");
			_towers.Add(tower);
		}
		LoadProfile();
	}

	void LoadProfile()
	{
		string json = PlayerPrefs.GetString(PROFILE_KEY, string.Empty);
		if (json.Length > 0)
		{
			_playerProfile = JsonMapper.ToObject<PlayerProfile>(json);
			return;
		}
		_playerProfile = new PlayerProfile();
		_playerProfile.UnlockTower(FIRST_TOWER);
		_playerProfile.UnlockLevel(_levelManager.GetLevel(FIRST_TOWER, "NORMAL", 1), (int)LevelPlayerState.LEVEL_UNLOCK_SHOWED);
	}

	void OnApplicationQuit()
	{
		Save();
	}

	public void Save()
	{
		if (DontSave)
		{
			return;
		}
		PlayerPrefs.SetString(PROFILE_KEY, JsonMapper.ToJson(_playerProfile));
	}

	public void GotoState(State state)
	{
		GotoState(state, false);
	}

	/// <summary>
	/// Loads the state's scene. Going to the state the game is already in does nothing unless
	/// reload is set.
	/// </summary>
	public void GotoState(State state, bool reload)
	{
		if (_stateLoaded && state == _currentState && !reload)
		{
			return;
		}
		_stateLoaded = true;
		_currentState = state;
		SceneManager._instance.LoadScene(state == State.HOME ? "home" : "combat");
	}

	public TowerData GetTowerData(string towerId)
	{
		return _towers.Find(t => t._towerId == towerId);
	}

	/// <summary>
	/// The tower after this one in the level table, dungeons left out; empty after the last.
	/// </summary>
	public string GetNextTowerId(string towerId)
	{
		List<TowerData> towers = _towers.FindAll(t => !t._isDungeon);
		int index = towers.FindIndex(t => t._towerId == towerId);
		if (index < 0 || index + 1 >= towers.Count)
		{
			return string.Empty;
		}
		return towers[index + 1]._towerId;
	}

	public LevelRecommendData GetLevelRecommendData(string levelId)
	{
		foreach (LevelRecommendData data in _levelRecommendDataBase._dataTable)
		{
			if (data._levelId == levelId)
			{
				return data;
			}
		}
		return null;
	}

	public bool ResolveLevelData(string levelId, out LevelData levelData)
	{
		levelData = _levelManager[levelId];
		return levelData != null;
	}

	/// <summary>
	/// The display texts of a level: its tower, its own name and its description.
	/// </summary>
	public bool ResolveLevelInfo(string levelId, out string towerName, out string stageName, out string description)
	{
		LevelData data;
		towerName = stageName = description = null;
		if (!ResolveLevelData(levelId, out data))
		{
			return false;
		}
		towerName = LanguageTextManager.GetString(data._towerName);
		stageName = LanguageTextManager.GetString(data._name);
		description = LanguageTextManager.GetString(data._desc);
		return true;
	}

	public GameObject InstanceObject(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return InstanceObjectLocal(prefab, position, rotation);
	}

	public GameObject InstanceObjectLocal(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return (GameObject)Instantiate(prefab, position, rotation);
	}

	public void DestoryObject(GameObject go)
	{
		Destroy(go);
	}

	/// <summary>
	/// Players in the game: one alone, else the room's.
	/// </summary>
	public int GetPlayerCount()
	{
		return SelectedGameMode == GameMode.SinglePlay ? 1 : NetworkManager.Instance.PlayerCounts;
	}

	public bool IsCoinBuffOn
	{
		get { return forceDoubleCoin || PromotionManager.Instance.CoinPromotion.isInTime(); }
	}

	/// <summary>
	/// The coin multiplier in percent: double coins, or the coin promotion's ratio, whichever is more.
	/// </summary>
	public int CoinBuffEffect
	{
		get
		{
			int promotion = PromotionManager.Instance.CoinPromotion.isInTime() ? (int)(PromotionManager.Instance.CoinPromotion._ratio * 100 + 0.1f) : 100;
			return Mathf.Max(forceDoubleCoin ? 200 : 100, promotion);
		}
	}

	public void ShowStateMessagePopup(string message)
	{
		ShowStateMessagePopup(message, null);
	}

	public void ShowStateMessagePopup(string message, ButtonConfig button)
	{
		StateMessagePopupManager.Instance.Show(message, button);
	}

	public DragonTitleData GetDragonTitleData(string id)
	{
		foreach (DragonTitleData data in _dragonTitleDataBase._dataTable)
		{
			if (data._id == id)
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// The title the player bears: the one chosen, else the first.
	/// </summary>
	public DragonTitleData GetCurrentTitleData()
	{
		return GetDragonTitleData(_playerProfile.CurrentTitleId) ?? _dragonTitleDataBase._dataTable[0];
	}

	/// <summary>
	/// A title is earned once its level is unlocked; true while an earned one is not yet awarded.
	/// </summary>
	public bool IsAnyTitleUnAwarded()
	{
		foreach (DragonTitleData data in _dragonTitleDataBase._dataTable)
		{
			if (_playerProfile.IsLevelUnLocked(data._levelId) && !_playerProfile.AwardedTitles.Contains(data._id))
			{
				return true;
			}
		}
		return false;
	}

	public bool IsShowNewSkillUpgradeTip()
	{
		return _playerProfile.SkillPoints > 0;
	}

	/// <summary>
	/// Whether the inventory holds an item of the special equipment offer.
	/// </summary>
	public bool IsOwnGangumEquipment()
	{
		StoreData offer = StoreDataManager.Instance.GetStoreData(GANGNAM_STORE_ID);
		foreach (StoreData.StoreItem item in offer.Items)
		{
			if (_playerProfile.PlayerInventory.Items.Exists(i => i._itemId == item.ItemID))
			{
				return true;
			}
		}
		return false;
	}
}
