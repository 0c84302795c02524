using UnityEngine;

/// <summary>
/// Store entries asset.
/// </summary>
public class StoreDataList : ScriptableObject
{
	public StoreData[] _dataTable;
}
