/// <summary>
/// Kinds of damage a hit can deal; PHYSICAL is the only kind.
/// </summary>
public enum EW_HIT_DAMAGE_TYPE
{
	PHYSICAL,
}
