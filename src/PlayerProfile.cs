using System.Collections.Generic;

/// <summary>
/// The player's wallet and progress. GameManager.Save writes it to PlayerPrefs as JSON and
/// start-up reads it back. Unlock maps hold a LevelPlayerState per id.
/// </summary>
public class PlayerProfile
{
	public int CurrentHardCurrency;

	public int CurrentSoftCurrency;

	public int CurrentLevel = 1;

	public Dictionary<string, int> LevelUnlocked = new Dictionary<string, int>();

	public Dictionary<string, int> TowerUnlocked = new Dictionary<string, int>();

	public int ShowHardModePopup;

	public int ServerAreaId;

	public bool ServerAreaHaveSelected;

	public string OpenUDID;

	public bool IsValid = true;

	public PlayerInventory PlayerInventory = new PlayerInventory();

	/// <summary>
	/// The inventory uid of the weapon in hand, 0 for none.
	/// </summary>
	public int EquippedWeapon;

	/// <summary>
	/// Armour slot (EW_EQUIP_TYPE name) to the inventory uid of the piece worn there.
	/// </summary>
	public Dictionary<string, int> EquippedArmors = new Dictionary<string, int>();

	public bool IsMBoxHalf;

	public bool IsMBox5Half;

	public int MBoxHalfTime;

	public int MBox5HalfTime;

	/// <summary>
	/// Quest id to MissionManager.MISSION_FINISHED or MISSION_REWARDED.
	/// </summary>
	public Dictionary<string, int> MissionStates = new Dictionary<string, int>();

	/// <summary>
	/// Quest chain (its asset's name) to the id of its open quest.
	/// </summary>
	public Dictionary<string, string> CurrentMissions = new Dictionary<string, string>();

	public List<string> SeenMissions = new List<string>();

	public List<string> DailyMissions = new List<string>();

	public string DailyMissionDate = string.Empty;

	public bool TutorialLevelFinished;

	public bool TutorialBlockFinished;

	public bool TutorialAPFinished;

	public bool TutorialUIFinished;

	public bool MissionIsFinished(string id)
	{
		return MissionStates.ContainsKey(id);
	}

	public bool MissionHasGetReward(string id)
	{
		int state;
		return MissionStates.TryGetValue(id, out state) && state == MissionManager.MISSION_REWARDED;
	}

	public void AddSoftCurrency(int count)
	{
		CurrentSoftCurrency += count;
	}

	public bool IsLevelUnLocked(string levelId)
	{
		return LevelUnlocked.ContainsKey(levelId);
	}

	/// <summary>
	/// A level already unlocked keeps the state it has.
	/// </summary>
	public void UnlockLevel(string levelId, int state)
	{
		if (!LevelUnlocked.ContainsKey(levelId))
		{
			LevelUnlocked[levelId] = state;
		}
	}

	public bool IsTowerUnLocked(string towerId)
	{
		return TowerUnlocked.ContainsKey(towerId);
	}

	public void UnlockTower(string towerId)
	{
		if (!TowerUnlocked.ContainsKey(towerId))
		{
			TowerUnlocked[towerId] = (int)LevelPlayerState.LEVEL_UNLOCK_NOT_SHOWED;
		}
	}

	public void EquipItem(ItemData data, ItemInfo info)
	{
		if (data is ArmorData)
		{
			EquippedArmors[((ArmorData)data)._equipType.ToString()] = info._uid;
		}
		else
		{
			EquippedWeapon = info._uid;
		}
	}

	public string getEquipmentWeaponId()
	{
		ItemInfo weapon = PlayerInventory.GetItem(EquippedWeapon);
		return weapon == null ? string.Empty : weapon._itemId;
	}

	/// <summary>
	/// atk is the score of the weapon in hand, perfectionLevel the summed score of the armour worn.
	/// </summary>
	public void getEquippedItemScore(out int perfectionLevel, out int atk)
	{
		ItemInfo weapon = PlayerInventory.GetItem(EquippedWeapon);
		atk = weapon == null ? 0 : weapon.Score;
		perfectionLevel = 0;
		foreach (int uid in EquippedArmors.Values)
		{
			ItemInfo armor = PlayerInventory.GetItem(uid);
			perfectionLevel += armor == null ? 0 : armor.Score;
		}
	}

	/// <summary>
	/// The armour slot whose worn piece scores lowest (an empty slot scores 0), when that is below
	/// the score asked for; otherwise MAX.
	/// </summary>
	public EW_EQUIP_TYPE GetArmorTypeNeedImproveMost(int armorScore)
	{
		EW_EQUIP_TYPE weakest = EW_EQUIP_TYPE.MAX;
		int lowest = armorScore;
		for (EW_EQUIP_TYPE slot = EW_EQUIP_TYPE.HELM; slot < EW_EQUIP_TYPE.MAX; slot++)
		{
			int uid;
			ItemInfo worn = EquippedArmors.TryGetValue(slot.ToString(), out uid) ? PlayerInventory.GetItem(uid) : null;
			int score = worn == null ? 0 : worn.Score;
			if (score < lowest)
			{
				lowest = score;
				weakest = slot;
			}
		}
		return weakest;
	}

	/// <summary>
	/// Pays the cost when both balances cover it; otherwise nothing is taken and false is
	/// returned.
	/// </summary>
	public bool TryApplyCost(Cost cost, string itemName, string type, string description)
	{
		if (cost.HardCurrency > CurrentHardCurrency || cost.SoftCurrency > CurrentSoftCurrency)
		{
			return false;
		}
		CurrentHardCurrency -= cost.HardCurrency;
		CurrentSoftCurrency -= cost.SoftCurrency;
		return true;
	}

	public string CurrentTitleId;

	public List<string> AwardedTitles = new List<string>();

	public int SkillPoints;

	/// <summary>
	/// Skill id to its level.
	/// </summary>
	public Dictionary<string, int> SkillLevels = new Dictionary<string, int>();

	public int getAllSkillLevel()
	{
		int total = 0;
		foreach (int level in SkillLevels.Values)
		{
			total += level;
		}
		return total;
	}

	/// <summary>
	/// The in-app products bought, oldest first (lower-case SKUs).
	/// </summary>
	public List<string> IapBought = new List<string>();

	/// <summary>
	/// The one-time offer: whether it was shown and bought, its product and when it was shown
	/// ("year,month,day,hour,minute,second").
	/// </summary>
	public bool IsIapRecommendShowed;

	public bool IsIapRecommendBought;

	public string IapRecommendId = string.Empty;

	public string IapRecommendStartTime = string.Empty;

	public bool HavePopupGuangnum;

	/// <summary>
	/// The day ("yyyy-MM-dd") the daily bonus was last given.
	/// </summary>
	public string DailyBonusDate = string.Empty;

	/// <summary>
	/// Records a delivered in-app purchase; price, discount and currency are the store's and are
	/// not kept.
	/// </summary>
	public void BuyIAP(string productId, string price, float discount, int hc, int sc)
	{
		IapBought.Add(productId);
	}

	/// <summary>
	/// PvP: when the ranking server's current day ends (its seconds since 1970). A later end from
	/// the server starts a new day and clears the daily flags below.
	/// </summary>
	public int TodayEndTime;

	/// <summary>
	/// PvP matches settled today.
	/// </summary>
	public int DailyPvPTime;

	public bool HasGetPvPTimeReward;

	public bool HasGetPvPDailyReward;

	/// <summary>
	/// PvP energy refills bought today.
	/// </summary>
	public int AddPowerTimes;

	public int PvPKillCount;
}
