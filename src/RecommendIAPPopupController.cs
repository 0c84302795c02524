using UnityEngine;

/// <summary>
/// The in-game offer of two packs when currency runs short in combat: each pack with its buy
/// button, a hint (that buying may drop a multiplayer game), and a close button.
/// </summary>
public class RecommendIAPPopupController : MonoBehaviour
{
	static RecommendIAPPopupController _instance;

	public UIPanel _panel;

	public SpriteText _hintText;

	public SpriteText _nameText1;

	public SpriteText _countText1;

	public SpriteText _freeText1;

	public Transform _iconSlot1;

	public UIButton _buyButton1;

	public SpriteText _nameText2;

	public SpriteText _countText2;

	public SpriteText _freeText2;

	public Transform _iconSlot2;

	public UIButton _buyButton2;

	public UIButton _closeButton;

	GameObject _icon1;

	GameObject _icon2;

	public static RecommendIAPPopupController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		foreach (Component part in new Component[] { _hintText, _nameText1, _countText1, _freeText1, _iconSlot1, _buyButton1,
			_nameText2, _countText2, _freeText2, _iconSlot2, _buyButton2, _closeButton })
		{
			part.transform.parent = _panel.transform;
		}
		_closeButton.scriptWithMethodToInvoke = this;
		_closeButton.methodToInvoke = "Hide";
		_panel.Dismiss();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Setup(RecommendIAPItem item1, RecommendIAPItem item2, string hint)
	{
		_hintText.Text = hint;
		_icon1 = SetupItem(item1, _nameText1, _countText1, _freeText1, _iconSlot1, _buyButton1, _icon1);
		_icon2 = SetupItem(item2, _nameText2, _countText2, _freeText2, _iconSlot2, _buyButton2, _icon2);
	}

	/// <summary>
	/// Fills one pack's controls and returns its icon, which replaces the one shown before.
	/// </summary>
	static GameObject SetupItem(RecommendIAPItem item, SpriteText name, SpriteText count, SpriteText free, Transform slot, UIButton button, GameObject oldIcon)
	{
		name.Text = item._displayName;
		count.Text = item._itemCount;
		free.Text = item._freeItemCount;
		item._buttonConfig.ApplyTo(button);
		if (oldIcon != null)
		{
			Destroy(oldIcon);
		}
		if (item._itemIcon != null)
		{
			item._itemIcon.transform.parent = slot;
		}
		return item._itemIcon;
	}

	public void Show()
	{
		_panel.BringIn();
		IntentionManager.Instance.startIapFlow(true);
	}

	public void Hide()
	{
		_panel.Dismiss();
		IntentionManager.Instance.endIapFlow();
		CombatController.Instance.isShowingRecommendedIAPPopUp = false;
	}
}
