using UnityEngine;

/// <summary>
/// The attribute values one equipment piece adds, by EW_HIT_PARAMS.
/// </summary>
public class EquipAttList : ScriptableObject
{
	public enum eEquipFrom
	{
		FromStore,
		FromLevelRecommendArmor,
	}

	public float[] _params = new float[(int)EW_HIT_PARAMS.MAX];

	/// <summary>
	/// Adds to the value already there, or replaces it.
	/// </summary>
	public void AddParam(EW_HIT_PARAMS param, float value, bool isAdd)
	{
		_params[(int)param] = isAdd ? _params[(int)param] + value : value;
	}
}
