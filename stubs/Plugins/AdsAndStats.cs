// Stand-in for the ads, analytics, notification and wallet plug-ins: each call is recorded and logged, nothing is shown or sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The calls the plug-in stand-ins were given, oldest first; each is also logged.</summary>
public static class PluginCalls
{
	public static readonly List<string> Recorded = new List<string>();

	internal static void Record(string call)
	{
		lock (Recorded)
			Recorded.Add(call);
		Debug.Log("[plugin] " + call);
	}
}

namespace Glu.Plugins
{
	public static class AAds
	{
		public static class Tapjoy
		{
			public static void GetPoints() { PluginCalls.Record("Tapjoy.GetPoints"); }

			public static void ClearPoints() { PluginCalls.Record("Tapjoy.ClearPoints"); }

			public static void ActionComplete(string actionId) { PluginCalls.Record("Tapjoy.ActionComplete " + actionId); }
		}

		public static class Custom
		{
			public static void Show(string placement) { PluginCalls.Record("Custom.Show " + placement); }

			public static void Hide(string placement) { PluginCalls.Record("Custom.Hide " + placement); }

			public static void HideAll() { PluginCalls.Record("Custom.HideAll"); }
		}

		public static class Amazon
		{
			public static void Show(int x, int y, int gravity) { PluginCalls.Record("Amazon.Show " + x + " " + y + " " + gravity); }

			public static void Hide() { PluginCalls.Record("Amazon.Hide"); }
		}
	}

	public static class AStats
	{
		public static class Flurry
		{
			public static void EndSession() { PluginCalls.Record("Flurry.EndSession"); }

			public static void LogEvent(string eventId, Dictionary<string, string> parameters)
			{
				PluginCalls.Record("Flurry.LogEvent " + eventId + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)));
			}
		}

		public static class MobileAppTracking
		{
			public static void TrackAction(string action) { PluginCalls.Record("MobileAppTracking.TrackAction " + action); }
		}
	}

	public static class ANotificationManager
	{
		public static void ClearScheduledNotifications() { PluginCalls.Record("ANotificationManager.ClearScheduledNotifications"); }
	}
}

public static class PlayHaven
{
	public enum PurchaseResolution
	{
		Buy,
		Cancel,
		Error
	}

	/// <summary>Asks for the content of a placement: none is shown here.</summary>
	public static void ContentRequest(string placement) { PluginCalls.Record("PlayHaven.ContentRequest " + placement); }
}

public static class PluginPushNotifications
{
	public static void AddLocalPushNotication() { PluginCalls.Record("PluginPushNotifications.AddLocalPushNotication"); }
}

/// <summary>Remote notifications: this device never registers, so it has no token.</summary>
public class PushNotifications
{
	static readonly PushNotifications _instance = new PushNotifications();

	public static PushNotifications GetInstance() { return _instance; }

	public string GetDeviceToken() { return string.Empty; }
}

/// <summary>The wallet service; it keeps no balance (the game's profile does).</summary>
public static class GWallet
{
	public static void Subscribe(string receiptJson, string userId) { PluginCalls.Record("GWallet.Subscribe " + userId + " " + receiptJson); }

	public static void ShowNotification(string placement) { PluginCalls.Record("GWallet.ShowNotification " + placement); }

	public static void HideAd() { PluginCalls.Record("GWallet.HideAd"); }
}

/// <summary>An offer the wallet service recommends: a subscription (sub) or a one-off pack (iap), each by its store SKU.</summary>
public class GWalletRecommendation
{
	public class Product
	{
		public string m_storeSkuCode;
	}

	public bool isSubscription;
	public Product sub;
	public Product iap;
}
