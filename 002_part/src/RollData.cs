using System;

/// <summary>
/// One loot roll entry: "money" or an item id, and how many drop.
/// </summary>
[Serializable]
public class RollData
{
	public string _value;

	public int _count;
}
