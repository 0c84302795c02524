/*
 * Turns scene anchors into launch velocities for one loot event and passes them to
 * LootManager.Loot together with the object's own position.
 */
using System;
using UnityEngine;

[Serializable]
public class LootFireAnchor
{
	public Transform _anchorPos;

	public float _fireSpeed;
}

[Serializable]
public class MoneyLootPosControl
{
	public Transform _endPos;

	public float _timeSeconds;
}

public class LootTrigger : MonoBehaviour
{
	public LootFireAnchor[] _lootFireAnchors;

	public MoneyLootPosControl _moneyLootPosControl;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Loot(string id, int lootType, float hitPercent, int rollTime)
	{
		Vector3 moneyMoveSpeed = new Vector3(0f, 0f, 0f);
		Vector3[] anchorVelocities = null;
		// Velocities are computed only when the money target, a positive duration and at least one
		// anchor are all set. Otherwise LootManager falls back to its stored forces and the money
		// stays still.
		if (_moneyLootPosControl != null && _moneyLootPosControl._endPos != null && _moneyLootPosControl._timeSeconds >= 0.0001f && _lootFireAnchors != null && _lootFireAnchors.Length > 0)
		{
			Vector3 toEnd = _moneyLootPosControl._endPos.position - transform.position;
			// The money drifts flat toward the target and gets there in _timeSeconds. For example,
			// 6 units over 2 seconds give 3 units per second.
			toEnd /= _moneyLootPosControl._timeSeconds;
			moneyMoveSpeed = new Vector3(toEnd.x, 0f, toEnd.z);
			anchorVelocities = new Vector3[_lootFireAnchors.Length];
			for (int i = 0; i < _lootFireAnchors.Length; i++)
			{
				Vector3 toAnchor = _lootFireAnchors[i]._anchorPos.position - transform.position;
				toAnchor.Normalize();
				// Each velocity points from the trigger toward its anchor, with length _fireSpeed.
				anchorVelocities[i] = toAnchor * _lootFireAnchors[i]._fireSpeed;
			}
		}
		LootManager.Loot(id, lootType, hitPercent, rollTime, transform.position, anchorVelocities, moneyMoveSpeed);
	}
}
