/*
 * Serializable item data adding a flag, a minimum attack and three attribute slots.
 */
using System;

[Serializable]
public class WeaponData : ItemData
{
	public bool _isDoubleHand;

	public int _basicAttMin;

	public string _attrId1;

	public string _attrId2;

	public string _attrId3;

	public int _attrMin1;

	public int _attrMin2;

	public int _attrMin3;
}
