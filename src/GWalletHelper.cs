/// <summary>
/// The game's side of the wallet: hard currency lives in PlayerProfile and changes here; soft
/// currency is the profile's own, and a soft credit is only reported here. Each change names its
/// kind ("CREDIT_IN_GAME_AWARD", "DEBIT_IN_APP_PURCHASE", ...) and what it was for. The wallet
/// service recommends no offers and shows nothing here.
/// </summary>
public class GWalletHelper
{
	public const int SUBTRACT_OK = 0;

	public const int SUBTRACT_NOT_ENOUGH = 1;

	/// <summary>
	/// The offers the wallet service recommends; none here.
	/// </summary>
	public static readonly GWalletRecommendation[] combined_recommendations = new GWalletRecommendation[0];

	static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	public static void AddCurrency(int hc, string type, string description)
	{
		Profile.CurrentHardCurrency += hc;
		Logger.log(LOG_TYPE.Normal, type + " +" + hc + " hc: " + description);
	}

	/// <summary>
	/// Reports a soft credit; the caller adds it to the profile.
	/// </summary>
	public static void AddSoftCurrency(int sc, string type, string description)
	{
		Logger.log(LOG_TYPE.Normal, type + " +" + sc + " sc: " + description);
	}

	/// <summary>
	/// Takes hard currency; more than the balance is refused and nothing is taken.
	/// </summary>
	public static int SubtractCurrency(int hc, string type, string description)
	{
		if (hc > Profile.CurrentHardCurrency)
		{
			return SUBTRACT_NOT_ENOUGH;
		}
		Profile.CurrentHardCurrency -= hc;
		Logger.log(LOG_TYPE.Normal, type + " -" + hc + " hc: " + description);
		return SUBTRACT_OK;
	}

	public static bool IsIAPRecommendationAvailable()
	{
		return combined_recommendations.Length > 0;
	}

	/// <summary>
	/// Whether the wallet's own screen is up: it never opens here.
	/// </summary>
	public static bool IsGWalletDisplayActive()
	{
		return false;
	}

	public static void ShowNotification(string placement)
	{
		GWallet.ShowNotification(placement);
	}

	public static void HideAd()
	{
		GWallet.HideAd();
	}
}
