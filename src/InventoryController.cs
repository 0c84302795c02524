/*
 * Copies the profile's items, sorts them by category and records where each category starts; the
 * list then fills each row from that sorted copy through its fill callback. The JumpTo methods
 * scroll to those starts. Back goes home, or once to level select. The tutorial hint enters and
 * exits one tutorial key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory screen: the player's items by category, with the first row of each of the nine
/// categories (InventoryFilter, -1 when empty) that the filter's JumpTo buttons scroll to.
/// </summary>
public class InventoryController : ShopScreen
{
	public const int CATEGORY_COUNT = 9;

	static InventoryController _instance;

	public UIPageScrollList _list;

	public GameObject _itemPrefab;

	public bool DirectBackToLevelSelect;

	/// <summary>
	/// Filled by SetupList: the index in _items of each category's first item, or -1 when the
	/// category is empty.
	/// </summary>
	int[] _inventoryFilter = new int[CATEGORY_COUNT];

	List<ItemInfo> _items = new List<ItemInfo>();

	public static InventoryController Instance
	{
		get { return _instance; }
	}

	public int[] InventoryFilter
	{
		get { return _inventoryFilter; }
	}

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
	}

	/// <summary>
	/// 0 one-handed and 1 two-handed weapons, 2-6 the armour slots (helm to leg), 7 elements,
	/// 8 potions.
	/// </summary>
	static int Category(ItemInfo info)
	{
		ItemData data = GameManager.Instance.ItemDatabase[info._itemId];
		switch (ItemData.GetItemType(data))
		{
			case ItemData.ItemType.Weapon:
				return ((WeaponData)data)._isDoubleHand ? 1 : 0;
			case ItemData.ItemType.Armor:
				return 2 + (int)((ArmorData)data)._equipType;
			case ItemData.ItemType.Element:
				return 7;
		}
		// HpPotion, RagePotion and any other row type all land here.
		return 8;
	}

	public void SetupList()
	{
		_items = new List<ItemInfo>(GameManager.Instance.PlayerProfile.PlayerInventory.Items);
		// The start indexes below refer to this sorted order, so the sort comes first. Example:
		// categories 7, 0, 2, 0 sort to 0, 0, 2, 7, giving starts 0, -1, 2, -1, -1, -1, -1, 3, -1.
		_items.Sort((a, b) => Category(a).CompareTo(Category(b)));
		for (int c = 0; c < CATEGORY_COUNT; c++)
		{
			_inventoryFilter[c] = _items.FindIndex(i => Category(i) == c);
		}
		_list.Init(_items.Count, _itemPrefab);
		// The callback is set before the refresh, which fills the rows from _items by index.
		_list.EventFillData = FillRow;
		_list.RefreshListItems();
	}

	void FillRow(IUIListObject row, int index)
	{
		ItemInfo info = _items[index];
		((UIButton)row).Text = LanguageTextManager.GetString(info._itemId) + " x" + info._count + (info._isNew ? " " + LanguageTextManager.GetString("IDS_NEW") : string.Empty);
	}

	public void ResetNewInfo()
	{
		foreach (ItemInfo info in GameManager.Instance.PlayerProfile.PlayerInventory.Items)
		{
			// Copying the list copied only references, so _items holds these same objects and the
			// NEW tag is gone on the next fill.
			info._isNew = false;
		}
	}

	void JumpTo(int category)
	{
		// An empty category (-1) leaves the scroll where it is; the filter closes either way.
		if (_inventoryFilter[category] >= 0)
		{
			_list.ScrollToItemIndex(_inventoryFilter[category], 0f);
		}
		InventoryFilterController.Instance.HideFilter();
	}

	public void JumpToSingleWeapon() { JumpTo(0); }

	public void JumpToDoubleWeapon() { JumpTo(1); }

	public void JumpToHead() { JumpTo(2); }

	public void JumpToShoulder() { JumpTo(3); }

	public void JumpToBreast() { JumpTo(4); }

	public void JumpToArm() { JumpTo(5); }

	public void JumpToLeg() { JumpTo(6); }

	public void JumpToElement() { JumpTo(7); }

	public void JumpToDrug() { JumpTo(8); }

	public void BackButtonTapped()
	{
		if (DirectBackToLevelSelect)
		{
			// Clearing the flag limits the return to level select to one time.
			DirectBackToLevelSelect = false;
			HomeUIController.Instance.GoToLevelSelect();
		}
		else
		{
			HomeUIController.Instance.GoToHome();
		}
	}

	/// <summary>
	/// The screens' tutorial: one hint over the inventory; its OK ends the tutorial.
	/// </summary>
	public void EnterTutorialUpgrade()
	{
		TutorialManager.Instance.EnterTutorialUI("show_upgrade_success_80");
		PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_TUTORIAL_INVENTORY"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "OnTutorialOk");
	}

	void OnTutorialOk()
	{
		PopupManager.Instance.Close();
		// This key matches the one EnterTutorialUpgrade entered.
		TutorialManager.Instance.ExitTutorialUI("show_upgrade_success_80");
		HomeUIController.Instance.FinishTutorial();
	}

	public void TutorialLockScroll()
	{
		// With the collider off, the list takes no touches and cannot scroll.
		_list.collider.enabled = false;
	}

	public void TutorialUnlockScroll()
	{
		_list.collider.enabled = true;
	}
}
