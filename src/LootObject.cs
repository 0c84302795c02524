/*
 * Each frame measures the flat distance to the player. Within _pickupRange the loot is picked up;
 * within _attractRange it moves toward the player. Once picked, _picked stops all further updates,
 * and PickUp destroys the object.
 */
using UnityEngine;

/// <summary>
/// A drop on the ground. It flies to the player once near enough and is picked up: coins go to the
/// soft currency, equipment and elements to the inventory.
/// </summary>
public class LootObject : MonoBehaviour
{
	public float _attractRange = 6f;

	public float _pickupRange = 0.5f;

	public float _flySpeed = 10f;

	string _lootObjId;

	EW_LOOT_OBJ_TYPE _lootType = EW_LOOT_OBJ_TYPE.LOOT_MONEY;

	int _lootObjCount;

	bool _picked;

	public string LootObjId
	{
		get { return _lootObjId; }
		set { _lootObjId = value; }
	}

	public EW_LOOT_OBJ_TYPE LootType
	{
		get { return _lootType; }
		set { _lootType = value; }
	}

	public int LootObjCount
	{
		get { return _lootObjCount; }
		set { _lootObjCount = value; }
	}

	void Update()
	{
		if (_picked || CombatController.Instance == null || CombatController.Instance.PlayerController == null)
		{
			return;
		}
		Vector3 toPlayer = CombatController.Instance.PlayerController.transform.position - transform.position;
		// Height is ignored, so loot on a slope or a ledge still reaches the player.
		toPlayer.y = 0f;
		float distance = toPlayer.magnitude;
		if (distance <= _pickupRange)
		{
			PickUp();
		}
		else if (distance <= _attractRange)
		{
			// The step is capped at the remaining distance, so the loot never overshoots. Example:
			// distance 3, _flySpeed 10 and deltaTime 0.02 give a step of 0.2.
			transform.position += toPlayer / distance * Mathf.Min(distance, _flySpeed * Time.deltaTime);
		}
	}

	public void PickUp()
	{
		// This is set first so Update can't trigger a second pickup before Destroy takes effect.
		_picked = true;
		if (_lootType == EW_LOOT_OBJ_TYPE.LOOT_EQUIPMENT || _lootType == EW_LOOT_OBJ_TYPE.LOOT_ELEMENT)
		{
			ItemData data = GameManager.Instance.ItemDatabase[_lootObjId];
			// An id missing from the database grants nothing, but the pickup sound still plays.
			if (data != null)
			{
				PlayerInventory inventory = GameManager.Instance.PlayerProfile.PlayerInventory;
				inventory.AddItem(data, inventory.CreateItemInfo(), _lootObjCount);
			}
			SoundManager.Instance.PlaySoundEffect("item_pick");
		}
		else
		{
			// Every other type counts as coins, including the default LOOT_MONEY. Both the wallet
			// and the profile are credited.
			GWalletHelper.AddSoftCurrency(_lootObjCount, "CREDIT_LOOT", "Coins picked up");
			GameManager.Instance.PlayerProfile.AddSoftCurrency(_lootObjCount);
			SoundManager.Instance.PlaySoundEffect("money_pick");
		}
		Destroy(gameObject);
	}
}
