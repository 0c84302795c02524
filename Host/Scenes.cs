// The engine's part of the start: which root objects, with which game components, each scene holds
// (scenes are not written as files; the Unity stand-in gives their serialized fields what the scene would).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.AddScene("boot", Boot);
		Engine.AddScene("home", Home);
		Engine.AddScene("combat", Combat);
	}

	/// <summary>The managers, kept across scene loads, and the free-to-play notice that starts the game.</summary>
	static void Boot()
	{
		Manager<AppManager>();
		Manager<GameManager>();
		Manager<SceneManager>();
		Manager<TimerManager>();
		Manager<SoundManager>();
		Manager<ConsoleManager>();
		Manager<PromotionManager>();
		Manager<PopupManager>();
		Manager<StateMessagePopupManager>();
		Manager<StoreDataManager>();
		Manager<PotionManager>();
		Manager<MissionManager>();
		Manager<TutorialManager>();
		Manager<GiftManager>();
		Manager<MBoxManager>();
		Manager<PGSNetworkManager>();
		Manager<LeaderboardIdManager>();
		NetworkManager network = Manager<NetworkManager>();
		network.gameObject.AddComponent<NetworkView>();
		network._networkSyncComponentPrefab = SyncTemplate(network.transform);
		Manager<HttpManager>();
		Manager<PvPManager>();
		Manager<PluginManager>();
		Manager<FlurryManager>();
		Manager<IAPRecommendManager>();
		Manager<DailyBonusManager>();
		Manager<IAPManager>();
		Manager<IntentionManager>();
		Manager<AirPlayManager>();
		new GameObject("IAPWarnning").AddComponent<IAPWarnningController>();
	}

	/// <summary>The home screen: the main menu and the screens HomeUIController brings in by name.</summary>
	static void Home()
	{
		new GameObject("HomeStatesBar").AddComponent<HomeStatesBarController>();
		new GameObject("PlayerSimple").AddComponent<PlayerSimple>();
		// Made before the home object so that the PvP lobby and its leaderboard update before HomeUIController: the back
		// key on the leaderboard's prize detail finds isShowingCompare still set there, and only the detail closes.
		new GameObject("PvPPanel");
		new GameObject("PvPRankPanel");
		GameObject homeObject = new GameObject("Home");
		UIPanelManager panels = homeObject.AddComponent<UIPanelManager>();
		HomeUIController home = homeObject.AddComponent<HomeUIController>();
		home._panelManager = panels;
		panels.initialPanel = Panel(panels, "HomePanel", typeof(MainMenuController));
		MainMenuController menu = panels.initialPanel.GetComponent<MainMenuController>();
		menu._pvpTimerText = Child<SpriteText>(menu.transform, "_pvpTimerText");
		menu._pvpTimer = Child<TimerController>(menu.transform, "_pvpTimer");
		menu._pvpTimer._text = menu._pvpTimerText;
		// The quest toggle's panel, closed at the start: behind the camera until onClickQuest moves it 500 forward.
		menu._missionTrans = Child<Transform>(menu.transform, "_missionTrans");
		menu._missionTrans.localPosition = new Vector3(0f, 0f, -500f);
		menu._missionBtn = Child<UIButton>(menu._missionTrans, "_missionBtn");
		menu._missionText = Child<SpriteText>(menu._missionTrans, "_missionText");
		menu._newQuestFlag = Child<PackedSprite>(menu._missionTrans, "_newQuestFlag");
		menu._rewardQuestFlag = Child<PackedSprite>(menu._missionTrans, "_rewardQuestFlag");
		menu._rewanBtn = Child<UIButton>(menu._missionTrans, "_rewanBtn");
		menu._rewanText = Child<SpriteText>(menu._missionTrans, "_rewanText");
		menu._newRewanBtnFlag = Child<PackedSprite>(menu._missionTrans, "_newRewanBtnFlag");
		foreach (string[] b in new[] { new[] { "_shopButton", "Shop", "GoToStore" }, new[] { "_inventoryButton", "Inventory", "GoToInventory" },
			new[] { "_skillButton", "Skills", "GoToSkillUpgrade" }, new[] { "_optionButton", "Options", "GoToOption" } })
			Button(panels.initialPanel.transform, b[0], b[1], home, b[2]);
		home._inventoryBack = Back(Panel(panels, "InventoryPanel", typeof(InventoryController)), typeof(InventoryController));
		home._storeBack = Back(Panel(panels, "StorePanel", typeof(StoreUIController)), typeof(StoreUIController));
		home._storeTab = Tab(homeObject.transform, "_storeTab", panels, home._storeBack);
		home._inventoryTab = Tab(homeObject.transform, "_inventoryTab", panels, home._inventoryBack);
		Panel(panels, "SkillUpgradePanel", typeof(SkillUpgradeController));
		home._upgradeBack = Back(Panel(panels, "EquipmentUpgradePanel", typeof(EquipmentUpgradeController)), typeof(HomeUIController));
		Panel(panels, "Options", typeof(OptionsController));
		Panel(panels, "StageSelect", typeof(StageSelectController));
		Panel(panels, "LevelSelectPanel", typeof(LevelSelectController));
		Panel(panels, "MissionPanel", typeof(MissionUIController));
		MBoxUIController box = Panel(panels, "MBoxPanel", typeof(MBoxUIController)).GetComponent<MBoxUIController>();
		box._rewardSlot = Markers(box.transform, "_rewardSlot", new[] { "0", "1", "2" });
		box._costText = Child<SpriteText>(box.transform, "_costText");
		box._costAllText = Child<SpriteText>(box.transform, "_costAllText");
		box._mboxPromotion = new Promotion { _priceTexts = new[] { box._costText, box._costAllText } };
		box._tipItems = new[] { Child<MBoxFlyCardController>(box.transform, "_tipItem0"), Child<MBoxFlyCardController>(box.transform, "_tipItem1") };
		Panel(panels, "LobbyPanel", typeof(LobbyController));
		Panel(panels, "RoomPanel", typeof(RoomController));
		home._serverCfg = Panel(panels, "ServerPanel", typeof(ServerCfgController));
		ServerList(home._serverCfg.GetComponent<ServerCfgController>());
		home._moveToTowerAnimClip = new AnimationClip();
		home._moveToTowerAnimClip.name = "MoveToTower";
		Panel(panels, "GameCenterLobbyPanel", typeof(GameCenterLobbyController));
		Panel(panels, "PGSLobbyPanel(Clone)", typeof(PGSLobbyController));
		Panel(panels, "DragonTitlePanel");
		Panel(panels, "WeaponUpgradePanel");
		Panel(panels, "UpgradeSuccessPanel");
		Panel(panels, "DeconstructPanel");
		Panel(panels, "BlackSmithPanel");
		PvPLobby(Panel(panels, "PvPPanel", typeof(PvPUIController)).GetComponent<PvPUIController>());
		RankRows(Panel(panels, "PvPRankPanel", typeof(PvPRankController)).GetComponent<PvPRankController>());
		Panel(panels, "PvPRewardListPanel", typeof(PvPRewardListController));
		Panel(panels, "PvPRewardPanel", typeof(PvPRewardPanelControl));
		Panel(panels, "ItemDetailPanel", typeof(ItemDetailController));
		// The filter's button and panel sit on the inventory screen, shown with it.
		InventoryFilterController filter = new GameObject("InventoryFilter").AddComponent<InventoryFilterController>();
		filter._filterButton = Child<UIButton>(home._inventoryBack.transform.parent, "_filterButton");
		filter._filterPanel = Child<UIPanel>(home._inventoryBack.transform.parent, "_filterPanel");
		new GameObject("IapOneTimeRecommendPopup").AddComponent<IapOneTimeRecommendPopupController>();
		new GameObject("DailyBonusUI").AddComponent<DailyBonusUIControler>();
		new GameObject("IAPPackDetail").AddComponent<IAPPackDetailController>();
		new GameObject("ItemPackDetail").AddComponent<ItemPackDetailController>();
		new GameObject("GangnamPopup").AddComponent<GangnamPopupController>();
		GameObject anchors = new GameObject("CameraAnchors");
		Child<TowerViewAnimation>(anchors.transform, "towerSelection");
	}

	/// <summary>The stage: the combat controller with its controls, HUD and pause window, the cameras, effects, pool, damage over time, loot and message line.</summary>
	static void Combat()
	{
		GameObject root = new GameObject("CombatController");
		CombatController combat = root.AddComponent<CombatController>();
		combat._buttonInput = CombatButtons(root.transform);
		combat._playerPrefab = Template(root.transform, "PlayerWarrior");
		combat._playerPrefab.AddComponent<PlayerWarrior>();
		combat._enemyPrefab = Template(root.transform, "Enemy");
		combat._enemyPrefab.AddComponent<EnemyController>();
		LootTrigger loot = combat._enemyPrefab.AddComponent<LootTrigger>();
		loot._lootFireAnchors = new[] { LootAnchor(loot.transform, 1f, 0f), LootAnchor(loot.transform, -1f, 0f), LootAnchor(loot.transform, 0f, 1f) };
		loot._moneyLootPosControl = new MoneyLootPosControl { _endPos = Child<Transform>(loot.transform, "_endPos"), _timeSeconds = 1f };
		loot._moneyLootPosControl._endPos.localPosition = new Vector3(0f, 0f, -1f);
		combat._pauseWindow = Child<PauseWindow>(root.transform, "_pauseWindow");
		combat._pauseWindow.transform.position = new Vector3(0f, 0f, 10f);
		PauseLinks(combat._pauseWindow);
		new GameObject("CameraController").AddComponent<CameraController>();
		new GameObject("ParticleManager").AddComponent<ParticleManager>();
		new GameObject("GameObjectPool").AddComponent<GameObjectPool>();
		new GameObject("DotManager").AddComponent<DotManager>();
		new GameObject("LootManager").AddComponent<LootManager>()._lootForce = new[] { new Vector3(0f, 5f, 2f), new Vector3(2f, 5f, 0f), new Vector3(-2f, 5f, 0f), new Vector3(0f, 5f, -2f) };
		new GameObject("MessageController").AddComponent<MessageController>();
		new GameObject("ComboCounter").AddComponent<ComboCounter>();
		EZCriticalBar critical = new GameObject("EZCriticalBar").AddComponent<EZCriticalBar>();
		critical._UIShowLife = 1f;
		critical._startScale = 0.5f;
		critical._finaleScale = 1f;
		critical._criticalPanel = Child<PackedSprite>(critical.transform, "_criticalPanel");
		critical._criticalPanel.Hide(true);
		new GameObject("ObjectManager").AddComponent<ObjectManager>();
		new GameObject("RecommendIAPPopup").AddComponent<RecommendIAPPopupController>();
		new GameObject("MultiSummary").AddComponent<MultiSummaryController>();
		new GameObject("PvPMessage").AddComponent<PvPMessageController>();
	}

	/// <summary>The pause window's four buttons in a column, linked for controller navigation (its HandControl), Resume first.</summary>
	static void PauseLinks(PauseWindow window)
	{
		window._handControl = Child<HandControl>(window.transform, "_handControl");
		UIButton[] buttons = new UIButton[4];
		ButtonLink above = null;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = Child<UIButton>(window.transform, "_button" + (i + 1));
			ButtonLink link = buttons[i].gameObject.AddComponent<ButtonLink>();
			link._button = buttons[i];
			link._up = above;
			if (above == null)
				window._handControl._defualtButton = link;
			else
				above._down = link;
			above = link;
		}
		window._button1 = buttons[0];
		window._button2 = buttons[1];
		window._button3 = buttons[2];
		window._button4 = buttons[3];
	}

	/// <summary>A place beside the enemy that a drop is fired towards, at 4 a second.</summary>
	static LootFireAnchor LootAnchor(Transform enemy, float x, float z)
	{
		Transform anchor = Child<Transform>(enemy, "_anchorPos");
		anchor.localPosition = new Vector3(x, 1f, z);
		return new LootFireAnchor { _anchorPos = anchor, _fireSpeed = 4f };
	}

	/// <summary>The action buttons in BUTTONID order, each named after its id, and a marker for each of them in every layout.</summary>
	static ButtonInput CombatButtons(Transform parent)
	{
		ButtonInput input = Child<ButtonInput>(parent, "_buttonInput");
		GameObject go = input.gameObject;
		int count = (int)ButtonInput.BUTTONID.MAX;
		string[] buttons = new string[count];
		input.btns = new UIButton[count];
		for (int i = 0; i < count; i++)
		{
			buttons[i] = ((ButtonInput.BUTTONID)i).ToString();
			input.btns[i] = Child<UIButton>(go.transform, buttons[i]);
		}
		// The split-screen potion buttons, with their icons and counts, are shown only on the TV layout.
		input._btn5_ap = Child<UIButton>(go.transform, "_btn5_ap");
		input._hcIcon1_ap = Child<PackedSprite>(input._btn5_ap.transform, "_hcIcon1_ap");
		input._hpCount_ap = Child<SpriteText>(input._btn5_ap.transform, "_hpCount_ap");
		input._btn6_ap = Child<UIButton>(go.transform, "_btn6_ap");
		input._hcIcon2_ap = Child<PackedSprite>(input._btn6_ap.transform, "_hcIcon2_ap");
		input._rageCount_ap = Child<SpriteText>(input._btn6_ap.transform, "_rageCount_ap");
		input.uiObj_ShowInTV = new List<GameObject> { input._btn5_ap.gameObject, input._btn6_ap.gameObject };
		input._chargeCDMask = CooldownMask(go.transform, "_chargeCDMask");
		input._specialCDMask = CooldownMask(go.transform, "_specialCDMask");
		input._defenseCDMask = CooldownMask(go.transform, "_defenseCDMask");
		input.btnPosPvEDefaultPhone = Markers(go.transform, "btnPosPvEDefaultPhone", buttons);
		input.btnPosPvPDefaultPhone = Markers(go.transform, "btnPosPvPDefaultPhone", buttons);
		input.btnPosPvEAPPhone = Markers(go.transform, "btnPosPvEAPPhone", buttons);
		input.btnPosPvPAPPhone = Markers(go.transform, "btnPosPvPAPPhone", buttons);
		input.btnPosPvEDefaultPad = Markers(go.transform, "btnPosPvEDefaultPad", buttons);
		input.btnPosPvPDefaultPad = Markers(go.transform, "btnPosPvPDefaultPad", buttons);
		input.btnPosPvEAPPad = Markers(go.transform, "btnPosPvEAPPad", buttons);
		input.btnPosPvPAPPad = Markers(go.transform, "btnPosPvPAPPad", buttons);
		return input;
	}

	/// <summary>A cooldown mask: a sprite drawn by its renderer, which the buttons switch on and off.</summary>
	static PackedSprite CooldownMask(Transform parent, string name)
	{
		return Child<Renderer>(parent, name).gameObject.AddComponent<PackedSprite>();
	}

	/// <summary>Places with the given names, grouped under one object.</summary>
	static Transform[] Markers(Transform parent, string name, string[] names)
	{
		GameObject group = new GameObject(name);
		group.transform.parent = parent;
		Transform[] markers = new Transform[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			markers[i] = new GameObject(names[i]).transform;
			markers[i].parent = group.transform;
		}
		return markers;
	}

	/// <summary>A child object of that name holding a new component of that type.</summary>
	static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static UIButton Button(Transform parent, string name, string text, MonoBehaviour script, string method)
	{
		UIButton button = Child<UIButton>(parent, name);
		button.Text = text;
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		return button;
	}

	/// <summary>A Shop/Inventory tab that brings in the panel holding the given back button.</summary>
	static UIPanelTab Tab(Transform parent, string name, UIPanelManager panels, UIButton back)
	{
		UIPanelTab tab = Child<UIPanelTab>(parent, name);
		tab.panelManager = panels;
		tab.panel = back.transform.parent.GetComponent<UIPanelBase>();
		return tab;
	}

	/// <summary>A screen's back button, wired as the scene wires it: the screen's BackButtonTapped, or for the
	/// upgrade screen, back to the inventory.</summary>
	static UIButton Back(UIPanel panel, Type screen)
	{
		bool upgrade = screen == typeof(HomeUIController);
		return Button(panel.transform, "_back", "Back", (MonoBehaviour)(upgrade ? panel.transform.parent : panel.transform).GetComponent(screen), upgrade ? "DoGoToInventory" : "BackButtonTapped");
	}

	/// <summary>A template the copies are made from: active itself, under an inactive holder so it never runs.</summary>
	static GameObject Template(Transform parent, string name)
	{
		GameObject holder = new GameObject(name + "Holder");
		holder.transform.parent = parent;
		holder.SetActive(false);
		GameObject template = new GameObject(name);
		template.transform.parent = holder.transform;
		return template;
	}

	/// <summary>What a networked object carries: its controller and the views it talks through, synced by position.</summary>
	static GameObject SyncTemplate(Transform parent)
	{
		GameObject template = Template(parent, "NetworkSyncComponent");
		NetworkComponentController controller = template.AddComponent<NetworkComponentController>();
		controller._thisPhotonViewUnreliable = Child<PhotonView>(template.transform, "_thisPhotonViewUnreliable");
		controller._thisPhotonViewUnreliable.gameObject.AddComponent<NetworkSyncController>();
		controller._thisPhotonViewRPC = template.AddComponent<PhotonView>();
		return template;
	}

	/// <summary>The leaderboard's ten rows: a material for each name and the row template, whose name is drawn by a renderer.</summary>
	static void RankRows(PvPRankController rank)
	{
		rank._nameMats = new Material[10];
		for (int i = 0; i < rank._nameMats.Length; i++)
			rank._nameMats[i] = new Material();
		GameObject row = Template(rank.transform, "RankRow");
		row.AddComponent<PvPRankItemController>();
		row.GetComponent<PvPRankItemController>()._name = Child<Renderer>(row.transform, "_name").gameObject;
		rank._itemPrefab = row;
	}

	/// <summary>The PvP lobby's two groups, which PvPUIController switches on and off: the ranked lobby's controls with its five energy slots, and the practice lobby's.</summary>
	static void PvPLobby(PvPUIController pvp)
	{
		pvp._lobbyObj = Child<Transform>(pvp.transform, "_lobbyObj").gameObject;
		Group(pvp, pvp._lobbyObj.transform, "_rankText", "_rankNum", "_winText", "_winNum", "_powerNum", "_scoreNum", "_rankBtn", "_addPower", "_addPowerText", "_energyText", "_maxText", "_rewardBtn", "_rewardSign");
		pvp._practiceObj = Child<Transform>(pvp.transform, "_practiceObj").gameObject;
		Group(pvp, pvp._practiceObj.transform, "_practicePowerNum", "_practiceDes");
		// An energy slot is drawn full in view once played forward, and empty behind the camera where it is placed.
		pvp._energys = new UIMove[5];
		for (int i = 0; i < pvp._energys.Length; i++)
		{
			pvp._energys[i] = Child<UIMove>(pvp._lobbyObj.transform, "_energy" + i);
			pvp._energys[i].gameObject.AddComponent<PackedSprite>();
			pvp._energys[i].transform.localPosition = new Vector3(i, 0f, -10f);
			pvp._energys[i]._positions = new[] { new Vector3(i, 0f, 0f) };
		}
	}

	/// <summary>Children of the group named after the screen's fields, each holding its field's component.</summary>
	static void Group(MonoBehaviour screen, Transform group, params string[] fields)
	{
		foreach (string name in fields)
		{
			System.Reflection.FieldInfo field = screen.GetType().GetField(name);
			GameObject go = new GameObject(name);
			go.transform.parent = group;
			field.SetValue(screen, go.AddComponent(field.FieldType));
		}
	}

	/// <summary>The server region list and the template of its rows: a list item holding the region's toggle and its on-line text.</summary>
	static void ServerList(ServerCfgController servers)
	{
		Child<UIScrollList>(servers.transform, "ServerList");
		GameObject row = Template(servers.transform, "ServerButton");
		row.AddComponent<UIListItem>();
		Child<UIStateToggleBtn>(row.transform, "toggle");
		Child<SpriteText>(row.transform, "onLine");
		servers._serverBtnPrefab = row;
	}

	static T Manager<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<DontDestroy>();
		return go.AddComponent<T>();
	}

	/// <summary>A panel under the panel manager (a root object of that name made earlier is moved there), holding the
	/// screens that run it; a screen's _panel field is that panel. Panels other than the first are dismissed when the scene starts.</summary>
	static UIPanel Panel(UIPanelManager panels, string name, params Type[] screens)
	{
		GameObject go = GameObject.Find("/" + name) ?? new GameObject(name);
		go.transform.parent = panels.transform;
		UIPanel panel = go.AddComponent<UIPanel>();
		foreach (Type screen in screens)
		{
			Component c = go.AddComponent(screen);
			System.Reflection.FieldInfo field = screen.GetField("_panel");
			if (field != null && field.FieldType == typeof(UIPanel))
				field.SetValue(c, panel);
		}
		return panel;
	}
}
