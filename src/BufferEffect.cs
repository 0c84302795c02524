/// <summary>
/// The buffs a character carries (the attack and defence potions).
/// </summary>
public class BufferEffect
{
	/// <summary>
	/// Ends every buff on the character.
	/// </summary>
	public static void StopAllBuffer(ActionController ac)
	{
		ac.AttackBuffPercent = 0f;
		ac.DefenceBuffPercent = 0f;
	}
}
