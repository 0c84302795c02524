/*
 * Indexes LevelData rows by _levelId and answers progression questions over them: which level
 * follows, whether a tower's normal floors are finished, and which endless or next-tower level to
 * unlock in the player profile. Hard-mode level ids are the normal id plus "_h", and GetLevel and
 * GetSortedLevelList read GameManager.Instance.IsHardMode to pick that variant. Most lookups are
 * linear scans over all levels, comparing tower id and difficulty case-insensitively. Methods that
 * take a current level id index the dictionary directly, so an unknown id throws
 * KeyNotFoundException, while the indexer logs and returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class LevelManager : IEnumerable<LevelData>
{
	Dictionary<string, LevelData> _database;
	
	public LevelManager(LevelDataBase list)
	{
		_database = new Dictionary<string, LevelData>();
		foreach (LevelData data in list._dataTable)
		{
			// Rows with a null or empty id are logged and skipped.
			if(data._levelId == null || data._levelId == string.Empty)
			{
				Logger.logError(LOG_TYPE.EnemyManager, "LevelManager id is null");
				continue;
			}
			try
			{
				// Add throws on a repeated id; the catch logs it and keeps the first row.
				_database.Add(data._levelId, data);	
			}
			catch
			{
				Logger.logError(LOG_TYPE.EnemyManager, "Duplicated level Id found in database: " + data._levelId);				
			}
		}
	}
	
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	public LevelData this[string levelId]
	{
		get
		{
			LevelData data;
			if (_database.TryGetValue(levelId, out data))
			{
				return data;	
			}
			else
			{
				Logger.logError(LOG_TYPE.EnemyManager, "can not find Level: " + levelId);
				return null;
			}
		}
	}
	
	/// <summary>
	/// Strips the two-character "_h" suffix from hard ids, so "x_h" becomes "x"; other ids come
	/// back unchanged.
	/// </summary>
	public static string changeToNormalLevel(string id)
	{
		if (isHardLevel(id))
		{
			id = id.Substring(0,id.Length - 2);
		}
		return id;
	}
	
	/// <summary>
	/// Reports whether that hard level is unlocked. As a side effect it moves ShowHardModePopup
	/// from 0 to 1, whatever the unlock result.
	/// </summary>
	public static bool isUnlockHardMode()
	{
		bool isUnlocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked("tower_01_level_06_h");
		if (GameManager.Instance.PlayerProfile.ShowHardModePopup == 0)
		{
			GameManager.Instance.PlayerProfile.ShowHardModePopup = 1;	
		}
		return isUnlocked;
	}
	
	public IEnumerator<LevelData> GetEnumerator()
	{
		return _database.Values.GetEnumerator();
	}

	/// <summary>
	/// Returns empty for tutorial levels. Otherwise it returns a level in the same tower, with the
	/// same hard or normal state, one floor higher, or currentLevel itself when none exists. The
	/// loop has no break, so among several matches the last one enumerated wins. Difficulty is not
	/// compared here.
	/// </summary>
	public string GetNextLevel(string currentLevel)
	{
		string levelId = string.Empty;
		LevelData curData=_database[currentLevel];
		string diff = curData. _difficulty;
		if (diff.ToUpper() == "TUTORIAL")
		{
			return levelId;	
		}
		
		bool findLevel = false;
		foreach (LevelData data in _database.Values)
		{
			// Example: for floor 3 it looks for floor 4 in the same tower whose id has the same
			// "_h" ending.
			if (data._towerId.ToUpper() == curData._towerId.ToUpper() && isHardLevel(data._levelId) == isHardLevel(currentLevel) && data._floor_Id == curData._floor_Id + 1)
			{
				findLevel = true;
				levelId = data._levelId;
			}
		}
		
		if (!findLevel)
		{
			return currentLevel;
		}

		return levelId;	
	}
	
	/// <summary>
	/// The id must have at least two characters, or the indexing throws.
	/// </summary>
	public static bool isHardLevel(string id)
	{
		return id[id.Length - 1] == 'h' && id[id.Length -2] == '_';
	}
	
	public bool IsEndLessModeUnlockMessageShowed(string curLevelId)
	{
		// Returns true when the tower has no endless floor-1 level, so there is nothing to
		// announce. Otherwise it returns true only if the profile marks that level
		// LEVEL_UNLOCK_SHOWED. A level missing from LevelUnlocked counts as not shown.
		bool showed=false;
		LevelData  data=_database[curLevelId];
		string nextLevel = GetLevel(data._towerId, "ENDLESS", 1);
		if(string.Empty == nextLevel)
		{
			return true;
		}
		
		if (GameManager.Instance.PlayerProfile.LevelUnlocked.ContainsKey(nextLevel))
		{
			int showFlag = GameManager.Instance.PlayerProfile.LevelUnlocked[nextLevel];
			if (showFlag == (int)LevelPlayerState.LEVEL_UNLOCK_SHOWED)
			{
				showed = true;
			}
		}
		
		return showed;
		
	}
	
	public void SetEndlessModeUnlockShowed(string curLevelId)
	{
			// Writes the shown flag for the tower's endless floor-1 level, adding the entry if it
			// is absent.
			LevelData  data=_database[curLevelId];
			string nextLevel = GetLevel(data._towerId, "ENDLESS", 1);
			GameManager.Instance.PlayerProfile.LevelUnlocked[nextLevel] = (int)LevelPlayerState.LEVEL_UNLOCK_SHOWED;
	}
	
	public bool IsNormalModeLast(string curLevelId)
	{
		// True only for a normal-difficulty level with no normal level one floor higher in the
		// same tower, that is, the last normal floor.
		LevelData curData=_database[curLevelId];
		bool findLevel=false;
		string diff = curData. _difficulty;
		if (diff.ToUpper() != "NORMAL")
		{
			return false;
		}
		
		foreach(LevelData levelData in _database.Values )
		{
			if(levelData._difficulty.ToUpper() == diff.ToUpper() && levelData._towerId.ToUpper() == curData._towerId.ToUpper() && levelData._floor_Id == curData._floor_Id+1)
			{
				findLevel=true;
				break;
			}
		}
		
		return !findLevel;
	}
	
	public void TryUnlockEndless(string curLevelId)
	{
		// Uses the same last-normal-floor test as IsNormalModeLast; when it holds, the tower's
		// endless floor-1 level is unlocked and marked as not yet shown.
		LevelData curData=_database[curLevelId];
		bool findLevel=false;
		string diff = curData. _difficulty;
		if (diff.ToUpper() != "NORMAL")
		{
			return;
		}
		
		foreach(LevelData levelData in _database.Values )
		{
			if ( levelData._difficulty.ToUpper() == diff.ToUpper() && levelData._towerId.ToUpper() == curData._towerId.ToUpper() && levelData._floor_Id == curData._floor_Id + 1)
			{
				findLevel = true;
				break;
			}
		}
		
		if (!findLevel)
		{
			string nextLevel = GetLevel(curData._towerId, "ENDLESS", 1);
			GameManager.Instance.PlayerProfile.UnlockLevel(nextLevel,(int)LevelPlayerState.LEVEL_UNLOCK_NOT_SHOWED);
		}
	}
	
	public void TryUnlockNextTower(string curLevelId)
	{
		// Runs only for the last floor of a tower that is not a dungeon and has a next tower. It
		// then unlocks that tower and its normal floor-1 level.
		LevelData curData=_database[curLevelId];
		string towerId=curData._towerId;
		if( isHardLevel(curLevelId) )
		{
			// Hard towers carry the "_h" suffix, so "tower_01_h" becomes "tower_01" before the
			// tower data lookup.
			towerId=towerId.Substring(0, towerId.Length - 2);
		}
		
		TowerData towerData = GameManager.Instance.GetTowerData (towerId);
		if (towerData._isDungeon == true)	//dungeon doesnot need to unlock next tower
		{
			return;	
		}
		
		string nextTowerId = GameManager.Instance.GetNextTowerId(towerData._towerId);
		
		if (string.Empty == nextTowerId)
		{
			return;	
		}
		
		
		bool findLevel=false;
		foreach(LevelData data in _database.Values )
		{
			// Compares against the unstripped curData._towerId and ignores difficulty, so any
			// level one floor higher in the same tower blocks the unlock.
			if(data._towerId.ToUpper()==curData._towerId.ToUpper() && data._floor_Id == curData._floor_Id + 1)
			{
				findLevel=true;
				break;
			}
		}
		
		
		if (!findLevel)
		{
			GameManager.Instance.PlayerProfile.UnlockTower(nextTowerId);
			GameManager.Instance.PlayerProfile.UnlockLevel(GetLevel(nextTowerId, "NORMAL", 1), (int)LevelPlayerState.LEVEL_UNLOCK_NOT_SHOWED);
		}
	}
	
	public string GetLevel(string towerId, string difficulty, int floor)
	{
		// Takes the first level that matches tower, difficulty and floor, or returns empty if none
		// does. In hard mode a found id X becomes "X_h", and an empty result stays empty.
		string levelId = string.Empty;
		foreach (LevelData data in _database.Values)
		{
			if (data._towerId.ToUpper() == towerId.ToUpper() && data._difficulty.ToUpper() == difficulty.ToUpper() && data._floor_Id == floor)
			{
				levelId=data._levelId;
				break;
			}
		}
		
		if(GameManager.Instance.IsHardMode)
		{
			if( levelId.Length >0 )
			levelId += "_h";
		}
		
		return levelId;
	}
	
	public List<LevelData> GetSortedLevelList(string towerId)
	{
		// Hard mode searches the "_h" copy of the tower. Tutorial rows are excluded and the rest
		// are sorted by floor. List.Sort is unstable, so the order of equal floors is undefined.
		if (GameManager.Instance.IsHardMode)
		{
			towerId += "_h";
		}
		List<LevelData> retList=new List<LevelData>();
		foreach (LevelData data in _database.Values)
		{
			if (data._towerId.ToUpper() == towerId.ToUpper() && (data._difficulty.ToUpper() != "TUTORIAL"))
			{
				retList.Add(data);
			}
		}
		retList.Sort(LevelDataCompare);
	
		return retList;
	}
	public List<LevelData> GetSortedLevelList()
	{
		// The same list across all towers, sorted only by floor, so levels from different towers
		// interleave.
		List<LevelData> retList=new List<LevelData>();
		foreach (LevelData data in _database.Values)
		{
			if (data._difficulty.ToUpper() != "TUTORIAL")
			{
				retList.Add(data);
			}
		}
		retList.Sort(LevelDataCompare);
	
		return retList;
	}
	
	//check dungeons
	public string GetLastLockedLevel_Dungeon (string dungeonId)
	{
		// For an unlocked dungeon, returns the highest-floor level present in LevelUnlocked. If
		// the dungeon is not unlocked, or none of its levels are, it returns dungeonId +
		// "_locked".
		Dictionary<string, int> levelUnlocked = GameManager.Instance.PlayerProfile.LevelUnlocked;
        if (GameManager.Instance.PlayerProfile.TowerUnlocked.ContainsKey(dungeonId))
        {
			List<LevelData> dungeonLevels = GetSortedLevelList(dungeonId);
			// i counts down from Count to 1 and reads i - 1, walking from the top floor to the
			// lowest.
			for (int i = dungeonLevels.Count; i > 0; i--)
            {
				if (levelUnlocked.ContainsKey(dungeonLevels[i - 1]._levelId))
				{
					return dungeonLevels[i - 1]._levelId;	
				}
            }
        }
		return  dungeonId + "_locked";
	}

	public string GetLastLockedLevel ()
	{
		// Prefers the furthest unlocked level of tower_02 when that tower is unlocked, then falls
		// back to tower_01. If nothing there is unlocked, it returns tower_01's lowest floor.
		Dictionary<string, int> levelUnlocked = GameManager.Instance.PlayerProfile.LevelUnlocked;       
		
		//Tower II
		string towerId = "tower_02";
       if (GameManager.Instance.PlayerProfile.TowerUnlocked.ContainsKey(towerId))
       {
			List<LevelData> tower2Levels = GetSortedLevelList(towerId);
			for (int i = tower2Levels.Count; i > 0; i--)
            {
				if (levelUnlocked.ContainsKey(tower2Levels[i - 1]._levelId))
				{
					return tower2Levels[i - 1]._levelId;	
				}
            }
       }

        //Tower I
		towerId = "tower_01";
		List<LevelData> tower1Levels = GetSortedLevelList(towerId);
		for (int i = tower1Levels.Count; i > 0; i--)
        {
			if (levelUnlocked.ContainsKey(tower1Levels[i - 1]._levelId))
			{
				return tower1Levels[i - 1]._levelId;	
			}
        }
		// Needs at least one non-tutorial level in the searched tower_01 list (tower_01_h in hard
		// mode); an empty list throws ArgumentOutOfRangeException.
		return tower1Levels[0]._levelId;
	}
	
	public string GetTutorialLevel()
	{
		
		// Returns the fixed tutorial id either way; a missing row only adds an error log.
		foreach(LevelData levelData in _database.Values )
		{
			if(levelData._levelId.Equals("tower_01_level_00_tutorial"))
			{
				return levelData._levelId;
			}
		}
		Debug.LogError("there is no tutorial level");
		return  "tower_01_level_00_tutorial";
	}
	
	/// <summary>
	/// Comparison for List.Sort that orders levels by ascending _floor_Id.
	/// </summary>
	int LevelDataCompare(LevelData item1, LevelData item2)
	{
		if (item1._floor_Id == item2._floor_Id)
		{
			return 0;	
		}
		
		if (item1._floor_Id < item2._floor_Id)
		{
			return -1;
		}
		
		return 1;
	}
}
