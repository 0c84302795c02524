using UnityEngine;

/// <summary>
/// A page indicator: Value from 0 (first page) to 1 (last) places its knob.
/// </summary>
public class SlideBar : MonoBehaviour
{
	public PackedSprite _knob;

	public float _length = 1f;

	float _value;

	public float Value
	{
		get { return _value; }
		set
		{
			_value = Mathf.Clamp01(value);
			_knob.transform.localPosition = new Vector3(_value * _length, 0f, 0f);
		}
	}

	public void show(bool isShow)
	{
		_knob.Hide(!isShow);
	}
}
