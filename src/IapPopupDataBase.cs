using UnityEngine;

/// <summary>
/// The in-game offer's second pack by the player's dearest purchase; _defaultRecommendIapId when
/// no row matches. Product ids are lower-case SKUs.
/// </summary>
public class IapPopupDataBase : ScriptableObject
{
	public string _defaultRecommendIapId;

	public IapPopupData[] _dataTable;
}
