using System;

/// <summary>
/// One row of the one-time offer: a player whose last purchase was _lastIapId is offered
/// _recommendIapId.
/// </summary>
[Serializable]
public class IapOneTimeRecommendData
{
	public string _lastIapId;

	public string _recommendIapId;
}
