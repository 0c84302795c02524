/*
 * ScriptableObject table pairing each map id with its loot roll group.
 */
using System;
using UnityEngine;

[Serializable]
public class MapLootData
{
	public string _mapId;
	public RollData[] _lootGroup;
}

public class MapLootDataBase : ScriptableObject {

	public MapLootData[] _dataTable;
}
