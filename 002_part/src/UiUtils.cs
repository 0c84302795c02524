public class UiUtils
{
	/// <summary>
	/// What a store entry costs to buy.
	/// </summary>
	public static Cost GetStoreItemBuyCost(StoreData data)
	{
		return data.BuyCost;
	}
}
