/// <summary>
/// Which combat buttons the HUD shows (ButtonInput.SetHudState).
/// </summary>
public class HudState
{
	public bool _attack = true;

	public bool _skill_1 = true;

	public bool _skill_2 = true;

	public bool _skill_3 = true;

	public bool _skill_4 = true;

	public bool _hp = true;

	public bool _mana = true;

	public bool _bag = true;

	public bool _pause = true;

	public bool _special = true;
}
