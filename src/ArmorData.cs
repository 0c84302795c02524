using System;

/// <summary>
/// An armour piece and the slot it goes in.
/// </summary>
[Serializable]
public class ArmorData : ItemData
{
	public EW_EQUIP_TYPE _equipType;

	public int _basicDefMin;

	public string _attrId1;

	public string _attrId2;

	public string _attrId3;

	public int _attrMin1;

	public int _attrMin2;

	public int _attrMin3;
}
