// The engine's part of the start: which root objects, with which game components, each scene holds
// (scenes are not written as files; the Unity stand-in gives their serialized fields what the scene would).
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.AddScene("boot", Boot);
		Engine.AddScene("home", Home);
		Engine.AddScene("combat", Combat);
	}

	/// <summary>The managers, kept across scene loads.</summary>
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
	}

	static void Home()
	{
		new GameObject("HomeStatesBar").AddComponent<HomeStatesBarController>();
	}

	static void Combat()
	{
	}

	static T Manager<T>() where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.AddComponent<DontDestroy>();
		return go.AddComponent<T>();
	}
}
