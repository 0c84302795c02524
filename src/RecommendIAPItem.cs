using UnityEngine;

/// <summary>
/// One pack of the in-game offer: its name, what it gives, its bonus, its icon and the buy button
/// (labelled with the price).
/// </summary>
public class RecommendIAPItem
{
	public ButtonConfig _buttonConfig;

	public string _displayName;

	public string _itemCount;

	public string _freeItemCount;

	public GameObject _itemIcon;
}
