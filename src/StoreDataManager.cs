using UnityEngine;

/// <summary>
/// The store entries, by id. The one list is the English one.
/// </summary>
public class StoreDataManager : MonoBehaviour
{
	static StoreDataManager _instance;

	public StoreDataList _storeDataList;

	bool _isReady;

	public static StoreDataManager Instance
	{
		get { return _instance; }
	}

	public bool IsReady
	{
		get { return _isReady; }
	}

	void Awake()
	{
		_instance = this;
		_isReady = true;
	}

	/// <summary>
	/// Null for an unknown id.
	/// </summary>
	public StoreData GetStoreData(string id)
	{
		foreach (StoreData data in _storeDataList._dataTable)
		{
			if (data._id == id)
			{
				return data;
			}
		}
		return null;
	}

	public StoreDataList GetStoreDataListByLang()
	{
		return _storeDataList;
	}
}
