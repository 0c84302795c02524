/*
 * Serializable map definitions held in ScriptableObject tables. Each map names its scene, victory,
 * failure and reward rules, and an effect mode and value. It also holds wave groups, where each
 * wave lists the enemies to spawn and the trigger that starts it.
 */
using System;
using UnityEngine;

[Serializable]
public class AllWave
{
	public string _mode;
	public float _value;
}


[Serializable]
public class EnemySpawnData
{
	public string _enemyId;
	public int _enemyAmount;
	public string _enemyType;
}

[Serializable]
public class Wave
{
	public int _mode;
	public int _triggerId;
	public float _triggerRatePercent;
	public EnemySpawnData[] _enemySpawnDataList;
	public int TriggerID
	{
		get {
			// Valid ids run from 0 to MAX_TRIGGER_ID - 1. An id outside that range logs an error
			// and falls back to HORDE_ZERO_WAVE.
			if (_triggerId < 0 || _triggerId > (int)TRIGGER_ID.MAX_TRIGGER_ID -1)
			{
				Logger.logError(LOG_TYPE.MapManager,"TriggerID is wrong: " + _triggerId);
				return (int)TRIGGER_ID.HORDE_ZERO_WAVE;
			}
			return _triggerId;
		}
	}
}

[Serializable]
public class MapData
{
	public string _mapId;
	public string _name;
	public string _desc;
	public string _sceneId;
	public int _areaId;
	public string _victoryJudgeStr;
	public int _victoryNumber;
	public string _failJudgeStr;
	public int _failNumber;
	public string _rewardStr;
	public int _rewardAmount;
	public string _spawnMode;
	public string _mapEffectMode;
	public float _mapEffectValue;
	public Wave[] _waveGroup;
	public Wave[] _branchGroup;
	public AllWave[] _allWaveGroup;
}

public class MapDataBase : ScriptableObject {
	
	public MapData[] _dataTable;
}
