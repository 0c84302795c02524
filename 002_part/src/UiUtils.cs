public class UiUtils
{
	/// <summary>
	/// What a store entry costs to buy.
	/// </summary>
	public static Cost GetStoreItemBuyCost(StoreData data)
	{
		return data.BuyCost;
	}

	/// <summary>
	/// The attributes an item brings, as PvPManager works them out.
	/// </summary>
	public static EquipAttList GetAttList(ItemData data)
	{
		return PvPManager.Instance.GetAttList(data);
	}
}
