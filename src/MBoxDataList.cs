/*
 * ScriptableObject asset holding an MBoxData list and _tipItems strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class MBoxDataList : ScriptableObject
{
	public List<MBoxData> _list;

	public string[] _tipItems;
}
