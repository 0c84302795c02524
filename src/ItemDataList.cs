using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item rows asset: weapons, armour and the other items (potions, elements).
/// </summary>
public class ItemDataList : ScriptableObject
{
	public WeaponData[] _weapons;

	public ArmorData[] _armors;

	public ItemData[] _others;

	public ItemData[] Items
	{
		get
		{
			List<ItemData> items = new List<ItemData>(_weapons);
			items.AddRange(_armors);
			items.AddRange(_others);
			return items.ToArray();
		}
	}
}
