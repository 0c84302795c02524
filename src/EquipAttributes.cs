using System;

/// <summary>
/// The hit values of one attribute set, by EW_HIT_PARAMS.
/// </summary>
[Serializable]
public class EquipAttributes
{
	public float[] HitValues;
}
