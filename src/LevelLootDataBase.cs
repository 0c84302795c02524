/*
 * ScriptableObject table pairing each level number with its loot roll group.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelLootData
{
	public int _level;
	public RollData[] _lootGroup;
}

public class LevelLootDataBase : ScriptableObject {

	public LevelLootData[] _dataTable;
}
