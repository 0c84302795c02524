using UnityEngine;

/// <summary>
/// The player. Hit points come from the player level's row of PlayerLevelConfigDataBase, attack
/// from the equipped weapon, defence from the armour worn (each a Defender added to the hit
/// parameters). Hits and skills fill the rage the skills spend.
/// </summary>
public class PlayerWarrior : ActionController
{
	public const float BASE_ATTACK = 20f;

	public const float MAX_RAGE = 100f;

	public const float RAGE_PER_HIT = 10f;

	float _rage;

	float[] _hitParams = new float[EquipBase.HIT_PARAMS_COUNT];

	bool _blocking;

	float _blockUntil;

	public float Rage
	{
		get { return _rage; }
	}

	public bool IsBlocking
	{
		get { return _blocking && Time.time < _blockUntil; }
	}

	protected override void Awake()
	{
		base.Awake();
		gameObject.tag = "Player";
	}

	/// <summary>
	/// Takes the player's numbers from the profile: level row, weapon and armour.
	/// </summary>
	public void InitFromProfile(PlayerLevelConfigData levelConfig)
	{
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		if (levelConfig != null)
		{
			_maxHp = levelConfig._hp;
		}
		_hitParams = new float[EquipBase.HIT_PARAMS_COUNT];
		float baseDefence = 0f;
		foreach (int uid in profile.EquippedArmors.Values)
		{
			ItemInfo info = profile.PlayerInventory.GetItem(uid);
			ArmorData armor = info == null ? null : GameManager.Instance.ItemDatabase[info._itemId] as ArmorData;
			if (armor == null)
			{
				continue;
			}
			float[] values = new float[(int)EW_HIT_PARAMS.MAX];
			if (info._params != null)
			{
				for (int i = 0; i < values.Length && i < info._params.Length; i++)
				{
					values[i] = info._params[i];
				}
			}
			values[(int)EW_HIT_PARAMS.PHYSICAL_RESIST] += armor._basicDefMin;
			GameObject piece = new GameObject(armor._nameId);
			piece.transform.parent = transform;
			Defender defender = piece.AddComponent<Defender>();
			defender._attributeList = new AttributeList();
			defender._attributeList._equipAttributes = new EquipAttributes[] { new EquipAttributes() };
			defender._attributeList._equipAttributes[0].HitValues = values;
			defender.AddToTarget(ref _hitParams, ref baseDefence);
		}
		_defence = baseDefence;
		_attack = BASE_ATTACK + _hitParams[(int)EW_HIT_PARAMS.PHYSICAL_DAMAGE];
		ItemInfo weaponInfo = profile.PlayerInventory.GetItem(profile.EquippedWeapon);
		WeaponData weapon = weaponInfo == null ? null : GameManager.Instance.ItemDatabase[weaponInfo._itemId] as WeaponData;
		if (weapon != null)
		{
			_attack = weapon._basicAttMin + _hitParams[(int)EW_HIT_PARAMS.PHYSICAL_DAMAGE];
			if (weaponInfo._params != null && weaponInfo._params.Length > (int)EW_HIT_PARAMS.PHYSICAL_DAMAGE)
			{
				_attack += weaponInfo._params[(int)EW_HIT_PARAMS.PHYSICAL_DAMAGE];
			}
		}
		Revive();
	}

	/// <summary>
	/// Hits the enemies in reach with attack times the multiplier, more when the combo makes it a
	/// critical strike; each hit adds rage.
	/// </summary>
	public int Strike(float multiplier, float reachMultiplier)
	{
		ComboCounter combo = ComboCounter.Instance;
		if (combo.NextIsCritical)
		{
			multiplier *= ComboCounter.CRITICAL_DAMAGE;
		}
		int hits = HitInReach(CombatController.Instance.Opponents, Attack * multiplier, _reach * reachMultiplier);
		combo.CountStrike(hits > 0);
		_rage = Mathf.Min(MAX_RAGE, _rage + hits * RAGE_PER_HIT);
		return hits;
	}

	/// <summary>
	/// A skill strike, when there is the rage it costs.
	/// </summary>
	public bool UseSkill(float rageCost, float multiplier, float reachMultiplier)
	{
		if (_rage < rageCost)
		{
			return false;
		}
		_rage -= rageCost;
		Strike(multiplier, reachMultiplier);
		return true;
	}

	public void FillRage()
	{
		_rage = MAX_RAGE;
	}

	/// <summary>
	/// Blocks every hit for the given seconds.
	/// </summary>
	public void Block(float seconds)
	{
		_blocking = true;
		_blockUntil = Time.time + seconds;
	}

	public void AddPotionAttBuff()
	{
		AttackBuffPercent = GameManager.Instance.LateGameConst.AttackBuffEffect;
	}

	public void AddPotionDefBuff()
	{
		DefenceBuffPercent = GameManager.Instance.LateGameConst.DefendBuffEffect;
	}

	public override void TakeDamage(float damage, ActionController attacker)
	{
		if (IsMine && IsBlocking)
		{
			return;
		}
		base.TakeDamage(damage, attacker);
	}

	/// <summary>
	/// The copy of another peer's player joins the fight: the enemies' target in co-op, the
	/// opponent in PvP.
	/// </summary>
	public override void OnNetworkInstance()
	{
		CombatController combat = CombatController.Instance;
		if (!IsMine && !combat.PlayerControllers.Contains(this))
		{
			combat.PlayerControllers.Add(this);
		}
	}

	protected override void OnDie(ActionController killer)
	{
		CombatController.Instance.OnPlayerDie(this);
	}
}
