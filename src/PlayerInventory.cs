/*
 * Keeps the player's items in one list, each ItemInfo tagged with a uid from a running counter.
 * The AddItem overloads chain down, setting where the item came from and copying its attribute
 * values, to the last one, which stacks by item id or appends a new entry. The counting methods
 * look each entry up in GameManager's ItemDatabase by its item id.
 */
using System.Collections.Generic;

/// <summary>
/// The player's items. Potions and elements stack by item; each weapon or armour piece is an
/// entry of its own.
/// </summary>
public class PlayerInventory
{
	public int NextUid = 1;

	public List<ItemInfo> Items = new List<ItemInfo>();

	public ItemInfo CreateItemInfo()
	{
		ItemInfo info = new ItemInfo();
		// NextUid starts at 1 and only grows, so uids are not reused and 0 stays free, the value
		// PlayerProfile uses for no weapon.
		info._uid = NextUid++;
		return info;
	}

	public void AddItem(ItemData data, ItemInfo info, EquipAttList attList)
	{
		AddItem(data, info, attList, EquipAttList.eEquipFrom.FromStore);
	}

	public void AddItem(ItemData data, ItemInfo info, EquipAttList attList, EquipAttList.eEquipFrom from)
	{
		info._from = (int)from;
		AddItem(data, info, attList, 1);
	}

	public void AddItem(ItemData data, ItemInfo info, EquipAttList attList, int count)
	{
		// The clone keeps later changes to attList's array from reaching the stored item.
		info._params = attList != null ? (float[])attList._params.Clone() : null;
		AddItem(data, info, count);
	}

	public void AddItem(ItemData data, ItemInfo info, int count)
	{
		ItemData.ItemType type = ItemData.GetItemType(data);
		if (type != ItemData.ItemType.Weapon && type != ItemData.ItemType.Armor)
		{
			// Three HP potions added to a stack of two make it five; the stack keeps its own uid,
			// and the info passed in is not added to the list.
			ItemInfo stack = Items.Find(i => i._itemId == data._nameId);
			if (stack != null)
			{
				stack._count += count;
				return;
			}
		}
		info._itemId = data._nameId;
		info._count = count;
		Items.Add(info);
	}

	public ItemInfo GetItem(int uid)
	{
		return Items.Find(i => i._uid == uid);
	}

	/// <summary>
	/// How many potions: 0 for HP potions, 1 for rage potions.
	/// </summary>
	public int GetDrugCount(int index)
	{
		// Any index other than 0 counts rage potions.
		ItemData.ItemType type = index == 0 ? ItemData.ItemType.HpPotion : ItemData.ItemType.RagePotion;
		int count = 0;
		foreach (ItemInfo info in Items)
		{
			ItemData data = GameManager.Instance.ItemDatabase[info._itemId];
			if (data != null && ItemData.GetItemType(data) == type)
			{
				count += info._count;
			}
		}
		return count;
	}

	public int GetWeaponAndArmorCount()
	{
		int count = 0;
		foreach (ItemInfo info in Items)
		{
			ItemData data = GameManager.Instance.ItemDatabase[info._itemId];
			ItemData.ItemType type = ItemData.GetItemType(data);
			if (type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
			{
				count++;
			}
		}
		return count;
	}
}
