/*
 * Moves a highlight across a grid of linked buttons for controller-style input: the four move
 * methods step to a neighbour link, and onClick fires the selected button's handler. A move
 * happens only when the neighbour exists, is visible and is enabled; otherwise the selection stays
 * put.
 */
using UnityEngine;

public class HandControl : MonoBehaviour {
	
	public ButtonLink _defualtButton;
	
	private ButtonLink _selectButton;
	public ButtonLink SelectedButton { get { return _selectButton; } }
	// Use this for initialization
	void Awake () {
		// Awake copies the default, and Start highlights it once other objects have run Awake.
		_selectButton = _defualtButton;
	}
	
	void Start () {
		if(_selectButton != null)
			_selectButton.IsSelect = true;
	}
	
	public void setDefaultButton(ButtonLink button)
	{
		// Both are cleared because, after moves, the selection can differ from the old default.
		if(_defualtButton)
			_defualtButton.IsSelect = false;
		if(_selectButton)
			_selectButton.IsSelect = false;
		_defualtButton = button;
		_selectButton = _defualtButton;
		
		if(_selectButton != null)
		{
			_selectButton.IsSelect = false;
			_selectButton.IsSelect = true;
		}
	}
	
	public void onMoveH(bool isLeft)
	{
		if(_selectButton == null)
			return;
		
		if(isLeft)
		{
			if(_selectButton._left != null &&
				!_selectButton._left._button.IsHidden() &&
				_selectButton._left._button.controlIsEnabled)
			{
				_selectButton.IsSelect = false;
				_selectButton = _selectButton._left;
				_selectButton.IsSelect = true;
			}
		}
		else
		{
			if(_selectButton._right != null &&
				!_selectButton._right._button.IsHidden() &&
				_selectButton._right._button.controlIsEnabled)
			{
				_selectButton.IsSelect = false;
				_selectButton = _selectButton._right;
				_selectButton.IsSelect = true;
			}
		}
	}
	
	public void onMoveV(bool isUp)
	{
		if(_selectButton == null)
			return;
		
		if(isUp)
		{
			if(_selectButton._up != null &&
				!_selectButton._up._button.IsHidden() &&
				_selectButton._up._button.controlIsEnabled)
			{
				_selectButton.IsSelect = false;
				_selectButton = _selectButton._up;
				_selectButton.IsSelect = true;
			}
		}
		else
		{
			if(_selectButton._down != null &&
				!_selectButton._down._button.IsHidden() &&
				_selectButton._down._button.controlIsEnabled)
			{
                _selectButton.IsSelect = false;
                _selectButton = _selectButton._down;
                _selectButton.IsSelect = true;
			}
		}
	}
	
	public void onClick()
	{
		if(_selectButton != null && 
			!_selectButton._button.IsHidden() &&
			_selectButton._button.controlIsEnabled)
		{
			// Calls the button's configured method by name on its target script, with no delay.
			_selectButton._button.scriptWithMethodToInvoke.Invoke(_selectButton._button.methodToInvoke, 0f);
		}
	}
	
	void Update () {
		
	}
	
	public void showSelect(bool isShow)
	{
		if(_selectButton != null)
		{	
            Logger.log(LOG_TYPE.AirPlay, "showslct " + _selectButton.gameObject.name + " isshow " + isShow);
            // Forces the highlight on or off without changing which button is selected.
            _selectButton.forceSelect(isShow);
		}
	}
	
	
}
