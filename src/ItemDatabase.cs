/*
 * Merges item definitions from several ItemDataList assets into one dictionary keyed by _nameId,
 * so items can be looked up by name or enumerated. It also creates a StoreDatabase and exposes it
 * alongside. A name that is not found returns null.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ItemDatabase : IEnumerable<ItemData>
{
	Dictionary<string, ItemData> _database;
	StoreDatabase _storeDatabase;

	public ItemDatabase(ItemDataList[] itemDataLists)
	{
		_database = new Dictionary<string, ItemData>();
		_storeDatabase = new StoreDatabase();
		foreach (ItemDataList dataList in itemDataLists)
		{
			foreach (ItemData item in dataList.Items)
			{	
				try
				{
					// Dictionary.Add throws on an existing key, so the catch logs the duplicate
					// and keeps the item that was added first.
					_database.Add(item._nameId, item);	
				}
				catch
				{
					Debug.LogError("Duplicated item found in database: " + item._nameId);				
				}
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public ItemData this[string name]
	{
		get
		{
			ItemData data;
			if (_database.TryGetValue(name, out data))
			{
				return data;	
			}
			else
			{
				return null;
			}
		}
	}

	public IEnumerator<ItemData> GetEnumerator()
	{
		return _database.Values.GetEnumerator();
	}
	
	public StoreDatabase StoreDatabase
	{ 
		get { return _storeDatabase; }
	}
}
