/*
 * Builds static loot tables from two serialized databases the first time Start runs, then rolls
 * and spawns drops through static methods. Start also copies the money prefab and the fallback
 * launch velocities into statics, so the static Loot works only after a LootManager has started.
 * Loot rolls rollTime times, turns each hit into a money burst or item objects, and gives each
 * item a velocity taken from the trigger's anchors or from the stored forces.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootManager : MonoBehaviour
{
	public MonsterLootDataBase _monsterLootDataBase;

	public MapLootDataBase _mapLootDataBase;

	public Vector3[] _lootForce;

	private static Vector3[] _stlootForce = null;

	/// <summary>
	/// Set once and never cleared, so later LootManager instances keep the first tables.
	/// </summary>
	private static bool _loaded;

	private static Dictionary<string, RollData[]> _lootTable;

	private static Dictionary<string, RollData[]> _mapLootTable;

	public GameObject _lootMoney;

	private static GameObject _lootMoneyObj;

	public MonsterLootDataBase MonsterLoot
	{
		get
		{
			return _monsterLootDataBase;
		}
	}

	public GameObject LootMoney
	{
		get
		{
			return _lootMoney;
		}
	}

	private void Start()
	{
		LoadLootData();
		_lootMoneyObj = LootMoney;
		_stlootForce = _lootForce;
	}

	private void Update()
	{
	}

	public static RollData GetMonsterLoot(string monsterId, int lootType, float hitPercent)
	{
		RollData result = null;
		if (_loaded && RollUtility.IsHit(hitPercent))
		{
			// Stage-type loot in a dungeon comes from the current stage's map table, not the
			// monster's own table.
			if (lootType == EnemyController.LOOT_TYPE_STAGE && GameManager.Instance.IsDungeon)
			{
				string selectedStageId = GameManager.Instance.SelectedStageId;
				if (LevelManager.isHardLevel(selectedStageId))
				{
					// Hard stages share the normal table: the last two characters of the id are
					// dropped. A missing key makes the dictionary throw.
					selectedStageId = selectedStageId.Substring(0, selectedStageId.Length - 2);
				}
				result = RollUtility.GetRollResult(_mapLootTable[selectedStageId]);
			}
			else
			{
				result = RollUtility.GetRollResult(_lootTable[monsterId]);
			}
		}
		return result;
	}

	private void LoadLootData()
	{
		if (!_loaded)
		{
			_lootTable = new Dictionary<string, RollData[]>();
			// With duplicate ids, the later entry wins.
			for (int i = 0; i < _monsterLootDataBase._dataTable.Length; i++)
			{
				_lootTable[_monsterLootDataBase._dataTable[i]._monsterId] = _monsterLootDataBase._dataTable[i]._lootGroup;
			}
			_mapLootTable = new Dictionary<string, RollData[]>();
			for (int j = 0; j < _mapLootDataBase._dataTable.Length; j++)
			{
				_mapLootTable[_mapLootDataBase._dataTable[j]._mapId] = _mapLootDataBase._dataTable[j]._lootGroup;
			}
		}
		_loaded = true;
	}

	public static string[] GetMonsterLoots(string monsterId, float hit, int rollTime)
	{
		return new string[rollTime];
	}

	/// <summary>
	/// Each of rollTime rolls hits independently. dropIndex counts every spawned drop, money included,
	/// and picks its launch velocity.
	/// </summary>
	public static void Loot(string monsterId, int lootType, float hit, int rollTime, Vector3 pos, Vector3[] fireAnchors, Vector3 moneyMoveSpeed)
	{
		List<RollData> rolls = new List<RollData>();
		for (int i = 0; i < rollTime; i++)
		{
			RollData roll = GetMonsterLoot(monsterId, lootType, hit);
			if (roll != null)
			{
				rolls.Add(roll);
			}
		}
		int dropIndex = 0;
		foreach (RollData rollData in rolls)
		{
			if (rollData == null)
			{
				continue;
			}
			GameObject prefab = null;
			EW_LOOT_OBJ_TYPE type = EW_LOOT_OBJ_TYPE.LOOT_NONE;
			if (rollData._value == "money")
			{
				if (null != _lootMoneyObj)
				{
					prefab = _lootMoneyObj;
					type = EW_LOOT_OBJ_TYPE.LOOT_MONEY;
				}
			}
			else
			{
				ItemData item = GameManager.Instance.ItemDatabase[rollData._value];
				if (item != null)
				{
					prefab = item.DropPrefab;
					type = ((ItemData.GetItemType(item) != ItemData.ItemType.Element) ? EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT : EW_LOOT_OBJ_TYPE.LOOT_ELEMENT);
				}
			}
			if (prefab == null)
			{
				continue;
			}
			if (rollData._value == "money")
			{
				GameObject moneyObject = GameManager.Instance.InstanceObject(prefab, pos, Quaternion.identity);
				ParticleLoot particleLoot = moneyObject.GetComponent<ParticleLoot>();
				if (null != particleLoot)
				{
					GameManager gameManager = GameManager.Instance;
					if (gameManager.IsCoinBuffOn)
					{
						// The buff is a percentage applied with integer division. For example, 50
						// coins with a buff of 150 give 75.
						particleLoot.MoneyCount = rollData._count * gameManager.CoinBuffEffect / 100;
					}
					else
					{
						particleLoot.MoneyCount = rollData._count;
					}
					particleLoot.MoveSpeed = moneyMoveSpeed;
				}
				// Money also uses up a dropIndex slot, even though it gets no velocity from it.
				dropIndex++;
				SoundManager.Instance.PlaySoundEffect("money_drop");
				continue;
			}
			// An item roll with count n spawns n separate objects, each worth 1 and each with its
			// own random yaw and its own velocity slot.
			for (int j = 0; j < rollData._count; j++)
			{
				GameObject itemObject = GameManager.Instance.InstanceObject(prefab, pos, Quaternion.identity);
				float yaw = Random.Range(0f, 360f);
				itemObject.transform.Rotate(new Vector3(0f, yaw, 0f));
				LootObject lootObject = itemObject.GetComponentInChildren<LootObject>();
				if (null != lootObject)
				{
					lootObject.LootObjId = rollData._value;
					lootObject.LootType = type;
					lootObject.LootObjCount = 1;
				}
				Rigidbody body = itemObject.GetComponent<Rigidbody>();
				if (null != body)
				{
					// Velocities set by the trigger win while they last, and after that the
					// fallback force with the same index is used.
					if (fireAnchors != null && dropIndex < fireAnchors.Length)
					{
						body.velocity = fireAnchors[dropIndex];
					}
					else
					{
						body.velocity = _stlootForce[dropIndex];
					}
				}
				dropIndex++;
				SoundManager.Instance.PlaySoundEffect("item_drop");
			}
		}
	}

	public static void Loot(string monsterId, float hit, int rollTime, Vector3 pos)
	{
	}

	public static void GenerateLoot(string lootId, Vector3 pos)
	{
		ItemData itemData = GameManager.Instance.ItemDatabase[lootId];
		if (null == itemData)
		{
			return;
		}
		GameObject dropPrefab = itemData.DropPrefab;
		if (dropPrefab == null)
		{
			return;
		}
		GameObject dropObject = GameManager.Instance.InstanceObject(dropPrefab, pos, Quaternion.identity);
		EW_LOOT_OBJ_TYPE type = EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT;
		// The type comes from the id text here, while Loot uses the item's type from the database.
		if (lootId.Contains("element"))
		{
			type = EW_LOOT_OBJ_TYPE.LOOT_ELEMENT;
		}
		LootObject lootObject = dropObject.GetComponentInChildren<LootObject>();
		if (null != lootObject)
		{
			lootObject.LootObjId = lootId;
			lootObject.LootType = type;
			lootObject.LootObjCount = 1;
		}
	}
}
