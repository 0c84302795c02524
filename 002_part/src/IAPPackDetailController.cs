using UnityEngine;

/// <summary>
/// The detail of an in-app pack over the store; a back press closes it.
/// </summary>
public class IAPPackDetailController : MonoBehaviour
{
	static IAPPackDetailController _instance;

	public UIPanel _panel;

	public static IAPPackDetailController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_panel.Dismiss();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void CloseIAPPackDetail()
	{
		_panel.Dismiss();
		HomeUIController.Instance.isShowingIAPPackDetails = false;
	}
}
