using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy of a wave. It picks its target with THREAT_ACTOR (every player starts at the least
/// threat, damage adds to it), walks to it and hits it when in reach, once every _attackInterval
/// seconds. Its death drops its loot through its LootTrigger with the monster id. In a room the
/// master client's enemies are the real ones; the other peers' copies follow them.
/// </summary>
public class EnemyController : ActionController
{
	public float _attackInterval = 1.5f;

	public float _lootHitPercent = 100f;

	public int _lootRollTime = 1;

	/// <summary>
	/// LootManager's loot type 1: in a dungeon the drops come from the stage's map table, elsewhere
	/// from the monster's.
	/// </summary>
	public const int LOOT_TYPE_STAGE = 1;

	string _enemyId;

	THREAT_ACTOR _threat = new THREAT_ACTOR();

	float _nextAttackTime;

	public THREAT_ACTOR Threat
	{
		get { return _threat; }
	}

	protected override void Awake()
	{
		base.Awake();
		ObjectType = EW_OBJECT_TYPE.OBJ_ENEMY;
		_speed = 2f;
		_reach = 1.5f;
	}

	public void Init(string enemyId, IEnumerable<ActionController> players)
	{
		_enemyId = enemyId;
		foreach (ActionController player in players)
		{
			_threat.SetThreat(0f, player);
		}
		_nextAttackTime = Time.time + _attackInterval;
	}

	public override void TakeDamage(float damage, ActionController attacker)
	{
		if (IsAlive && attacker != null)
		{
			_threat.SetThreat(damage, attacker);
		}
		base.TakeDamage(damage, attacker);
	}

	protected override void Update()
	{
		if (CombatController._inPause || !IsAlive || !IsMine)
		{
			return;
		}
		ActionController target = _threat.CurrentActor;
		if (target != null && !target.IsAlive)
		{
			_threat.RemoveThreatTarget(target);
			target = _threat.CurrentActor;
		}
		if (target == null)
		{
			// A revived player is a target again.
			foreach (ActionController player in CombatController.Instance.PlayerControllers)
			{
				if (player.IsAlive)
				{
					_threat.SetThreat(0f, player);
				}
			}
			target = _threat.CurrentActor;
		}
		if (target == null)
		{
			_moveDir = Vector3.zero;
			return;
		}
		if (InReach(target, _reach))
		{
			_moveDir = Vector3.zero;
			if (Time.time >= _nextAttackTime)
			{
				_nextAttackTime = Time.time + _attackInterval;
				target.TakeDamage(Attack, this);
			}
			return;
		}
		Vector3 dir = target.thisTransform.position - thisTransform.position;
		dir.y = 0f;
		_moveDir = dir.normalized;
		base.Update();
	}

	protected override void OnDie(ActionController killer)
	{
		if (IsMine)
		{
			LootTrigger trigger = GetComponent<LootTrigger>();
			if (trigger == null)
			{
				trigger = gameObject.AddComponent<LootTrigger>();
			}
			trigger.Loot(_enemyId, LOOT_TYPE_STAGE, _lootHitPercent, _lootRollTime);
		}
		CombatController.Instance.OnEnemyDie(this);
		Destroy(gameObject);
	}
}
