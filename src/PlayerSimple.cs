using UnityEngine;

/// <summary>
/// The player's figure on the home screen, named with what it wears.
/// </summary>
public class PlayerSimple : MonoBehaviour
{
	static PlayerSimple _instance;

	public SpriteText _equipText;

	public static PlayerSimple Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		UpdateEquips();
	}

	public void Show(bool isShow)
	{
		_equipText.Hide(!isShow);
	}

	public void UpdateEquips()
	{
		string weapon = GameManager.Instance.PlayerProfile.getEquipmentWeaponId();
		_equipText.Text = weapon.Length > 0 ? LanguageTextManager.GetString(weapon) : LanguageTextManager.GetString("IDS_NO_WEAPON");
	}
}
