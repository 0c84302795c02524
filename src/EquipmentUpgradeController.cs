using UnityEngine;

/// <summary>
/// The equipment upgrade screen; its upgrade button is off during the screens' tutorial.
/// </summary>
public class EquipmentUpgradeController : MonoBehaviour
{
	static EquipmentUpgradeController _instance;

	public UIButton _upgradeButton;

	public static EquipmentUpgradeController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_upgradeButton.Text = LanguageTextManager.GetString("IDS_UPGRADE");
	}

	public void TutorialDisableButton()
	{
		_upgradeButton.controlIsEnabled = false;
	}

	public void TutorialEnableButton()
	{
		_upgradeButton.controlIsEnabled = true;
	}
}
