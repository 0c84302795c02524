using UnityEngine;

/// <summary>
/// A row of the mystery box's reel: the entry it shows; the row of the drawn reward is
/// highlighted.
/// </summary>
public class MBoxItemController : MonoBehaviour
{
	public SpriteText _name;

	StoreData _data;

	UIButton Button
	{
		get { return GetComponent<UIButton>(); }
	}

	public void fillData(StoreData data)
	{
		_data = data;
		_name.Text = data._displayName;
	}

	public void freeData()
	{
		_data = null;
		_name.Text = string.Empty;
	}

	public void setSelect(StoreData data)
	{
		if (_data == data)
		{
			Button.SetControlState(UIButton.CONTROL_STATE.OVER);
		}
	}

	public void setNotSelect()
	{
		if (Button.controlIsEnabled)
		{
			Button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}

	/// <summary>
	/// Rows take no touches while the reel rolls.
	/// </summary>
	public void disableButton(bool isDisable)
	{
		Button.controlIsEnabled = !isDisable;
	}
}
