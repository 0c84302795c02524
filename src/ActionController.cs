using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fighting character on the combat plane: hit points, attack, defence, a reach and a speed. It
/// moves along a direction, hits the opponents within its reach, and dies at zero hit points.
/// Damage taken is attack * 100 / (100 + defence); the buffs add their percent to attack and
/// defence.
/// </summary>
public class ActionController : IObjectEW
{
	public float _maxHp = 100f;

	public float _attack = 10f;

	public float _defence;

	public float _reach = 2f;

	public float _speed = 4f;

	protected float _hp;

	protected Vector3 _moveDir = Vector3.zero;

	EW_STATE_LIST _currentState = EW_STATE_LIST.STATE_IDLE;

	float _attackBuffPercent;

	float _defenceBuffPercent;

	public EW_STATE_LIST CurrentState
	{
		get { return _currentState; }
	}

	public float HitPoints
	{
		get { return _hp; }
	}

	public float MaxHitPoints
	{
		get { return _maxHp; }
	}

	public bool IsAlive
	{
		get { return _currentState != EW_STATE_LIST.STATE_DIE; }
	}

	public float AttackBuffPercent
	{
		get { return _attackBuffPercent; }
		set { _attackBuffPercent = value; }
	}

	public float DefenceBuffPercent
	{
		get { return _defenceBuffPercent; }
		set { _defenceBuffPercent = value; }
	}

	public float Attack
	{
		get { return _attack * (100f + _attackBuffPercent) / 100f; }
	}

	public float Defence
	{
		get { return _defence * (100f + _defenceBuffPercent) / 100f; }
	}

	protected override void Awake()
	{
		base.Awake();
		_aniViewer = GetComponent<AnimationViewer>();
		if (_aniViewer == null)
		{
			_aniViewer = gameObject.AddComponent<AnimationViewer>();
		}
		_hp = _maxHp;
	}

	public void SetNextState(EW_STATE_LIST state)
	{
		_currentState = state;
		_aniViewer.Play(state.ToString());
	}

	/// <summary>
	/// Full hit points, standing.
	/// </summary>
	public void Revive()
	{
		_hp = _maxHp;
		SetNextState(EW_STATE_LIST.STATE_IDLE);
	}

	public void SetMoveDirection(Vector3 dir)
	{
		_moveDir = dir;
	}

	public bool InReach(ActionController other, float reach)
	{
		Vector3 d = other.thisTransform.position - thisTransform.position;
		d.y = 0f;
		return d.magnitude <= reach;
	}

	/// <summary>
	/// Hits every living opponent within reach with the given damage; returns how many were hit.
	/// </summary>
	public int HitInReach(IEnumerable<ActionController> opponents, float damage, float reach)
	{
		int count = 0;
		foreach (ActionController other in new List<ActionController>(opponents))
		{
			if (other != null && other.IsAlive && InReach(other, reach))
			{
				other.TakeDamage(damage, this);
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// In a room, a hit on a copy of another peer's character goes to that peer, whose character
	/// takes it and reports its hit points to the copies.
	/// </summary>
	public virtual void TakeDamage(float damage, ActionController attacker)
	{
		if (!IsAlive)
		{
			return;
		}
		if (!IsMine)
		{
			SendRPC(NetworkComponentController.HIT_METHOD, RPCMode.Others, damage);
			return;
		}
		float hp = _hp - damage * 100f / (100f + Defence);
		if (IsNetworkSyncEnabled)
		{
			// Sent ahead of the fall, so the other peers hear it before what the fall sets off.
			SendRPC(NetworkComponentController.HIT_POINTS_METHOD, RPCMode.Others, Mathf.Max(0f, hp));
		}
		SetHitPoints(hp, attacker);
	}

	/// <summary>
	/// New hit points; at zero the character falls. A copy of another peer's character takes the
	/// value its owner reports.
	/// </summary>
	public void SetHitPoints(float hp, ActionController attacker)
	{
		if (!IsAlive)
		{
			return;
		}
		_hp = hp;
		if (_hp <= 0f)
		{
			_hp = 0f;
			_moveDir = Vector3.zero;
			SetNextState(EW_STATE_LIST.STATE_DIE);
			OnDie(attacker);
		}
	}

	public void Heal(float hp)
	{
		if (IsAlive)
		{
			_hp = Mathf.Min(_maxHp, _hp + hp);
		}
	}

	protected virtual void OnDie(ActionController killer)
	{
	}

	protected virtual void Update()
	{
		if (CombatController._inPause || !IsAlive || _moveDir == Vector3.zero)
		{
			return;
		}
		thisTransform.position += _moveDir * _speed * Time.deltaTime;
	}
}
