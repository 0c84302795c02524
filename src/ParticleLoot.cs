/*
 * Plays a money particle effect while moving itself and the effect at MoveSpeed per second. When
 * the effect ends, it spawns _lootObject carrying MoneyCount and destroys itself.
 */
using System.Collections;
using UnityEngine;

public class ParticleLoot : MonoBehaviour
{
	public GameObject _particleEffect;

	public GameObject _lootObject;

	private int _moneyCount;

	private Vector3 _moveSpeed;

	private ParticlePlayer _player;

	public int MoneyCount
	{
		get
		{
			return _moneyCount;
		}
		set
		{
			_moneyCount = value;
		}
	}

	public Vector3 MoveSpeed
	{
		set
		{
			_moveSpeed = value;
		}
	}

	private void Start()
	{
		Vector3 position = transform.position;
		int playerID = 0;
		// OnOver is passed as the end callback, and _player is kept so Update can move the effect.
		ParticleManager.Instance.InitPlayer(_particleEffect, -1f, ref position, out _player, OnOver, out playerID, null);
		ParticleManager.Instance.PlayDirectly(playerID);
	}

	private void OnOver()
	{
		if (null != _lootObject)
		{
			GameObject loot = GameManager.Instance.InstanceObject(_lootObject, transform.position, Quaternion.identity);
			LootObject lootComponent = loot.GetComponent<LootObject>();
			if (null != lootComponent)
			{
				// The spawned loot carries the whole money amount as its count.
				lootComponent.LootObjCount = _moneyCount;
			}
		}
		Object.Destroy(gameObject);
	}

	private void Update()
	{
		transform.position += Time.deltaTime * _moveSpeed;
		// The particle player is moved too, since it is not a child of this object.
		_player.ThisTransform.position += Time.deltaTime * _moveSpeed;
	}

	private IEnumerator Emit()
	{
		yield return null;
	}
}
