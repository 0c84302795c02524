/*
 * Serializable per-level settings for which enemy prefabs to cache, held in a ScriptableObject
 * table.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelCacheEnemyData
{
	public string _levelId;
	public bool _cacheAll;
	public bool _clearResource;
	public string[] _cacheEnemyPrefabNameGroup;

}
 
public class LevelEnemyCacheConfig : ScriptableObject {

	public LevelCacheEnemyData[] _dataTable;
}
