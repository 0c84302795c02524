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

	/// <summary>
	/// The name of the list button the last touch was released on.
	/// </summary>
	public static string TappedListButton;

	/// <summary>
	/// A copy of the template under the parent, named after the entry it stands for, with its text,
	/// enabled as given; a tap invokes the method on the script, which finds the copy's name in
	/// TappedListButton.
	/// </summary>
	public static UIButton ListButton(GameObject template, Transform parent, string name, string text, bool enabled, MonoBehaviour script, string method)
	{
		GameObject go = (GameObject)Object.Instantiate(template);
		go.name = name;
		go.transform.parent = parent;
		UIButton button = go.GetComponent<UIButton>();
		button.Text = text;
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method;
		button.controlIsEnabled = enabled;
		button.AddInputDelegate(OnListButtonInput);
		return button;
	}

	static void OnListButtonInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			TappedListButton = ptr.targetObj.gameObject.name;
		}
	}
}
