using System.Collections.Generic;
using Glu.Plugins;
using UnityEngine;

/// <summary>
/// The purchase and popup events for the analytics service, each with its values.
/// </summary>
public class FlurryManager : MonoBehaviour
{
	static FlurryManager _instance;

	public static FlurryManager Instance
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
	public static void Send(string eventId, params object[] values)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		for (int i = 0; i + 1 < values.Length; i += 2)
		{
			parameters[(string)values[i]] = values[i + 1] == null ? string.Empty : values[i + 1].ToString();
		}
		AStats.Flurry.LogEvent(eventId, parameters);
	}

	/// <summary>
	/// seconds: from the purchase request to the store's answer.
	/// </summary>
	public void SendEvent_IAP_VerifySuccess(int seconds, string productId)
	{
		Send("IAP_VERIFY_SUCCESS", "seconds", seconds, "product", productId);
	}

	public void SendEvent_IAP_VerifyFail(int seconds, string productId)
	{
		Send("IAP_VERIFY_FAIL", "seconds", seconds, "product", productId);
	}

	public void SendEvent_IapVerifyFail(string productId)
	{
		Send("IAP_VERIFY_FAIL_PRODUCT", "product", productId);
	}

	public void SendEvent_IAP_NetworkFail(int seconds, string productId)
	{
		Send("IAP_NETWORK_FAIL", "seconds", seconds, "product", productId);
	}

	/// <summary>
	/// choice: which of the in-game offer's two packs ("small" or "usual").
	/// </summary>
	public void SendEvent_IngameIAPPopupChoice(string productId, string choice, int level)
	{
		Send("INGAME_IAP_POPUP_CHOICE", "product", productId, "choice", choice, "level", level);
	}

	public void SendEvent_RecommendedIapPopup(string productId, int level)
	{
		Send("RECOMMENDED_IAP_POPUP", "product", productId, "level", level);
	}

	public void SendEvent_RecommendedIapPopupBuyAttempt(string productId, int level)
	{
		Send("RECOMMENDED_IAP_BUY_ATTEMPT", "product", productId, "level", level);
	}

	public void SendEvent_RecommendedIapPopupBuySucceed(string productId, int level)
	{
		Send("RECOMMENDED_IAP_BUY_SUCCEED", "product", productId, "level", level);
	}

	public void SendEvent_BuyRecommendHpPotionInPopup(string stageId, int level)
	{
		Send("RECOMMEND_HP_POTION_BOUGHT", "stage", stageId, "level", level);
	}

	/// <summary>
	/// reason: how the multiplayer level ended ("pause" when left from the pause window).
	/// </summary>
	public void SendEvent_MultiplayerEnd(string stageId, string reason)
	{
		Send("MULTIPLAYER_END", "stage", stageId, "reason", reason);
	}
}
