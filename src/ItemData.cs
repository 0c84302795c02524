using System;
using UnityEngine;

/// <summary>
/// One item row. Its pictures and drop are prefabs named after the item, blank here as missing art
/// is.
/// </summary>
[Serializable]
public class ItemData
{
	public enum ItemType
	{
		Weapon,
		Armor,
		Element,
		HpPotion,
		RagePotion,
	}

	public string _nameId;

	public ItemType _itemType;

	public Color _maskColor;

	public GameObject PicPrefab
	{
		get { return Resources.Load(_nameId + "_pic") as GameObject; }
	}

	public GameObject MaskPrefab
	{
		get { return Resources.Load(_nameId + "_mask") as GameObject; }
	}

	/// <summary>
	/// The item lying on the ground, which the player picks up.
	/// </summary>
	public GameObject DropPrefab
	{
		get
		{
			GameObject drop = Resources.Load(_nameId + "_drop") as GameObject;
			if (drop.GetComponentInChildren<LootObject>() == null)
			{
				drop.AddComponent<LootObject>();
			}
			return drop;
		}
	}

	/// <summary>
	/// Weapons and armour by their class, other items by their row.
	/// </summary>
	public static ItemType GetItemType(ItemData data)
	{
		if (data is WeaponData)
		{
			return ItemType.Weapon;
		}
		if (data is ArmorData)
		{
			return ItemType.Armor;
		}
		return data._itemType;
	}
}
