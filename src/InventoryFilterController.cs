/*
 * Builds and toggles a panel of inventory category filter buttons. Start makes one button per
 * category from a prefab, lays them out in columns of six, wires each one to a named method on the
 * inventory controller, then hides the panel. The toggle button calls FilterButtonTaped, which
 * switches between ShowFilter and HideFilter using _isFilterShowing. ShowFilter first enables or
 * disables each button from the inventory's filter array.
 */
using UnityEngine;

public class InventoryFilterController : MonoBehaviour {

	private static InventoryFilterController _instance = null;
	public static InventoryFilterController Instance
	{
		get
		{
			// Both checks use Unity's object null test, so a destroyed instance triggers a fresh
			// scene search.
			if (_instance == null || !_instance) {
				_instance = FindObjectOfType(typeof(InventoryFilterController))as InventoryFilterController;
			}
			return _instance;
		}
	}

	public UIPanelBase _filterPanel;
	public UIButton[] _filterButtons;
	public UIButton _filterButton;

	public Transform _originPos;
	public GameObject _filterButtonPrefab;

	private bool _isFilterShowing;

	void OnDestroy()
	{
		// Clears the cache so the next Instance access searches the scene again.
		_instance = null;
	}
	// Use this for initialization
	void Start () {
		_filterButton.scriptWithMethodToInvoke = this;
		_filterButton.methodToInvoke = "FilterButtonTaped";
		int buttonCount = InventoryController.CATEGORY_COUNT;
		_filterButtons = new UIButton[buttonCount];
		for (int i = 0; i < buttonCount; ++i) {
			GameObject buttonObject = Instantiate(_filterButtonPrefab) as GameObject;
			UIButton button = buttonObject.GetComponent<UIButton>();
			// If the prefab lacks a UIButton, that index is left null in _filterButtons.
			if(button)
			{
				float spaceX = button.width;
				float spaceY = button.height;
				buttonObject.transform.parent = _filterPanel.transform;
				// For example, i = 7 gives column 1 and row 1, which places the button one width
				// right and one height down.
				int column = i/6;
				int row = i%6;
				buttonObject.transform.localPosition = new Vector3(0 + column*spaceX, -spaceY*row, -1.0F);
				SetupButton(i, button);
				_filterButtons[i] = button;
			}
		}
		HideFilter();
	}

	void Update()
	{
	}

	public void RefreshButtons()
	{
		int[] inventoryFilter = InventoryController.Instance.InventoryFilter;
		int length = inventoryFilter.Length;
		for (int i = 0; i < length; i++) 
		{
			// Filter index i maps to button i, so the filter array must not be longer than
			// CATEGORY_COUNT.
			if (inventoryFilter[i] == -1) 
			{
				_filterButtons[i].controlIsEnabled = false;
				continue;
			}
			_filterButtons[i].controlIsEnabled = true;
		}
	}

	private void SetupButton(int index, UIButton button)
	{
		button.scriptWithMethodToInvoke = InventoryController.Instance;
		FilterItemController filterItem = button.gameObject.GetComponent<FilterItemController>();
		string funcName = string.Empty; 
		// Any index past 8 keeps an empty method name and unchanged text.
		switch (index) {
		case 0:
			filterItem.SetText("IDS_FILTER_SINGLE");
			funcName = "JumpToSingleWeapon";
			break;
		case 1:
			filterItem.SetText("IDS_FILTER_HEAVY");
			funcName = "JumpToDoubleWeapon";
			break;
		case 2:
			filterItem.SetText("IDS_FILTER_HELM");
			funcName = "JumpToHead";
			break;
		case 3:
			filterItem.SetText("IDS_FILTER_SHOULDER");
			funcName = "JumpToShoulder";
			break;
		case 4:
			filterItem.SetText("IDS_FILTER_CHEST");
			funcName = "JumpToBreast";
			break;
		case 5:
			filterItem.SetText("IDS_FILTER_ARMS");
			funcName = "JumpToArm";
			break;
		case 6:
			filterItem.SetText("IDS_FILTER_LEGS");
			funcName = "JumpToLeg";
			break;
		case 7:
			filterItem.SetText("IDS_FILTER_ELEMENT");
			funcName = "JumpToElement";
			break;
		case 8:
			filterItem.SetText("IDS_FILTER_POTIONS");
			funcName = "JumpToDrug";
			break;
		default:
			break;
		}
		button.methodToInvoke = funcName;
	}

	public void FilterButtonTaped()
	{
		// Taps are ignored while IsTapJoyOpen is true.
		if(PluginManager.Instance.IsTapJoyOpen()) 
		{
			return;
		}
		
		// TutorialとタップできないUIとして管理して処理するように
		if(TutorialManager.Instance.IsTutorialUI) 
		{
			return;
		}
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
		
		if(_isFilterShowing)
		{
			HideFilter();
		} else {
			ShowFilter();
		}
	}


	public void ShowFilter()
	{
		// Refreshing first means the enabled states match the current inventory when the panel
		// appears.
		RefreshButtons();
		_isFilterShowing = true;
		_filterPanel.BringIn();
	}

	public void HideFilter()
	{
		_isFilterShowing = false;
		_filterPanel.Dismiss();
	}
}
