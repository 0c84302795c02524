/// <summary>
/// The game's side of the wallet: hard and soft currency live in PlayerProfile. Each change
/// names its kind ("CREDIT_IN_GAME_AWARD", "DEBIT_IN_APP_PURCHASE", ...) and what it was for.
/// </summary>
public class GWalletHelper
{
	public const int SUBTRACT_OK = 0;

	public const int SUBTRACT_NOT_ENOUGH = 1;

	static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	public static void AddCurrency(int hc, string type, string description)
	{
		Profile.CurrentHardCurrency += hc;
		Logger.log(LOG_TYPE.Normal, type + " +" + hc + " hc: " + description);
	}

	public static void AddSoftCurrency(int sc, string type, string description)
	{
		Profile.AddSoftCurrency(sc);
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
}
