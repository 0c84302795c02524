/// <summary>
/// Attribute kinds an item adds to a hit (EquipAttList).
/// </summary>
public enum EW_HIT_PARAMS
{
	PHYSICAL_DAMAGE,
	PHYSICAL_RESIST,
	MAX,
}
