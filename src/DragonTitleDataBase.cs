using UnityEngine;

/// <summary>
/// Title rows asset.
/// </summary>
public class DragonTitleDataBase : ScriptableObject
{
	public DragonTitleData[] _dataTable;
}
