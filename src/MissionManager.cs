using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quests: chains (Resources/Missions) where one quest at a time is open, and the daily
/// quests drawn each day from Resources/DailyMissions. A quest is finished when the profile meets
/// it: "level" (level _param unlocked), "coins" or "equipment" (at least _target).
/// </summary>
public class MissionManager : MonoBehaviour
{
	public const int MISSION_FINISHED = 1;

	public const int MISSION_REWARDED = 2;

	const int DAILY_COUNT = 2;

	static MissionManager _instance;

	List<MissionDataBase> _databases = new List<MissionDataBase>();

	MissionDataBase _daily;

	public static MissionManager Instance
	{
		get { return _instance; }
	}

	public List<MissionDataBase> Databases
	{
		get { return _databases; }
	}

	void Awake()
	{
		_instance = this;
		foreach (UnityEngine.Object database in Resources.LoadAll("Missions", typeof(MissionDataBase)))
		{
			_databases.Add((MissionDataBase)database);
		}
		_daily = Resources.Load<MissionDataBase>("DailyMissions");
	}

	void Start()
	{
		checkRefreash();
	}

	static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	public void setAllCurrentMission()
	{
		foreach (MissionDataBase database in _databases)
		{
			database.setCurrentMission();
		}
	}

	/// <summary>
	/// The quests open now: each chain's current one, then today's daily ones.
	/// </summary>
	List<MissionData> OpenMissions()
	{
		List<MissionData> open = new List<MissionData>();
		foreach (MissionDataBase database in _databases)
		{
			if (database.getCurrentMission() == null)
			{
				database.setCurrentMission();
			}
			open.Add(database.getCurrentMission());
		}
		open.AddRange(getDailyMissionList());
		return open;
	}

	/// <summary>
	/// Marks each open quest the profile now meets as finished.
	/// </summary>
	public void CheckMission()
	{
		foreach (MissionData data in OpenMissions())
		{
			if (!Profile.MissionIsFinished(data.Id) && IsMet(data))
			{
				Profile.MissionStates[data.Id] = MISSION_FINISHED;
			}
		}
	}

	static bool IsMet(MissionData data)
	{
		switch (data._type)
		{
			case "level":
				return Profile.IsLevelUnLocked(data._param);
			case "coins":
				return Profile.CurrentSoftCurrency >= data._target;
			case "equipment":
				return Profile.PlayerInventory.GetWeaponAndArmorCount() >= data._target;
		}
		return false;
	}

	public bool HasNewMission()
	{
		return OpenMissions().Exists(m => !Profile.SeenMissions.Contains(m.Id));
	}

	public bool HasCanGetRewardMission()
	{
		return OpenMissions().Exists(m => Profile.MissionIsFinished(m.Id) && !Profile.MissionHasGetReward(m.Id));
	}

	public void SetAllMissionIsNotNew()
	{
		foreach (MissionData data in OpenMissions())
		{
			if (!Profile.SeenMissions.Contains(data.Id))
			{
				Profile.SeenMissions.Add(data.Id);
			}
		}
	}

	/// <summary>
	/// Whether a daily quest is still to be claimed today.
	/// </summary>
	public bool hasDailyQuest()
	{
		return getDailyMissionList().Exists(m => !Profile.MissionHasGetReward(m.Id));
	}

	public List<MissionData> getDailyMissionList()
	{
		List<MissionData> list = new List<MissionData>();
		foreach (string id in Profile.DailyMissions)
		{
			MissionData data = _daily.Find(id);
			if (data != null)
			{
				list.Add(data);
			}
		}
		return list;
	}

	/// <summary>
	/// Seconds left until the daily quests are drawn again, at midnight.
	/// </summary>
	public int getDailyMissionTime()
	{
		return (int)Math.Ceiling((DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds);
	}

	/// <summary>
	/// On a new day, draws the day's quests afresh from the daily pool.
	/// </summary>
	public void checkRefreash()
	{
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		if (Profile.DailyMissionDate == today)
		{
			return;
		}
		foreach (string id in Profile.DailyMissions)
		{
			Profile.MissionStates.Remove(id);
			Profile.SeenMissions.Remove(id);
		}
		Profile.DailyMissions.Clear();
		List<MissionData> pool = new List<MissionData>(_daily._dataTable);
		while (Profile.DailyMissions.Count < DAILY_COUNT && pool.Count > 0)
		{
			MissionData pick = pool[UnityEngine.Random.Range(0, pool.Count)];
			pool.Remove(pick);
			Profile.DailyMissions.Add(pick.Id);
		}
		Profile.DailyMissionDate = today;
		GameManager.Instance.Save();
	}

	/// <summary>
	/// After its reward, a chain's quest gives way to the next in the chain, which is returned; the
	/// last of a chain, or a daily quest, stays.
	/// </summary>
	public MissionData changeCurrentMissiont(MissionData data)
	{
		foreach (MissionDataBase database in _databases)
		{
			if (database.getCurrentMission() == data && !string.IsNullOrEmpty(data._next))
			{
				Profile.CurrentMissions[database.name] = data._next;
				database.setCurrentMission();
				return database.getCurrentMission();
			}
		}
		return data;
	}

	public int GetFinishedMissionCount()
	{
		return OpenMissions().FindAll(m => Profile.MissionIsFinished(m.Id)).Count;
	}

	public int getMissionCount()
	{
		return OpenMissions().Count;
	}

	/// <summary>
	/// Reports each finished quest to the platform's achievements.
	/// </summary>
	public void ReportAllReportAchievements()
	{
		foreach (MissionData data in OpenMissions())
		{
			if (Profile.MissionIsFinished(data.Id))
			{
				Social.ReportProgress(data.Id, 100.0, null);
			}
		}
	}
}
