using System;

public class CraftManager
{
	/// <summary>
	/// An attribute id of the item rows ("PHYSICAL_DAMAGE") as its kind.
	/// </summary>
	public static EW_HIT_PARAMS ParseAttribute(string attributeId)
	{
		return (EW_HIT_PARAMS)Enum.Parse(typeof(EW_HIT_PARAMS), attributeId, true);
	}
}
