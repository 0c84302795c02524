using UnityEngine;

/// <summary>
/// A button's neighbours for controller navigation (HandControl). A selected link shows its
/// button highlighted.
/// </summary>
public class ButtonLink : MonoBehaviour
{
	public ButtonLink _left;

	public ButtonLink _right;

	public ButtonLink _up;

	public ButtonLink _down;

	public UIButton _button;

	bool _isSelect;

	public bool IsSelect
	{
		get { return _isSelect; }
		set
		{
			_isSelect = value;
			forceSelect(value);
		}
	}

	/// <summary>
	/// Shows or hides the highlight whatever the selection.
	/// </summary>
	public void forceSelect(bool isShow)
	{
		if (_button.controlIsEnabled)
		{
			_button.SetControlState(isShow ? UIButton.CONTROL_STATE.OVER : UIButton.CONTROL_STATE.NORMAL);
		}
	}
}
