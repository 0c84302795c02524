using System;

/// <summary>
/// What a store entry gives for real money, or as a pack: its store SKU and the currency in it.
/// </summary>
[Serializable]
public class IAPCost
{
	public string IapId;

	public int _hcCount;

	public int _scCount;

	public int _bonusAdd;
}
