/*
 * Keeps static, process-wide counts of money, elements and owned equipment, with no instance or
 * persistence of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LootBag
{
	public static int _scCount = 200;

	public static int _elementCount = 20;

	public static Dictionary<string, int> _equipmentList = new Dictionary<string, int>();

	public static EquipAttributes _craftAttributes;

	public static bool _hasCraft = false;

	public static bool AddMoney(int count)
	{
		bool result = false;
		// A change that would go below zero is refused whole. For example, 200 with -250 leaves
		// 200 and returns false.
		if (_scCount + count >= 0)
		{
			_scCount += count;
			result = true;
		}
		return result;
	}

	public static void AddEquipment(string itemId)
	{
		if (_equipmentList == null)
		{
			_equipmentList = new Dictionary<string, int>();
		}
		if (_equipmentList.ContainsKey(itemId))
		{
			_equipmentList[itemId] = 1 + _equipmentList[itemId];
		}
		else
		{
			_equipmentList[itemId] = 1;
		}
	}

	public static bool DeconstructEquipment(string itemId)
	{
		// Each deconstructed copy gives exactly one element.
		if (_equipmentList.ContainsKey(itemId) && _equipmentList[itemId] >= 1)
		{
			_equipmentList[itemId]--;
			_elementCount++;
			return true;
		}
		return false;
	}

	public static bool AddElement(int count)
	{
		if (_elementCount + count >= 0)
		{
			_elementCount += count;
		}
		return false;
	}
}
