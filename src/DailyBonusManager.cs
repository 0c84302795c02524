using System;
using UnityEngine;

/// <summary>
/// Once a calendar day, on coming home, the player is given _bonusSc soft currency and shown it.
/// </summary>
public class DailyBonusManager : MonoBehaviour
{
	static DailyBonusManager _instance;

	public int _bonusSc = 100;

	public static DailyBonusManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void CheckDailyBonus()
	{
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		if (profile.DailyBonusDate == today)
		{
			return;
		}
		profile.DailyBonusDate = today;
		profile.AddSoftCurrency(_bonusSc);
		GameManager.Instance.Save();
		DailyBonusUIControler.Instance.Show(_bonusSc);
	}
}
