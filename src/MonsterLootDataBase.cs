/*
 * ScriptableObject table pairing each monster id with its loot roll group.
 */
using System;
using UnityEngine;

[Serializable]
public class MonsterLootData
{
	public string _monsterId;
	public RollData[] _lootGroup;
}

public class MonsterLootDataBase : ScriptableObject {

	public MonsterLootData[] _dataTable;
}
