/*
 * Merges MapData rows from several MapDataBase assets into one dictionary keyed by _mapId for
 * lookup and enumeration. Rows with no id are skipped, a duplicate keeps the first row, and a
 * missed lookup logs an error and returns null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : IEnumerable<MapData>
{
	Dictionary<string, MapData> _database;

	public MapManager(MapDataBase[] list)
	{
		_database = new Dictionary<string, MapData>();
		foreach (MapDataBase dataTable in list)
		{
			foreach (MapData data in dataTable._dataTable)
			{
				if(data._mapId == null || data._mapId == string.Empty)
				{
					Logger.logError(LOG_TYPE.EnemyManager, "MapId id is null");
					continue;
				}
				try
				{
					// Add throws on an id repeated within or across the tables, and the catch
					// turns that into a log entry.
					_database.Add(data._mapId, data);	
				}
				catch
				{
					Logger.logError(LOG_TYPE.EnemyManager, "Duplicated Map Id found in database: " + data._mapId);				
				}
			}
		}
	}
	
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	public MapData this[string name]
	{
		get
		{
			MapData data;
			if (_database.TryGetValue(name, out data))
			{
				return data;	
			}
			else
			{
				Logger.logError(LOG_TYPE.EnemyManager, "can not find mapData: " + name);
				return null;
			}
		}
	}
	
	public IEnumerator<MapData> GetEnumerator()
	{
		return _database.Values.GetEnumerator();
	}
}
