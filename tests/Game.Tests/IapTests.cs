/*
 * Drives the in-app purchase flow through the booted program. Each test boots with an empty
 * plug-in call log, then either asks billing through IAPManager.BuyProduct, which the plug-in
 * answers unpaid, or injects a paid receipt with Pay. It then checks the profile's currencies, the
 * bought list, the popups and the recommendation state. Pack SKUs are read from store data instead
 * of being written out, so the tests follow whatever IapId each store entry carries. The sale and
 * offer tests change the loaded StoreData and the profile flags in place after Boot.
 */
using System;
using UnityEngine;
using Xunit;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>In-app purchase (job 12): billing answers unpaid; a paid receipt only from the test; the sale window; the one-time offer.</summary>
public class IapTests
{
	/// <summary>
	/// These are properties, not fields, so each read goes to the store data loaded by the latest
	/// Boot. A static field would be read once, when the type is first initialized.
	/// </summary>
	static string HC_10 { get { return Sku("iap_hc_10"); } }
	static string HC_100 { get { return Sku("iap_hc_100"); } }
	static string SC_10 { get { return Sku("iap_sc_10000"); } }
	static string OFFER { get { return Sku("iap_hc_offer"); } }

	/// <summary>The store SKU of a pack, as the store data names it.</summary>
	static string Sku(string storeId)
	{
		// An unknown id makes GetStoreData return null, as InventoryTests checks, so the member
		// access here then throws a NullReferenceException.
		return StoreDataManager.Instance.GetStoreData(storeId).IapCost.IapId;
	}

	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	static IAPManager Iap { get { return IAPManager.Instance; } }

	/// <summary>Starts the program, with no plug-in calls recorded yet, and runs the frame in which the store answers the query for its items.</summary>
	static void Boot(string dataFolder = null)
	{
		// The log is cleared before booting so that the Contains checks see only this run's
		// plug-in calls.
		PluginCalls.Recorded.Clear();
		GameRun.Boot(dataFolder);
		Engine.Frame();
	}

	static void Pay(string sku)
	{
		// This skips BuyProduct and the billing round trip, so the credit can be asserted on the
		// next line with no frame in between.
		AInAppPurchase.DeliverPaidReceiptForTest(sku, ItemType.InAppProduct);
	}

	[Fact]
	public void APurchaseIsAnsweredUnpaidAndTheFailurePopupShows()
	{
		Boot();
		PopupManager popup = PopupManager.Instance;
		int hc = Profile.CurrentHardCurrency;
		int sc = Profile.CurrentSoftCurrency;

		// The request is made with an upper-cased SKU, yet the recorded call checked below carries
		// the SKU in the store data's own case.
		Iap.BuyProduct(HC_100.ToUpper());
		// The transaction flag and the loading text are set at once. The unpaid answer only
		// arrives with the next Engine.Frame.
		Assert.True(Iap._isPurchaseTransactionning);
		Assert.Equal(LanguageTextManager.GetString("IDS_BUTTON_LOADING"), popup._message.Text);

		Engine.Frame();
		Assert.Contains("AInAppPurchase.RequestPurchase " + HC_100 + " InAppProduct: answered unpaid", PluginCalls.Recorded);
		Assert.False(Iap._isPurchaseTransactionning);
		Assert.True(popup._panel.gameObject.activeSelf);
		Assert.Equal(LanguageTextManager.GetString("IDS_IAP_PURCHASE_FAILED"), popup._message.Text);
		// An unpaid answer leaves both currencies and IapBought unchanged.
		Assert.Equal(hc, Profile.CurrentHardCurrency);
		Assert.Equal(sc, Profile.CurrentSoftCurrency);
		Assert.Empty(Profile.IapBought);

		// The failure popup closes from its middle button after one frame.
		popup._middleButton.Tap();
		Engine.Frame();
		Assert.False(popup._panel.gameObject.activeSelf);
	}

	[Fact]
	public void APaidReceiptCreditsThePackOnceAndIsSaved()
	{
		string data = GameRun.NewDataFolder();
		Boot(data);
		int hc = Profile.CurrentHardCurrency;
		int sc = Profile.CurrentSoftCurrency;

		// Traced: with hard h and soft s, the 100 pack gives h + 100 with s unchanged. The soft
		// pack then gives s + 10000 and leaves hard at h + 100.
		Pay(HC_100);
		Assert.Equal(hc + 100, Profile.CurrentHardCurrency);
		Assert.Equal(sc, Profile.CurrentSoftCurrency);
		Assert.Equal(LanguageTextManager.GetString("IDS_IAP_PURCHASE_SUCCESSFUL"), PopupManager.Instance._message.Text);

		Pay(SC_10);
		Assert.Equal(hc + 100, Profile.CurrentHardCurrency);
		Assert.Equal(sc + 10000, Profile.CurrentSoftCurrency);

		// No Save is called before this reboot on the same folder, so the test checks that
		// crediting a receipt persists the profile by itself.
		Boot(data);
		Assert.Equal(hc + 100, Profile.CurrentHardCurrency);
		Assert.Equal(sc + 10000, Profile.CurrentSoftCurrency);
		// IapBought keeps the purchase order.
		Assert.Equal(new[] { HC_100, SC_10 }, Profile.IapBought);
	}

	[Fact]
	public void TheOffersGoByTheLastAndTheDearestPurchaseByItsExactSku()
	{
		Boot();
		// getIapDollar gives 199 for the 10 pack and 4999 for the 100 pack. Before any purchase,
		// the recommend data is not valid.
		Assert.Equal(199, Iap.getIapDollar(HC_10));
		Assert.Equal(4999, Iap.getIapDollar(HC_100));
		Assert.False(IAPRecommendManager.Instance.IapPurchaseData._isValid);

		Pay(HC_10);
		Pay(HC_100);
		Pay(SC_10);
		// The soft pack was bought last, yet HC_100 stays the most expensive purchase.
		IAPRecommendManager.PurchaseData bought = IAPRecommendManager.Instance.IapPurchaseData;
		Assert.True(bought._isValid);
		Assert.Equal(SC_10, bought._lastIapID);
		Assert.Equal(HC_100, bought._mostExpensiveIapID);
		// The popup upsell maps the dearest pack to the iap_hc_500 entry's SKU. The one-time offer
		// maps the last pack to the offer SKU.
		Assert.Equal(Sku("iap_hc_500"), Iap.GetIapPopupIapId(bought._mostExpensiveIapID));
		Assert.Equal(OFFER, Iap.GetOneTimeRecommendIapId(bought._lastIapID));
	}

	[Fact]
	public void APackIsOnSaleOnlyInsideItsWindowAndThenPaysTheSaleAmount()
	{
		Boot();
		StoreData pack = Iap.GetIapProductStoreData(HC_100);
		Assert.False(Iap.IsIapProductOnSale(HC_100));

		DateTime now = TimeUtils.GetPSTDateTime();
		// A sale needs all of these together: a nonzero _saleOff, a sale cost, and a window around
		// the current PST time, one hour either side.
		pack._saleOff = 0.2f;
		pack._saleOffIapCost = new IAPCost { IapId = HC_100, _hcCount = 120 };
		pack._saleStartTime = TimeUtils.ConvertTimeDataToSplitString(now.AddHours(-1));
		pack._saleEndTime = TimeUtils.ConvertTimeDataToSplitString(now.AddHours(1));
		Assert.True(Iap.IsIapProductOnSale(HC_100));

		int hc = Profile.CurrentHardCurrency;
		Pay(HC_100);
		// While the sale is on, the receipt credits the sale cost's 120 instead of the pack's 100.
		Assert.Equal(hc + 120, Profile.CurrentHardCurrency);

		// Each case below breaks one condition: a zero discount, a start ten minutes ahead, and an
		// end ten minutes past.
		pack._saleOff = 0f;
		Assert.False(Iap.IsIapProductOnSale(HC_100));
		pack._saleOff = 0.2f;
		pack._saleStartTime = TimeUtils.ConvertTimeDataToSplitString(now.AddMinutes(10));
		Assert.False(Iap.IsIapProductOnSale(HC_100));
		pack._saleStartTime = TimeUtils.ConvertTimeDataToSplitString(now.AddHours(-2));
		pack._saleEndTime = TimeUtils.ConvertTimeDataToSplitString(now.AddMinutes(-10));
		Assert.False(Iap.IsIapProductOnSale(HC_100));
	}

	[Fact]
	public void TheOneTimeOfferWaitsUntilHardCurrencyFallsBelowHalfOfTheLastPack()
	{
		Boot();
		Assert.False(Iap.ShouldShowIapOneTimeRecommend());

		Pay(HC_100);
		Assert.False(Iap.ShouldShowIapOneTimeRecommend());
		// The threshold is half of the last pack, 100 / 2 = 50. At 50 there is no offer, at 49
		// there is.
		Profile.CurrentHardCurrency = 50;
		Assert.False(Iap.ShouldShowIapOneTimeRecommend());
		Profile.CurrentHardCurrency = 49;
		Assert.True(Iap.ShouldShowIapOneTimeRecommend());

		// Either flag, bought or already shown, blocks the offer.
		Profile.IsIapRecommendBought = true;
		Assert.False(Iap.ShouldShowIapOneTimeRecommend());
		Profile.IsIapRecommendBought = false;
		Profile.IsIapRecommendShowed = true;
		Assert.False(Iap.ShouldShowIapOneTimeRecommend());
	}

	[Fact]
	public void TheOneTimeOfferIsShownOnceAtHomeAndItsButtonsCallBack()
	{
		Boot();
		// The offer popup is tested from the HOME state, with a frame to enter it.
		GameManager.Instance.GotoState(GameManager.State.HOME);
		Engine.Frame();
		Pay(HC_100);
		Profile.CurrentHardCurrency = 10;

		// Showing the offer records its SKU and sets IsIapRecommendShowed, so the next try returns
		// false until that flag is cleared.
		Assert.True(Iap.TryShowIapOneTimeRecommend());
		IapOneTimeRecommendPopupController offer = IapOneTimeRecommendPopupController.Instance;
		Assert.True(offer._panel.gameObject.activeSelf);
		Assert.Equal(OFFER, Profile.IapRecommendId);
		Assert.True(Profile.IsIapRecommendShowed);
		offer._laterButton.Tap();
		Engine.Frame();
		Assert.False(offer._panel.gameObject.activeSelf);
		Assert.False(Iap.TryShowIapOneTimeRecommend());

		// Past the screens' tutorial, the back key closes it first.
		TutorialManager.Instance.IsTutorialUIFInish = true;
		Profile.IsIapRecommendShowed = false;
		Assert.True(Iap.TryShowIapOneTimeRecommend());
		Engine.Execute("key Escape");
		Assert.False(offer._panel.gameObject.activeSelf);
		// Escape closes the offer without opening the general popup.
		Assert.False(PopupManager.Instance._panel.gameObject.activeSelf);

		// Shown again only for the buy button's sake: it asks billing, which answers unpaid.
		Profile.IsIapRecommendShowed = false;
		Assert.True(Iap.TryShowIapOneTimeRecommend());
		offer._buyButton.Tap();
		Engine.Frame();
		Engine.Frame();
		Assert.False(offer._panel.gameObject.activeSelf);
		Assert.Contains("AInAppPurchase.RequestPurchase " + OFFER + " InAppProduct: answered unpaid", PluginCalls.Recorded);
		Assert.Equal(LanguageTextManager.GetString("IDS_IAP_PURCHASE_FAILED"), PopupManager.Instance._message.Text);
		Assert.False(Profile.IsIapRecommendBought);
		// The unpaid answer leaves the hard currency at 10.
		Assert.Equal(10, Profile.CurrentHardCurrency);

		// A paid receipt for the offer sets the bought flag and adds 60, taking 10 to 70.
		Pay(OFFER);
		Assert.True(Profile.IsIapRecommendBought);
		Assert.Equal(70, Profile.CurrentHardCurrency);
	}

	[Fact]
	public void TheDailyBonusIsGivenOnceADayAndItsScreenCloses()
	{
		Boot();
		GameManager.Instance.GotoState(GameManager.State.HOME);
		Engine.Frame();
		int sc = Profile.CurrentSoftCurrency;
		int bonus = DailyBonusManager.Instance._bonusSc;

		// The first call of the day credits _bonusSc and opens the screen. The second call adds
		// nothing and keeps the screen closed.
		DailyBonusManager.Instance.CheckDailyBonus();
		Assert.Equal(sc + bonus, Profile.CurrentSoftCurrency);
		DailyBonusUIControler screen = DailyBonusUIControler.Instance;
		Assert.True(screen._panel.gameObject.activeSelf);
		Assert.True(HomeUIController.Instance.isShowingDailyBonus);
		screen._okButton.Tap();
		Engine.Frame();
		Assert.False(screen._panel.gameObject.activeSelf);
		Assert.False(HomeUIController.Instance.isShowingDailyBonus);

		DailyBonusManager.Instance.CheckDailyBonus();
		Assert.Equal(sc + bonus, Profile.CurrentSoftCurrency);
		Assert.False(screen._panel.gameObject.activeSelf);
	}
}
