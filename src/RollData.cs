using System;

/// <summary>
/// One loot roll entry: "money" or an item id, how many drop, and its weight in the roll.
/// </summary>
[Serializable]
public class RollData
{
	public string _value;

	public int _count;

	public int _weight;
}
