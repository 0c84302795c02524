using UnityEngine;

/// <summary>
/// The body of IAPPackDetailController and ItemPackDetailController: a pack's detail over the
/// store, each with its own instance; a back press closes it.
/// </summary>
public class PackDetailController<T> : MonoBehaviour where T : PackDetailController<T>
{
	static T _instance;

	public UIPanel _panel;

	public static T Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = (T)this;
		_panel.Dismiss();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void CloseIAPPackDetail()
	{
		ClosePackDetail();
		HomeUIController.Instance.isShowingIAPPackDetails = false;
	}

	public void ClosePackDetail()
	{
		_panel.Dismiss();
	}
}
