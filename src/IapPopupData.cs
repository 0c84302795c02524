using System;

/// <summary>
/// One row of the in-game offer: a player whose dearest purchase was _mostConsumeIapId is offered
/// _recommendIapId.
/// </summary>
[Serializable]
public class IapPopupData
{
	public string _mostConsumeIapId;

	public string _recommendIapId;
}
