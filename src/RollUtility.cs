using UnityEngine;

public class RollUtility
{
	/// <summary>
	/// True with the given chance in percent.
	/// </summary>
	public static bool IsHit(float percent)
	{
		return Random.Range(0f, 100f) < percent;
	}

	/// <summary>
	/// One entry drawn by _weight; null when the table is empty or weighs nothing.
	/// </summary>
	public static RollData GetRollResult(RollData[] table)
	{
		int total = 0;
		foreach (RollData data in table)
		{
			total += data._weight;
		}
		if (total <= 0)
		{
			return null;
		}
		int roll = Random.Range(0, total);
		foreach (RollData data in table)
		{
			roll -= data._weight;
			if (roll < 0)
			{
				return data;
			}
		}
		return null;
	}
}
