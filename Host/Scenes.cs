// The engine's part of the start: which root objects, with which game components, each scene holds
// (scenes are not written as files; the Unity stand-in gives their serialized fields what the scene would).
using System;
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
		Manager<NetworkManager>().gameObject.AddComponent<NetworkView>();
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
		HomeUIController home = new GameObject("Home").AddComponent<HomeUIController>();
		UIPanelManager panels = new GameObject("Panels").AddComponent<UIPanelManager>();
		panels.transform.parent = home.transform;
		home._panelManager = panels;
		panels.initialPanel = Panel(panels, "HomePanel", typeof(MainMenuController));
		Panel(panels, "InventoryPanel", typeof(InventoryController), typeof(InventoryFilterController));
		Panel(panels, "StorePanel", typeof(StoreUIController));
		Panel(panels, "SkillUpgradePanel", typeof(SkillUpgradeController));
		Panel(panels, "EquipmentUpgradePanel", typeof(EquipmentUpgradeController));
		Panel(panels, "Options", typeof(OptionsController));
		Panel(panels, "StageSelect", typeof(StageSelectController));
		Panel(panels, "LevelSelectPanel", typeof(LevelSelectController));
		Panel(panels, "MissionPanel", typeof(MissionUIController));
		Panel(panels, "MBoxPanel", typeof(MBoxUIController));
		Panel(panels, "LobbyPanel", typeof(LobbyController));
		Panel(panels, "RoomPanel", typeof(RoomController));
		home._serverCfg = Panel(panels, "ServerPanel", typeof(ServerCfgController));
		Panel(panels, "GameCenterLobbyPanel", typeof(GameCenterLobbyController));
		Panel(panels, "PGSLobbyPanel(Clone)", typeof(PGSLobbyController));
		Panel(panels, "DragonTitlePanel");
		Panel(panels, "WeaponUpgradePanel");
		Panel(panels, "UpgradeSuccessPanel");
		Panel(panels, "DeconstructPanel");
		Panel(panels, "BlackSmithPanel");
		Panel(panels, "PvPPanel", typeof(PvPUIController));
		Panel(panels, "PvPRankPanel", typeof(PvPRankController));
		Panel(panels, "PvPRewardListPanel", typeof(PvPRewardListController));
		Panel(panels, "PvPRewardPanel", typeof(PvPRewardPanelControl));
		Panel(panels, "ItemDetailPanel", typeof(ItemDetailController));
		new GameObject("HomeStatesBar").AddComponent<HomeStatesBarController>();
		new GameObject("IapOneTimeRecommendPopup").AddComponent<IapOneTimeRecommendPopupController>();
		new GameObject("DailyBonusUI").AddComponent<DailyBonusUIControler>();
		new GameObject("IAPPackDetail").AddComponent<IAPPackDetailController>();
		new GameObject("ItemPackDetail").AddComponent<ItemPackDetailController>();
		new GameObject("GangnamPopup").AddComponent<GangnamPopupController>();
		new GameObject("PlayerSimple").AddComponent<PlayerSimple>();
		GameObject anchors = new GameObject("CameraAnchors");
		new GameObject("towerSelection").transform.parent = anchors.transform;
		anchors.transform.Find("towerSelection").gameObject.AddComponent<TowerViewAnimation>();
	}

	/// <summary>The stage: the combat controller with its controls, HUD and pause window, the cameras, effects, pool, damage over time, loot and message line.</summary>
	static void Combat()
	{
		GameObject root = new GameObject("CombatController");
		CombatController combat = root.AddComponent<CombatController>();
		combat._buttonInput = CombatButtons(root.transform);
		GameObject pause = new GameObject("_pauseWindow");
		pause.transform.parent = root.transform;
		pause.transform.position = new Vector3(0f, 0f, 10f);
		combat._pauseWindow = pause.AddComponent<PauseWindow>();
		new GameObject("CameraController").AddComponent<CameraController>();
		new GameObject("ParticleManager").AddComponent<ParticleManager>();
		new GameObject("GameObjectPool").AddComponent<GameObjectPool>();
		new GameObject("DotManager").AddComponent<DotManager>();
		new GameObject("LootManager").AddComponent<LootManager>();
		new GameObject("MessageController").AddComponent<MessageController>();
		new GameObject("ComboCounter").AddComponent<ComboCounter>();
		new GameObject("ObjectManager").AddComponent<ObjectManager>();
		new GameObject("RecommendIAPPopup").AddComponent<RecommendIAPPopupController>();
	}

	/// <summary>The action buttons in BUTTONID order, each named after its id, and a marker for each of them in every layout.</summary>
	static ButtonInput CombatButtons(Transform parent)
	{
		GameObject go = new GameObject("_buttonInput");
		go.transform.parent = parent;
		ButtonInput input = go.AddComponent<ButtonInput>();
		int count = (int)ButtonInput.BUTTONID.MAX;
		input.btns = new UIButton[count];
		for (int i = 0; i < count; i++)
		{
			GameObject button = new GameObject(((ButtonInput.BUTTONID)i).ToString());
			button.transform.parent = go.transform;
			input.btns[i] = button.AddComponent<UIButton>();
		}
		input._chargeCDMask = CooldownMask(go.transform, "_chargeCDMask");
		input._specialCDMask = CooldownMask(go.transform, "_specialCDMask");
		input._defenseCDMask = CooldownMask(go.transform, "_defenseCDMask");
		input.btnPosPvEDefaultPhone = Markers(go.transform, "btnPosPvEDefaultPhone", count);
		input.btnPosPvPDefaultPhone = Markers(go.transform, "btnPosPvPDefaultPhone", count);
		input.btnPosPvEAPPhone = Markers(go.transform, "btnPosPvEAPPhone", count);
		input.btnPosPvPAPPhone = Markers(go.transform, "btnPosPvPAPPhone", count);
		input.btnPosPvEDefaultPad = Markers(go.transform, "btnPosPvEDefaultPad", count);
		input.btnPosPvPDefaultPad = Markers(go.transform, "btnPosPvPDefaultPad", count);
		input.btnPosPvEAPPad = Markers(go.transform, "btnPosPvEAPPad", count);
		input.btnPosPvPAPPad = Markers(go.transform, "btnPosPvPAPPad", count);
		return input;
	}

	/// <summary>A cooldown mask: a sprite drawn by its renderer, which the buttons switch on and off.</summary>
	static PackedSprite CooldownMask(Transform parent, string name)
	{
		GameObject mask = new GameObject(name);
		mask.transform.parent = parent;
		mask.AddComponent<Renderer>();
		return mask.AddComponent<PackedSprite>();
	}

	static Transform[] Markers(Transform parent, string name, int count)
	{
		GameObject group = new GameObject(name);
		group.transform.parent = parent;
		Transform[] markers = new Transform[count];
		for (int i = 0; i < count; i++)
		{
			markers[i] = new GameObject(((ButtonInput.BUTTONID)i).ToString()).transform;
			markers[i].parent = group.transform;
		}
		return markers;
	}

	static T Manager<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<DontDestroy>();
		return go.AddComponent<T>();
	}

	/// <summary>A panel under the panel manager, holding the screens that run it; a screen's _panel field is that panel.
	/// Panels other than the first are dismissed when the scene starts.</summary>
	static UIPanel Panel(UIPanelManager panels, string name, params Type[] screens)
	{
		GameObject go = new GameObject(name);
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
