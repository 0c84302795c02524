/*
 * Spawns loot prefabs by name through a static table that Start fills from the inspector list.
 * Instance finds the scene object lazily and finds it again after it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootObjFactory : MonoBehaviour
{
	public GameObject[] _lootList;

	public GameObject _moneyObject;

	private static LootObjFactory _instance;

	private static Dictionary<string, GameObject> _lootTable = null;

	public static LootObjFactory Instance
	{
		get
		{
			// The implicit bool check also catches a destroyed Unity object whose C# reference is
			// still set.
			if (_instance == null || !_instance)
			{
				_instance = Object.FindObjectOfType(typeof(LootObjFactory)) as LootObjFactory;
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	private void Start()
	{
		_lootTable = new Dictionary<string, GameObject>();
		for (int i = 0; i < _lootList.Length; i++)
		{
			// The key is the prefab's name, and with duplicate names the later prefab wins.
			_lootTable[_lootList[i].name] = _lootList[i];
		}
	}

	private void Update()
	{
	}

	public static void GenerateLoot(Vector3 pos, string id)
	{
		GameManager.Instance.InstanceObject(_lootTable[id], pos, Quaternion.identity);
	}
}
