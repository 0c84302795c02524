using UnityEngine;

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

	/// <summary>
	/// Labels a control from the text table and has a tap invoke the method on the script.
	/// </summary>
	public static void Wire(AutoSpriteControlBase button, MonoBehaviour script, string method, string textId)
	{
		button.Text = LanguageTextManager.GetString(textId);
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
	}
}
