using UnityEngine;

/// <summary>
/// Potion prices by player level (PotionPriceDataBase): the row of the highest level not above
/// the player's.
/// </summary>
public class PotionManager : MonoBehaviour
{
	static PotionManager _instance;

	public PotionPriceDataBase _potionPriceDataBase;

	public static PotionManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public int GetHpPotionPrice(int level)
	{
		PotionPriceData found = _potionPriceDataBase._dataTable[0];
		foreach (PotionPriceData data in _potionPriceDataBase._dataTable)
		{
			if (data._level <= level && data._level >= found._level)
			{
				found = data;
			}
		}
		return found._price;
	}
}
