/*
 * ScriptableObject table of per-player-level settings: hit points, XP, skill points, revive cost
 * and a threshold.
 */
using System;
using UnityEngine;


[Serializable]
public class PlayerLevelConfigData
{
	public int _level;
	public int _hp;
	public int _xp;
	public int _skillPoint;
	public int _reviveHcCost;
	public float _threshold;
}

public class PlayerLevelConfigDataBase : ScriptableObject {
	
	public PlayerLevelConfigData[] _dataTable;
}
