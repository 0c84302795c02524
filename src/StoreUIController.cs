using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store screen: the store's entries with their prices, what the player owns of each, and
/// the worn equipment's values, or in its pack view the in-app packs. A row's tap buys its entry;
/// nothing is sold here during the screens' tutorial.
/// </summary>
public class StoreUIController : ShopScreen
{
	static StoreUIController _instance;

	public UIPageScrollList _list;

	public GameObject _itemPrefab;

	public SpriteText _basicValue;

	public UIPanelBase _filterPanel;

	bool _isShowingCurreny;

	List<StoreData> _entries = new List<StoreData>();

	Dictionary<IUIObject, StoreData> _rowEntries = new Dictionary<IUIObject, StoreData>();

	bool _isTutorial;

	public static StoreUIController Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// The pack view: while set, the list holds the in-app packs that billing sells, each with its
	/// price and sale mark, and a row's tap asks billing for it; cleared, the store's entries again.
	/// Opening and leaving it start and end the funnel's purchase flow.
	/// </summary>
	public bool isShowingCurreny
	{
		get { return _isShowingCurreny; }
		set
		{
			if (value != _isShowingCurreny)
			{
				_isShowingCurreny = value;
				if (value)
				{
					IntentionManager.Instance.startIapFlow(false);
				}
				else
				{
					IntentionManager.Instance.endIapFlow();
				}
				ReSetupStore();
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
	}

	void Start()
	{
		ReSetupStore();
	}

	/// <summary>
	/// Lists the entries sold for currency, or in the pack view the in-app packs.
	/// </summary>
	public void ReSetupStore()
	{
		_entries = new List<StoreData>(StoreDataManager.Instance.GetStoreDataListByLang()._dataTable);
		_entries.RemoveAll(e => _isShowingCurreny ? !e._isIap || !IAPManager.Instance.CheckPriceExist(e.IapCost.IapId) : e._isIap || e._items.Length == 0 || (e._hcCost == 0 && e._scCost == 0));
		_list.Init(_entries.Count, _itemPrefab);
		for (int i = 0; i < _list._visibleCount; i++)
		{
			((UIButton)_list.GetItem(i)).AddInputDelegate(OnRowInput);
		}
		_list.EventFillData = FillRow;
		RefreshBasicValue();
	}

	void FillRow(IUIListObject row, int index)
	{
		StoreData entry = _entries[index];
		if (_isShowingCurreny)
		{
			string id = entry.IapCost.IapId;
			((UIButton)row).Text = entry._displayName + "  " + IAPManager.Instance.GetProductPriceStr(id) + (IAPManager.Instance.IsIapProductOnSale(id) ? "  " + LanguageTextManager.GetString("IDS_SALE") : string.Empty);
		}
		else
		{
			Cost cost = UiUtils.GetStoreItemBuyCost(entry);
			string price = cost.HardCurrency > 0 ? string.Format(LanguageTextManager.GetString("IDS_PRICE_HC"), cost.HardCurrency) : string.Format(LanguageTextManager.GetString("IDS_PRICE_SC"), cost.SoftCurrency);
			int owned = GameManager.Instance.PlayerProfile.PlayerInventory.Items.FindAll(i => i._itemId == entry.Items[0].ItemID).ConvertAll(i => i._count).Sum();
			((UIButton)row).Text = entry._displayName + "  " + price + "  " + string.Format(LanguageTextManager.GetString("IDS_OWNED"), owned);
		}
		((UIButton)row).controlIsEnabled = !_isTutorial;
		_rowEntries[row] = entry;
	}

	void OnRowInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			return;
		}
		if (_isShowingCurreny)
		{
			IAPManager.Instance.BuyProduct(_rowEntries[ptr.targetObj].IapCost.IapId);
		}
		else
		{
			Buy(_rowEntries[ptr.targetObj]);
		}
	}

	/// <summary>
	/// Pays the entry's price and adds its first item, as many as the entry holds, with the values a
	/// bought piece of equipment brings; or tells which currency is short.
	/// </summary>
	void Buy(StoreData entry)
	{
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		Cost cost = UiUtils.GetStoreItemBuyCost(entry);
		if (profile.TryApplyCost(cost, "Buy " + entry._displayName, "DEBIT_IN_APP_PURCHASE", "Buy " + entry._displayName))
		{
			ItemData itemData = GameManager.Instance.ItemDatabase[entry.Items[0].ItemID];
			profile.PlayerInventory.AddItem(itemData, profile.PlayerInventory.CreateItemInfo(), UiUtils.GetAttList(itemData), entry.Items[0].Count);
			RefreshOwnCount();
		}
		else if (cost.HardCurrency > 0)
		{
			PopupManager.Instance.ShowHcNotEnough();
		}
		else
		{
			PopupManager.Instance.ShowScNotEnough();
		}
	}

	/// <summary>
	/// The worn weapon's and armour's scores, and the rows with what the player owns.
	/// </summary>
	public void RefreshBasicValue()
	{
		int perfection, atk;
		GameManager.Instance.PlayerProfile.getEquippedItemScore(out perfection, out atk);
		_basicValue.Text = string.Format(LanguageTextManager.GetString("IDS_BASIC_VALUE"), atk, perfection);
		RefreshOwnCount();
	}

	public void RefreshOwnCount()
	{
		_list.RefreshListItems();
	}

	public void HideFilter()
	{
		_filterPanel.Dismiss();
	}

	public void BackButtonTapped()
	{
		HomeUIController.Instance.GoToHome();
	}

	public void BeginTutorial()
	{
		_isTutorial = true;
		_list.RefreshListItems();
	}

	public void FinishTutorial()
	{
		_isTutorial = false;
		_list.RefreshListItems();
	}

}
