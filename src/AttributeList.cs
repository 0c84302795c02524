/*
 * A serializable container that wraps one array of EquipAttributes entries.
 */
using System;

[Serializable]
public class AttributeList
{
	public EquipAttributes[] _equipAttributes;
}
