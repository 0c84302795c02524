/// <summary>
/// Armour slots. MAX means no slot.
/// </summary>
public enum EW_EQUIP_TYPE
{
	HELM,
	SHOUDER,
	BREAST,
	ARM,
	LEG,
	MAX,
}
