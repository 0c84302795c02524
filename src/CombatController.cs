using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a stage: spawns the player, plays the waves of the stage's maps (MapDataBase, by the
/// level's _mapGroup) and joins the combat controls to the characters. Attack and skills hit the
/// enemies in reach, block (SKILL2) guards and locks its button, the potion buttons use a potion
/// or buy one with hard currency, pause shows the pause window, the pad moves the player. All waves
/// cleared wins the mission; the player's death offers a revive or loses it. The fight's start and
/// end go to IntentionManager. In a co-op room the master client's waves are fought on every peer;
/// a PvP match has two players and no waves, its rounds counted by PvPManager.
/// </summary>
public class CombatController : MonoBehaviour
{
	public const float SKILL_RAGE_COST = 20f;

	public const float BLOCK_TIME = 1f;

	public const float BLOCK_LOCK_TIME = 3f;

	public const float POTION_HEAL_PERCENT = 50f;

	public const float ENEMY_SPAWN_DISTANCE = 6f;

	public const float MISSION_FINISH_DELAY = 2f;

	public static bool _inPause;

	public static float BULLET_RANDOM_SEED;

	public static float EnemyCommonScaleFactor = 1f;

	static CombatController _instance;

	public ButtonInput _buttonInput;

	public Joystick _joyStick;

	public HUD _hud;

	public PauseWindow _pauseWindow;

	public PlayerLevelConfigDataBase _playerLevelConfigDataBase;

	public MapDataBase _mapDataBase;

	public GameObject _playerPrefab;

	public GameObject _playerDualPrefab;

	public GameObject _enemyPrefab;

	/// <summary>
	/// The player prefabs by name: index 1 is PlayerPrefab, the others PlayerDualPrefab.
	/// </summary>
	public string[] _playerPrefabNames = { "PlayerWarriorDual", "PlayerWarrior" };

	/// <summary>
	/// Hard currency for one potion when the inventory has none.
	/// </summary>
	public int _potionHcPrice = 1;

	public bool isShowingRecommendedIAPPopUp;

	public bool isShowingResurgeWindow;

	bool _playerAcceptInput;

	PlayerWarrior _playerController;

	List<ActionController> _playerControllers = new List<ActionController>();

	List<ActionController> _enemys = new List<ActionController>();

	List<Wave> _waves = new List<Wave>();

	int _waveIndex;

	bool _missionFinished;

	bool _waveEventSent;

	float _blockReadyTime;

	int _curPvpRound;

	bool _roundOver;

	LevelData _levelData;

	public static CombatController Instance
	{
		get { return _instance; }
	}

	public bool PlayerAcceptInput
	{
		get { return _playerAcceptInput; }
		set { _playerAcceptInput = value; }
	}

	public PlayerWarrior PlayerController
	{
		get { return _playerController; }
	}

	public List<ActionController> PlayerControllers
	{
		get { return _playerControllers; }
	}

	public List<ActionController> Enemys
	{
		get { return _enemys; }
	}

	public GameObject PlayerPrefab
	{
		get { return _playerPrefab; }
	}

	public GameObject PlayerDualPrefab
	{
		get { return _playerDualPrefab; }
	}

	public int CurPvpRound
	{
		get { return _curPvpRound; }
	}

	/// <summary>
	/// The wave being fought, from 1; WaveCount once all are cleared.
	/// </summary>
	public int CurrentWave
	{
		get { return Mathf.Min(_waveIndex + 1, _waves.Count); }
	}

	public int WaveCount
	{
		get { return _waves.Count; }
	}

	void Awake()
	{
		_instance = this;
		_inPause = false;
		Time.timeScale = 1f;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
			_inPause = false;
			Time.timeScale = 1f;
		}
	}

	void Start()
	{
		_buttonInput.ConnectionFunction(OnButtonPress);
		_joyStick.ConnectionFunction(OnPadPress);
		string stageId = GameManager.Instance.SelectedStageId;
		if (string.IsNullOrEmpty(stageId))
		{
			stageId = GameManager.Instance.LevelManager.GetTutorialLevel();
			GameManager.Instance.SelectedStageId = stageId;
		}
		GameManager.Instance.ResolveLevelData(stageId, out _levelData);
		if (string.IsNullOrEmpty(GameManager.Instance.SelectedTowerId) && _levelData != null)
		{
			GameManager.Instance.SelectedTowerId = _levelData._towerId;
		}
		TutorialManager.Instance.IsTutorialLevel = _levelData != null && _levelData._difficulty.ToUpper() == "TUTORIAL";
		// The block step ends with the tutorial fight it began in, so a fight lost or left in it swallows no presses.
		TutorialManager.Instance.IsTutorialBlock = false;
		if (IntentionManager.Instance != null)
		{
			IntentionManager.Instance.IsArena = IsArenaLevel();
			IntentionManager.Instance.onEnterCombat();
		}
		SpawnPlayer();
		UpdatePotionIcons();
		_playerAcceptInput = true;
		if (IsPvP)
		{
			PvPManager.Instance.startBattle();
			PvPManager.Instance.StartRound();
			return;
		}
		LoadWaves();
		SpawnWave();
	}

	/// <summary>
	/// A PvP match in a room: two players and no waves.
	/// </summary>
	public bool IsPvP
	{
		get { return NetworkManager.Instance.IsPVPEnabled && PGSNetworkManager.Instance.IsMultiplayerMode; }
	}

	/// <summary>
	/// The player's own warrior; in a room it is made on every peer (on its side of the arena by
	/// NID in PvP).
	/// </summary>
	void SpawnPlayer()
	{
		Vector3 position = IsPvP ? PvPPosition(NetworkManager.Instance.NID) : Vector3.zero;
		GameObject go = Spawn(_playerPrefab, _playerPrefabNames[1], position);
		_playerController = go.GetComponent<PlayerWarrior>();
		if (_playerController == null)
		{
			_playerController = go.AddComponent<PlayerWarrior>();
		}
		_playerController.InitFromProfile(GetPlayerLevelConfig());
		_playerControllers.Add(_playerController);
		if (PGSNetworkManager.Instance.IsMultiplayerMode)
		{
			NetworkManager.Instance.BindNetworkComponent(go, _playerPrefabNames[1], position, Quaternion.identity);
		}
	}

	static Vector3 PvPPosition(int nid)
	{
		return new Vector3(nid == 0 ? -ENEMY_SPAWN_DISTANCE / 2 : ENEMY_SPAWN_DISTANCE / 2, 0f, 0f);
	}

	/// <summary>
	/// Whom the player's strikes reach: the other players in PvP, else the enemies.
	/// </summary>
	public List<ActionController> Opponents
	{
		get { return IsPvP ? _playerControllers.FindAll(p => p != _playerController) : _enemys; }
	}

	PlayerLevelConfigData GetPlayerLevelConfig()
	{
		int level = GameManager.Instance.PlayerProfile.CurrentLevel;
		PlayerLevelConfigData found = null;
		foreach (PlayerLevelConfigData data in _playerLevelConfigDataBase._dataTable)
		{
			if (data._level <= level && (found == null || data._level > found._level))
			{
				found = data;
			}
		}
		return found;
	}

	/// <summary>
	/// The waves of the level's maps, in order.
	/// </summary>
	void LoadWaves()
	{
		_waves.Clear();
		if (_levelData == null || _levelData._mapGroup == null)
		{
			return;
		}
		MapManager maps = new MapManager(new MapDataBase[] { _mapDataBase });
		foreach (string mapId in _levelData._mapGroup)
		{
			MapData map = maps[mapId];
			if (map != null && map._waveGroup != null)
			{
				_waves.AddRange(map._waveGroup);
			}
		}
	}

	/// <summary>
	/// The enemies of the current wave, on a ring around the player; with no wave left the mission
	/// is won. In a room the master client spawns them on every peer.
	/// </summary>
	void SpawnWave()
	{
		if (_waveIndex >= _waves.Count)
		{
			MissionFinished(true);
			return;
		}
		bool inRoom = PGSNetworkManager.Instance.IsMultiplayerMode;
		if (inRoom && !NetworkManager.IsMasterClient)
		{
			return;
		}
		List<string> ids = new List<string>();
		foreach (EnemySpawnData spawn in _waves[_waveIndex]._enemySpawnDataList)
		{
			for (int i = 0; i < spawn._enemyAmount; i++)
			{
				ids.Add(spawn._enemyId);
			}
		}
		Vector3 center = _playerController.transform.position;
		for (int i = 0; i < ids.Count; i++)
		{
			float angle = 2f * Mathf.PI * i / ids.Count;
			Vector3 position = center + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * ENEMY_SPAWN_DISTANCE;
			bool destroyedByOther;
			GameObject prefab = GetEnemyPrefabByName(ids[i], out destroyedByOther);
			GameObject go = prefab != null ? GameObjectPool.Instance.AcquireLocal(prefab, position, Quaternion.identity, destroyedByOther) : Spawn(null, ids[i], position);
			go.name = ids[i];
			EnemyController enemy = go.GetComponent<EnemyController>();
			if (enemy == null)
			{
				enemy = go.AddComponent<EnemyController>();
			}
			if (IsArenaLevel())
			{
				go.transform.localScale *= EnemyCommonScaleFactor;
			}
			enemy.Init(ids[i], _playerControllers);
			_enemys.Add(enemy);
			if (inRoom)
			{
				NetworkManager.Instance.BindNetworkComponent(go, ids[i], position, Quaternion.identity);
			}
		}
	}

	GameObject Spawn(GameObject prefab, string name, Vector3 position)
	{
		GameObject go = prefab != null ? GameManager.Instance.InstanceObjectLocal(prefab, position, Quaternion.identity) : new GameObject(name);
		go.name = name;
		go.transform.position = position;
		return go;
	}

	public GameObject GetEnemyPrefabByName(string name, out bool destroyedByOther)
	{
		destroyedByOther = false;
		return _enemyPrefab;
	}

	/// <summary>
	/// Arena levels sit in towers whose id starts with "arena".
	/// </summary>
	public bool IsArenaLevel()
	{
		return _levelData != null && _levelData._towerId.StartsWith("arena");
	}

	public void OnEnemyDie(EnemyController enemy)
	{
		_enemys.Remove(enemy);
		if (_enemys.Count == 0 && !_missionFinished)
		{
			_waveIndex++;
			SpawnWave();
		}
	}

	// ---- input ----

	void OnButtonPress(bool isPress, ButtonInput.BUTTONID buttonId)
	{
		if (!isPress || _playerController == null || !_playerController.IsAlive)
		{
			return;
		}
		switch (buttonId)
		{
			case ButtonInput.BUTTONID.ATTACK:
				_playerController.Strike(1f, 1f);
				break;
			case ButtonInput.BUTTONID.SKILL1:
				_playerController.UseSkill(SKILL_RAGE_COST, 2f, 1.5f);
				break;
			case ButtonInput.BUTTONID.SKILL2:
				PressBlockButton();
				break;
			case ButtonInput.BUTTONID.SKILL3:
			case ButtonInput.BUTTONID.SKILL4:
				_playerController.UseSkill(SKILL_RAGE_COST, 1.5f, 2f);
				break;
			case ButtonInput.BUTTONID.POWER:
				UsePotion(0);
				break;
			case ButtonInput.BUTTONID.POWER2:
				UsePotion(1);
				break;
			case ButtonInput.BUTTONID.PAUSE:
				Pause();
				_pauseWindow.Show();
				break;
		}
	}

	void OnPadPress(bool isPress, Vector3 dir)
	{
		if (_playerController != null)
		{
			_playerController.SetMoveDirection(isPress ? dir : Vector3.zero);
		}
	}

	/// <summary>
	/// Guards for BLOCK_TIME and locks the block button for BLOCK_LOCK_TIME; a block ends the block
	/// tutorial.
	/// </summary>
	public void PressBlockButton()
	{
		if (_playerController == null || Time.time < _blockReadyTime)
		{
			return;
		}
		_blockReadyTime = Time.time + BLOCK_LOCK_TIME;
		_playerController.Block(BLOCK_TIME);
		_buttonInput.ForceLockButton(ButtonInput.BUTTONID.SKILL2, BLOCK_LOCK_TIME);
		if (TutorialManager.Instance.IsTutorialBlock && !TutorialManager.Instance.IsTutorialBlockFinish)
		{
			TutorialManager.Instance.IsTutorialBlockFinish = true;
			TutorialManager.Instance.IsTutorialBlock = false;
			_buttonInput.DestroyBlockArrow();
			GameManager.Instance.Save();
		}
	}

	/// <summary>
	/// Potion 0 heals POTION_HEAL_PERCENT of the hit points, potion 1 fills the rage. One from the
	/// inventory, or bought with hard currency when there is none; without enough the offer opens.
	/// </summary>
	void UsePotion(int index)
	{
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		if (!TakeDrug(profile.PlayerInventory, index))
		{
			if (GWalletHelper.SubtractCurrency(_potionHcPrice, "DEBIT_IN_APP_PURCHASE", index == 0 ? "Buy HP Potion" : "Buy Rage Potion") != GWalletHelper.SUBTRACT_OK)
			{
				GoIAPPopup();
				return;
			}
			UseHcInGame(_potionHcPrice);
		}
		if (index == 0)
		{
			_playerController.Heal(_playerController.MaxHitPoints * POTION_HEAL_PERCENT / 100f);
		}
		else
		{
			_playerController.FillRage();
		}
		GameManager.Instance.Save();
		UpdatePotionIcons();
	}

	static bool TakeDrug(PlayerInventory inventory, int index)
	{
		ItemData.ItemType type = index == 0 ? ItemData.ItemType.HpPotion : ItemData.ItemType.RagePotion;
		foreach (ItemInfo info in inventory.Items)
		{
			ItemData data = GameManager.Instance.ItemDatabase[info._itemId];
			if (data != null && ItemData.GetItemType(data) == type && info._count > 0)
			{
				info._count--;
				if (info._count == 0)
				{
					inventory.Items.Remove(info);
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each potion button shows its count, or the buy icon when there is none.
	/// </summary>
	void UpdatePotionIcons()
	{
		PlayerInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory;
		_buttonInput.SetHCIconState(0, inventory.GetDrugCount(0) > 0);
		_buttonInput.SetHCIconState(1, inventory.GetDrugCount(1) > 0);
	}

	// ---- pause and purchases ----

	public void Pause()
	{
		_inPause = true;
		Time.timeScale = 0f;
		if (_playerController != null)
		{
			_playerController.SetMoveDirection(Vector3.zero);
		}
	}

	public void Resume()
	{
		_inPause = false;
		Time.timeScale = 1f;
		_pauseWindow.MoveOut();
		_buttonInput.igmNowShowing = ButtonInput.IGM.NONE;
	}

	/// <summary>
	/// Hard currency spent in the fight (already taken from the wallet): kept.
	/// </summary>
	public void UseHcInGame(int hc)
	{
		Logger.log(LOG_TYPE.CombatController, "hc used in game: " + hc);
		GameManager.Instance.Save();
	}

	/// <summary>
	/// The in-game hard currency offer; where the store can't offer it, the not-enough popup.
	/// </summary>
	public void GoIAPPopup()
	{
		if (IAPManager.Instance != null && IAPManager.Instance.IsAvailable())
		{
			IAPManager.Instance.ShowIapPurchaseConfirmHc();
		}
		if (!isShowingRecommendedIAPPopUp)
		{
			PopupManager.Instance.ShowHcNotEnough();
		}
	}

	/// <summary>
	/// Logs once how far the player got (the wave) when the fight is left for the given reason.
	/// </summary>
	public void CheckSendWaveEvent(string name)
	{
		if (_waveEventSent)
		{
			return;
		}
		_waveEventSent = true;
		Logger.log(LOG_TYPE.CombatController, "wave event: " + name + " at wave " + CurrentWave + " of " + WaveCount);
	}

	// ---- end of the mission ----

	public void OnPlayerDie(PlayerWarrior player)
	{
		if (_missionFinished)
		{
			return;
		}
		if (IsPvP)
		{
			if (player != _playerController)
			{
				GameManager.Instance.PlayerProfile.PvPKillCount++;
			}
			onNextRound();
			return;
		}
		if (player != _playerController)
		{
			return;
		}
		_playerAcceptInput = false;
		PlayerLevelConfigData config = GetPlayerLevelConfig();
		if (config == null || NetworkManager.Instance.IsPVPEnabled)
		{
			MissionFinished(false);
			return;
		}
		isShowingResurgeWindow = true;
		_buttonInput.igmNowShowing = ButtonInput.IGM.RESURGE;
		ButtonConfig revive = new ButtonConfig();
		revive._text = LanguageTextManager.GetString("IDS_BUTTON_REVIVE");
		revive.script = this;
		revive._method = "OnRevive";
		ButtonConfig giveUp = new ButtonConfig();
		giveUp._text = LanguageTextManager.GetString("IDS_BUTTON_GIVE_UP");
		giveUp.script = this;
		giveUp._method = "OnGiveUp";
		string message = string.Format(LanguageTextManager.GetString("IDS_POPUP_REVIVE"), config._reviveHcCost);
		PopupManager.Instance.ShowPopup(string.Empty, message, string.Empty, string.Empty, null, revive, null, giveUp, null);
	}

	/// <summary>
	/// Pays the revive and stands the player up; without enough hard currency the offer opens.
	/// </summary>
	public void OnRevive()
	{
		int cost = GetPlayerLevelConfig()._reviveHcCost;
		if (GWalletHelper.SubtractCurrency(cost, "DEBIT_IN_APP_PURCHASE", "Revive") != GWalletHelper.SUBTRACT_OK)
		{
			GoIAPPopup();
			return;
		}
		UseHcInGame(cost);
		PopupManager.Instance.Close();
		isShowingResurgeWindow = false;
		_buttonInput.igmNowShowing = ButtonInput.IGM.NONE;
		_playerController.Revive();
		_playerAcceptInput = true;
	}

	public void OnGiveUp()
	{
		PopupManager.Instance.Close();
		isShowingResurgeWindow = false;
		MissionFinished(false);
	}

	/// <summary>
	/// A win pays the level's reward, unlocks what follows (endless mode, the next tower, the next
	/// level) and finishes the tutorial level; a loss asks the store to recommend. Then saves and
	/// goes back after MISSION_FINISH_DELAY.
	/// </summary>
	public void MissionFinished(bool win)
	{
		if (_missionFinished)
		{
			return;
		}
		_missionFinished = true;
		_playerAcceptInput = false;
		GameManager game = GameManager.Instance;
		string stageId = game.SelectedStageId;
		if (win)
		{
			if (_levelData != null && _levelData._reward > 0)
			{
				GWalletHelper.AddSoftCurrency(_levelData._reward, "CREDIT_LEVEL_REWARD", "Level reward " + stageId);
				game.PlayerProfile.AddSoftCurrency(_levelData._reward);
			}
			if (TutorialManager.Instance.IsTutorialLevel)
			{
				TutorialManager.Instance.IsTutorialLevelFinish = true;
				TutorialManager.Instance.IsTutorialLevel = false;
			}
			else if (_levelData != null)
			{
				game.LevelManager.TryUnlockEndless(stageId);
				game.LevelManager.TryUnlockNextTower(stageId);
				string next = game.LevelManager.GetNextLevel(stageId);
				if (next != string.Empty && next != stageId && !game.PlayerProfile.IsLevelUnLocked(next))
				{
					game.PlayerProfile.UnlockLevel(next, (int)LevelPlayerState.LEVEL_UNLOCK_NOT_SHOWED);
				}
			}
		}
		else
		{
			game.NeedTryShowFailRecommendInStore = true;
		}
		MessageController message = MessageController.Instance;
		if (message != null)
		{
			message.AddMessage(LanguageTextManager.GetString(win ? "IDS_MISSION_COMPLETE" : "IDS_MISSION_FAILED"));
		}
		if (IntentionManager.Instance != null)
		{
			IntentionManager.Instance.isCombatFinish = win;
		}
		game.Save();
		StartCoroutine(WaitForMissionFinish(MISSION_FINISH_DELAY));
	}

	/// <summary>
	/// Leaves the fight after the given seconds: PvP to its lobby, otherwise home.
	/// </summary>
	public IEnumerator WaitForMissionFinish(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (NetworkManager.Instance.IsPVPEnabled)
		{
			if (PvPManager.Instance.IsPractice)
			{
				BackToPracticeLobby();
			}
			else
			{
				BackToPvpLobby();
			}
		}
		else
		{
			BackHome();
		}
	}

	/// <summary>
	/// Home; a single-play stage opens the level select there (the store, with its offer, after a
	/// lost one), a multiplayer one the lobby.
	/// </summary>
	public void BackHome()
	{
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			GameManager.Instance.GoToLobby = true;
		}
		else if (GameManager.Instance.NeedTryShowFailRecommendInStore)
		{
			GameManager.Instance.GoToStore = true;
		}
		else
		{
			GameManager.Instance.GoToLevelSelect = true;
		}
		LeaveFight();
	}

	public void BackToPvpLobby()
	{
		GameManager.Instance.GoToPvpLobby = true;
		LeaveFight();
	}

	public void BackToPracticeLobby()
	{
		GameManager.Instance.GoToPracticeLobby = true;
		LeaveFight();
	}

	public void BackToGCLobby()
	{
		GameManager.Instance.GoToGCLobby = true;
		LeaveFight();
	}

	void LeaveFight()
	{
		_inPause = false;
		Time.timeScale = 1f;
		if (IntentionManager.Instance != null)
		{
			IntentionManager.Instance.onExitCombat();
		}
		if (PGSNetworkManager.Instance.IsMultiplayerMode)
		{
			NetworkManager.Instance.LeaveRoom();
		}
		GameManager.Instance.GotoState(GameManager.State.HOME);
	}

	// ---- PvP rounds, driven by PvPManager ----

	/// <summary>
	/// Every player stands for the round and input is taken.
	/// </summary>
	public void SetNextPVPFightState()
	{
		foreach (ActionController controller in _playerControllers)
		{
			if (controller.IsAlive)
			{
				controller.SetNextState(EW_STATE_LIST.STATE_IDLE);
			}
		}
		_playerAcceptInput = true;
		_roundOver = false;
	}

	/// <summary>
	/// Every player back at full hit points where the fight started.
	/// </summary>
	public void PVP_PlayerRespawn()
	{
		_playerController.transform.position = PvPPosition(NetworkManager.Instance.NID);
		foreach (ActionController controller in _playerControllers)
		{
			controller.SetMoveDirection(Vector3.zero);
			controller.Revive();
		}
	}

	/// <summary>
	/// The round is over (a player fell, or its time ran out): won while the player stands and the
	/// opponent does not, lost the other way round, else a draw. PvPManager counts it and settles
	/// the match once it is decided; then the fight goes back to the lobby, else the next round
	/// starts.
	/// </summary>
	public void onNextRound()
	{
		if (_missionFinished || _roundOver)
		{
			return;
		}
		_roundOver = true;
		_curPvpRound++;
		_playerAcceptInput = false;
		PvPManager pvp = PvPManager.Instance;
		bool standing = _playerController.IsAlive;
		bool opponentStanding = Opponents.Exists(p => p.IsAlive);
		pvp.curRoundResult = standing == opponentStanding ? PvPManager.Result.E_DRAW : standing ? PvPManager.Result.E_WIN : PvPManager.Result.E_LOSE;
		pvp.OnRoundOver();
		if (pvp.IsPvPFighting)
		{
			StartCoroutine(pvp.nextRound(MISSION_FINISH_DELAY));
			return;
		}
		_missionFinished = true;
		bool win = pvp.matchResult == PvPManager.Result.E_WIN;
		if (MessageController.Instance != null)
		{
			MessageController.Instance.AddMessage(LanguageTextManager.GetString(win ? "IDS_MISSION_COMPLETE" : "IDS_MISSION_FAILED"));
		}
		if (IntentionManager.Instance != null)
		{
			IntentionManager.Instance.isCombatFinish = win;
		}
		StartCoroutine(WaitForMissionFinish(MISSION_FINISH_DELAY));
	}

	/// <summary>
	/// The round's time is up. The master client keeps the round clock, so its time-up ends the
	/// round on the other peer too.
	/// </summary>
	public void roundTimeUp()
	{
		_playerAcceptInput = false;
		foreach (ActionController controller in _playerControllers)
		{
			controller.SetMoveDirection(Vector3.zero);
		}
		if (IsPvP && NetworkManager.IsMasterClient)
		{
			_playerController.SendRPC(NetworkComponentController.ROUND_OVER_METHOD, RPCMode.Others);
		}
	}
}
