/*
 * Forwards game events to analytics and drives the ads. Every track method builds one named event,
 * with its values laid out as alternating name and value, and hands it to Track, which passes them
 * all to FlurryManager in one call. ShowAd shows or hides the banner slot, and ShowPlayHaven
 * requests content for a placement. Awake stores the instance that Instance returns, so callers
 * need this component awake first.
 */
using Glu.Plugins;
using UnityEngine;

/// <summary>
/// The game's funnel and currency tracking and its ads: each track* call is one analytics event
/// with its values, ShowAd shows or hides the banner, ShowPlayHaven asks for a placement's
/// content.
/// </summary>
public class PluginManager : MonoBehaviour
{
	/// <summary>
	/// Where hard currency was gained or spent.
	/// </summary>
	public enum HcSource
	{
		E_HCS_IAP,
		E_HCS_IN_GAME,
		E_HCS_RECOMMEND,
	}

	/// <summary>
	/// What hard currency was spent through.
	/// </summary>
	public enum HcConsumeType2
	{
		damageBuff,
		defenceBuff,
		popup,
	}

	/// <summary>
	/// What a recommendation popup sold.
	/// </summary>
	public enum HcConsumeType3
	{
		rage,
		armor,
	}

	/// <summary>
	/// The same slot name goes to both Show and Hide, so the banner that is hidden is the one that
	/// was shown.
	/// </summary>
	const string BANNER = "banner";

	const string PLACEMENT_LAUNCH_GAME = "game_launch";

	static PluginManager _instance;

	/// <summary>
	/// These are public, so Unity serializes them and the Inspector can set other placement names;
	/// the launch placement is a constant instead.
	/// </summary>
	public string _PlayHavenPlacementStoreLaunch = "store_launch";

	public string _PlayHavenPlacementTutorialEnd = "tutorial_end";

	public static PluginManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Logs the event with its values, given as name, value, name, value, ...
	/// </summary>
	static void Track(string eventId, params object[] values)
	{
		// values goes on as one array, so a name sits at each even index with its value right
		// after it; with no values, as in trackQuitMission, the array is empty.
		FlurryManager.Send(eventId, values);
	}

	public void ShowAd(bool show)
	{
		if (show)
		{
			AAds.Custom.Show(BANNER);
		}
		else
		{
			AAds.Custom.Hide(BANNER);
		}
	}

	public void ShowPlayHaven(string placement)
	{
		PlayHaven.ContentRequest(placement);
	}

	public void ShowPlayHaven_LaunchGame()
	{
		// Requests the launch placement, the one held as a constant rather than a public field.
		ShowPlayHaven(PLACEMENT_LAUNCH_GAME);
	}

	/// <summary>
	/// Whether the offer wall is up over the game: it is never opened here.
	/// </summary>
	public bool IsTapJoyOpen()
	{
		return false;
	}

	public void trackGainHc(string source, int count)
	{
		Track("HC_GAIN", "source", source, "count", count);
	}

	public void trackGainSc(string source, int count)
	{
		Track("SC_GAIN", "source", source, "count", count);
	}

	/// <summary>
	/// Both overloads log HC_CONSUME; this one carries the player count, the other the item name
	/// and the kind it sold, so the event's keys differ by call.
	/// </summary>
	public void trackHcConsume(HcSource source, HcConsumeType2 type, int price, int playerCount)
	{
		Track("HC_CONSUME", "source", source, "type", type, "price", price, "players", playerCount);
	}

	public void trackHcConsume(HcSource source, string itemName, HcConsumeType2 type, HcConsumeType3 kind, int price)
	{
		Track("HC_CONSUME", "source", source, "item", itemName, "type", type, "kind", kind, "price", price);
	}

	public void trackIAPPurchaseAttempt(HcSource source, bool hc, string productId, int gain, int playerCount)
	{
		// hc picks the currency label: true logs HC, false SC. trackIAPPurchase labels the same
		// way but logs the price string instead of the player count.
		Track("IAP_ATTEMPT", "source", source, "currency", hc ? "HC" : "SC", "product", productId, "gain", gain, "players", playerCount);
	}

	public void trackIAPPurchase(HcSource source, bool hc, string productId, int gain, string price)
	{
		Track("IAP_PURCHASE", "source", source, "currency", hc ? "HC" : "SC", "product", productId, "gain", gain, "price", price);
	}

	public void trackExitIap(bool inGame)
	{
		Track("IAP_EXIT", "in_game", inGame);
	}

	public void trackGift(string productId)
	{
		Track("GIFT", "product", productId);
	}

	public void trackNotBuyRecommend(string id)
	{
		Track("RECOMMEND_NOT_BOUGHT", "id", id);
	}

	public void trackMBox(string action, int cost, string[] items)
	{
		// The item ids are flattened to one comma-separated string, so {"a","b"} logs as "a,b",
		// and a null array logs an empty string.
		Track("MBOX", "action", action, "cost", cost, "items", items == null ? string.Empty : string.Join(",", items));
	}

	public void trackStartMission(string weapon)
	{
		Track("MISSION_START", "weapon", weapon);
	}

	public void trackFinishMission(string weapon)
	{
		Track("MISSION_FINISH", "weapon", weapon);
	}

	public void trackFailMission(string weapon)
	{
		Track("MISSION_FAIL", "weapon", weapon);
	}

	public void trackQuitMission()
	{
		Track("MISSION_QUIT");
	}

	public void trackInMissionAction(string action)
	{
		Track("MISSION_ACTION", "action", action);
	}

	public void trackArenaStart(bool isMulti)
	{
		Track("ARENA_START", "multi", isMulti);
	}

	public void trackArenaFinish(bool isMulti)
	{
		Track("ARENA_FINISH", "multi", isMulti);
	}

	public void trackArenaFail(bool isMulti, bool beforeTimeUp)
	{
		Track("ARENA_FAIL", "multi", isMulti, "before_time_up", beforeTimeUp);
	}

	public void trackMultiLobby()
	{
		Track("MULTI_LOBBY");
	}

	public void trackGCLobby()
	{
		Track("GC_LOBBY");
	}

	public void trackConnectToPhoton(string result, string reason)
	{
		// result and reason are logged as given, with no check here.
		Track("CONNECT", "result", result, "reason", reason);
	}

	public void trackLobbySuccess(bool joined)
	{
		Track("LOBBY_SUCCESS", "joined", joined);
	}

	public void trackLobbyFail(string step, string reason)
	{
		Track("LOBBY_FAIL", "step", step, "reason", reason);
	}

	public void trackRoomSuccess()
	{
		Track("ROOM_SUCCESS");
	}

	public void trackRoomFail(string reason)
	{
		Track("ROOM_FAIL", "reason", reason);
	}

	public void trackBackRoom()
	{
		Track("ROOM_BACK");
	}

	public void trackInGameSuccess()
	{
		Track("IN_GAME_SUCCESS");
	}

	public void trackInGameFail(string step, string reason)
	{
		Track("IN_GAME_FAIL", "step", step, "reason", reason);
	}

	public void trackPressPvP(bool practice)
	{
		Track("PVP_PRESS", "practice", practice);
	}

	public void trackStartPvP()
	{
		Track("PVP_START");
	}

	public void trackPvPDrop()
	{
		Track("PVP_DROP");
	}

	public void trackPvPEnd(PvPManager.Result result, bool practice)
	{
		// result is a PvPManager.Result, boxed as an object like the other enum values logged
		// here.
		Track("PVP_END", "result", result, "practice", practice);
	}

	public void trackPvPTime(int times)
	{
		Track("PVP_TIMES", "times", times);
	}

	public void trackPvPDailyTimes(int times)
	{
		Track("PVP_DAILY_TIMES", "times", times);
	}

	public void trackPvPBuyEnergy(int times)
	{
		Track("PVP_BUY_ENERGY", "times", times);
	}
}
