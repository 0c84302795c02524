/*
 * Serializable level rows held in a ScriptableObject table; LevelManager indexes them by _levelId
 * and matches on tower, difficulty and floor.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelData
{
	public string _levelId;
	public string _name;
	public string _desc;
	public string _towerId;
	public string _towerName;
	public int _floor_Id;
	public string _difficulty;
	public int _timeGoal;
	public int _reward;
	public string recommendWeaponStoreId;
	public string[] _mapGroup;
}

public class LevelDataBase : ScriptableObject {

	public LevelData[] _dataTable;
}
