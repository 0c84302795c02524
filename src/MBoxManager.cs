using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mystery box (MBoxDataList): its store entries, drawn by weight, and the rewards granted.
/// The lists handed out are new each time, as the screen clears them when it closes.
/// </summary>
public class MBoxManager : MonoBehaviour
{
	static MBoxManager _instance;

	public MBoxDataList _mboxDataList;

	public static MBoxManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	static List<StoreData> Entries(IEnumerable<string> ids)
	{
		List<StoreData> list = new List<StoreData>();
		foreach (string id in ids)
		{
			list.Add(StoreDataManager.Instance.GetStoreData(id));
		}
		return list;
	}

	/// <summary>
	/// The box's contents as the reel shows them.
	/// </summary>
	public List<StoreData> StoreList
	{
		get { return Entries(_mboxDataList._list.ConvertAll(m => m._id)); }
	}

	/// <summary>
	/// The entries a draw indexes into.
	/// </summary>
	public List<StoreData> RandomList
	{
		get { return Entries(_mboxDataList._list.ConvertAll(m => m._id)); }
	}

	public List<StoreData> getTipItems()
	{
		return Entries(_mboxDataList._tipItems);
	}

	/// <summary>
	/// One draw: an index of RandomList, each entry as likely as its weight.
	/// </summary>
	public int getOpenReward()
	{
		int total = 0;
		foreach (MBoxData data in _mboxDataList._list)
		{
			total += data._weight;
		}
		int roll = Random.Range(0, total);
		for (int i = 0; i < _mboxDataList._list.Count; i++)
		{
			roll -= _mboxDataList._list[i]._weight;
			if (roll < 0)
			{
				return i;
			}
		}
		return _mboxDataList._list.Count - 1;
	}

	public int[] getOpenAllRewards(int count)
	{
		int[] rewards = new int[count];
		for (int i = 0; i < count; i++)
		{
			rewards[i] = getOpenReward();
		}
		return rewards;
	}

	/// <summary>
	/// Grants a drawn entry: a currency pack's gems and coins, or its items, and saves.
	/// </summary>
	public void receiveReward(int index)
	{
		StoreData data = RandomList[index];
		if (data._isIap)
		{
			GWalletHelper.AddCurrency(data.IapCost._hcCount, "CREDIT_IN_GAME_AWARD", "MBox Reward");
			GWalletHelper.AddSoftCurrency(data.IapCost._scCount, "CREDIT_IN_GAME_AWARD", "MBox Reward");
			GameManager.Instance.PlayerProfile.AddSoftCurrency(data.IapCost._scCount);
		}
		else
		{
			PlayerInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory;
			foreach (StoreData.StoreItem item in data.Items)
			{
				ItemData itemData = GameManager.Instance.ItemDatabase[item.ItemID];
				EquipAttList att = GetAttList(itemData, GetStoreItemType(data, itemData));
				inventory.AddItem(itemData, inventory.CreateItemInfo(), att, item.Count);
			}
		}
		GameManager.Instance.Save();
	}

	public void receiveReward(int[] indexes)
	{
		foreach (int index in indexes)
		{
			receiveReward(index);
		}
	}

	public EW_STORE_ITEM_TYPE GetStoreItemType(StoreData data, ItemData item)
	{
		switch (ItemData.GetItemType(item))
		{
			case ItemData.ItemType.Weapon:
				return EW_STORE_ITEM_TYPE.STORE_ITEM_EQUIP;
			case ItemData.ItemType.Armor:
				return EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR;
		}
		return EW_STORE_ITEM_TYPE.STORE_ITEM_NORMAL;
	}

	/// <summary>
	/// The attributes equipment brings, as PvPManager works them out; none for other items.
	/// </summary>
	public EquipAttList GetAttList(ItemData item, EW_STORE_ITEM_TYPE type)
	{
		return type == EW_STORE_ITEM_TYPE.STORE_ITEM_NORMAL ? null : PvPManager.Instance.GetAttList(item);
	}

	/// <summary>
	/// The sum of the attribute values.
	/// </summary>
	public int GetStoreItemScore(EquipAttList att, ItemData item)
	{
		float score = 0f;
		if (att != null)
		{
			foreach (float value in att._params)
			{
				score += value;
			}
		}
		return (int)score;
	}
}
