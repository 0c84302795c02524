/*
 * Fills the popup's texts from the given store entry, item, attributes and score, then brings in
 * the panel; Hide dismisses it. While the popup is up, the home screen's isShowingCompare is set,
 * if the home UI exists.
 */
using UnityEngine;

/// <summary>
/// The item detail popup: the item's name, score and attributes, over the screen that asked
/// (the mystery box or the PvP prizes); compared with what is worn in that slot when asked.
/// </summary>
public class ItemDetailController : MonoBehaviour
{
	public enum ItemDetailMode
	{
		MODE_MBOX,
		MODE_PVP_RANK,
	}

	static ItemDetailController _instance;

	public UIPanel _panel;

	public SpriteText _name;

	public SpriteText _score;

	public SpriteText _attributes;

	public SpriteText _compare;

	public UIButton _closeButton;

	public static ItemDetailController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		// Parenting the parts under the panel makes BringIn and Dismiss move them together.
		foreach (Component part in new Component[] { _name, _score, _attributes, _compare, _closeButton })
		{
			part.transform.parent = _panel.transform;
		}
		UiUtils.Wire(_closeButton, this, "Hide", "IDS_BUTTON_CLOSE");
		_panel.Dismiss();
	}

	public void ShowDetail(StoreData data, ItemData item, EquipAttList att, int score, ItemDetailMode mode, bool isCompare)
	{
		// The display name is shown as given, not looked up in the language table.
		_name.Text = data._displayName;
		_score.Text = string.Format(LanguageTextManager.GetString("IDS_ITEM_SCORE"), score);
		string attributes = string.Empty;
		for (int i = 0; att != null && i < att._params.Length; i++)
		{
			if (att._params[i] != 0f)
			{
				// Each nonzero value gets one line named by the EW_HIT_PARAMS member at its index.
				// For example, params {0, 5, 0} give a single line for member 1 with " +5". A null
				// att leaves the text empty.
				attributes += (EW_HIT_PARAMS)i + " +" + att._params[i] + "\n";
			}
		}
		_attributes.Text = attributes.TrimEnd('\n');
		_compare.Text = string.Empty;
		if (isCompare)
		{
			int perfection, atk;
			GameManager.Instance.PlayerProfile.getEquippedItemScore(out perfection, out atk);
			// Weapons are compared with the equipped attack score; all other items are compared
			// with the equipped perfection score.
			_compare.Text = string.Format(LanguageTextManager.GetString("IDS_ITEM_EQUIPPED_SCORE"), ItemData.GetItemType(item) == ItemData.ItemType.Weapon ? atk : perfection);
		}
		_panel.BringIn();
		if (HomeUIController.Instance != null)
		{
			HomeUIController.Instance.isShowingCompare = true;
		}
	}

	public void Hide()
	{
		_panel.Dismiss();
		if (HomeUIController.Instance != null)
		{
			HomeUIController.Instance.isShowingCompare = false;
		}
	}
}
