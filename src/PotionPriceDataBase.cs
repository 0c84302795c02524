/*
 * ScriptableObject table giving a potion price for each level.
 */
using System;
using UnityEngine;

[Serializable]
public class PotionPriceData
{
	public int _level;
	public int _price;
}

public class PotionPriceDataBase : ScriptableObject {
	
	public PotionPriceData[] _dataTable;
}
