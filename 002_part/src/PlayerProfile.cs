using System.Collections.Generic;

/// <summary>
/// The player's wallet and progress. GameManager.Save writes it to PlayerPrefs as JSON and
/// start-up reads it back. Unlock maps hold a LevelPlayerState per id.
/// </summary>
public class PlayerProfile
{
	public int CurrentHardCurrency { get; set; }

	public int CurrentSoftCurrency { get; set; }

	public int CurrentLevel { get; set; } = 1;

	public Dictionary<string, int> LevelUnlocked { get; set; } = new Dictionary<string, int>();

	public Dictionary<string, int> TowerUnlocked { get; set; } = new Dictionary<string, int>();

	public int ShowHardModePopup { get; set; }

	public int ServerAreaId { get; set; }

	public bool ServerAreaHaveSelected { get; set; }

	public string OpenUDID { get; set; }

	public bool IsValid { get; set; } = true;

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
}
