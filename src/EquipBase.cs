/// <summary>
/// A piece of equipment on a character. Its attribute values (by EW_HIT_PARAMS) add to the
/// character's hit parameters; the PHYSICAL_RESIST value is its base defence.
/// </summary>
public class EquipBase : IObjectEW
{
	public const int HIT_PARAMS_COUNT = 39;

	public AttributeList _attributeList;

	protected float[] _hit_Params;

	protected float[] _baseValue;

	public float BaseValue
	{
		get
		{
			int index = (int)EW_HIT_PARAMS.PHYSICAL_RESIST;
			return _baseValue != null && _baseValue.Length > index ? _baseValue[index] : 0f;
		}
	}

	/// <summary>
	/// Builds _hit_Params and _baseValue from the attribute list.
	/// </summary>
	public virtual void Init()
	{
		_hit_Params = new float[HIT_PARAMS_COUNT];
		_baseValue = _attributeList._equipAttributes[0].HitValues;
		CountEquipParams();
	}

	/// <summary>
	/// Copies the attribute values into the hit parameters, by index.
	/// </summary>
	public void CountEquipParams()
	{
		if (_baseValue == null)
		{
			return;
		}
		for (int i = 0; i < _baseValue.Length && i < _hit_Params.Length; i++)
		{
			_hit_Params[i] = _baseValue[i];
		}
	}

	/// <summary>
	/// Adds this equipment to a character's hit parameters and base defence.
	/// </summary>
	public virtual void AddToTarget(ref float[] target, ref float baseDefence)
	{
	}
}
