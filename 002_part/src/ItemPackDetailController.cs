using UnityEngine;

/// <summary>
/// The detail of an item pack over the store; a back press closes it (HomeUIController then
/// returns to the store).
/// </summary>
public class ItemPackDetailController : MonoBehaviour
{
	static ItemPackDetailController _instance;

	public UIPanel _panel;

	public static ItemPackDetailController Instance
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

	public void ClosePackDetail()
	{
		_panel.Dismiss();
	}
}
