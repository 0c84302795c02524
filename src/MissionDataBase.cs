using UnityEngine;

/// <summary>
/// A chain of quests, one shown at a time; the profile keeps which one per chain (by the asset's
/// name).
/// </summary>
public class MissionDataBase : ScriptableObject
{
	public MissionData[] _dataTable;

	public string currentMissionId;

	MissionData _currentMission;

	public MissionData Find(string id)
	{
		foreach (MissionData data in _dataTable)
		{
			if (data._id == id)
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// Takes the chain's current quest from the profile; a chain not started yet begins at its
	/// first quest.
	/// </summary>
	public void setCurrentMission()
	{
		string id;
		if (!GameManager.Instance.PlayerProfile.CurrentMissions.TryGetValue(name, out id) || Find(id) == null)
		{
			id = _dataTable[0]._id;
		}
		currentMissionId = id;
		_currentMission = Find(id);
	}

	public MissionData getCurrentMission()
	{
		return _currentMission;
	}
}
