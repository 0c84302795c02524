using UnityEngine;

/// <summary>
/// The one-time offer by the player's last purchase. It is made when the player's hard currency
/// falls below _recommendHcPercent of what that purchase gave. Product ids are lower-case SKUs.
/// </summary>
public class IapOneTimeRecommendDataBase : ScriptableObject
{
	public float _recommendHcPercent;

	public IapOneTimeRecommendData[] _dataTable;
}
