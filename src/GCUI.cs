using UnityEngine;

/// <summary>
/// Loads the display names of player ids from the sign-in service and writes them into the rank
/// rows, one id a row from the top of the page. The sign-in service knows only the local player's
/// name, so any other id is shown as it is. A load ends on the next frame; IsFinishLoading tells.
/// </summary>
public class GCUI : MonoBehaviour
{
	string[] _gcIds = new string[0];

	bool _isLoading;

	/// <summary>
	/// The ids to load; null entries leave their row as it is.
	/// </summary>
	public string[] GCIds
	{
		get { return _gcIds; }
		set { _gcIds = value ?? new string[0]; }
	}

	public bool IsFinishLoading
	{
		get { return !_isLoading; }
	}

	public void load()
	{
		_isLoading = true;
	}

	void Update()
	{
		if (!_isLoading)
		{
			return;
		}
		_isLoading = false;

		PvPRankItemController[] rows = getRows();
		for (int i = 0; i < rows.Length && i < _gcIds.Length; i++)
		{
			if (!string.IsNullOrEmpty(_gcIds[i]) && rows[i].gameObject.activeSelf)
			{
				rows[i]._failText.Text = getDisplayName(_gcIds[i]);
			}
		}
	}

	/// <summary>
	/// The rows of the rank screen in their order, when this is the rank screen's loader; none
	/// otherwise (the lobby loads only the player's own name).
	/// </summary>
	PvPRankItemController[] getRows()
	{
		PvPRankController rank = PvPRankController.Instance;
		if (rank == null || rank._gcUI != this)
		{
			return new PvPRankItemController[0];
		}

		Transform anchor = rank._rankAnchor;
		PvPRankItemController[] rows = new PvPRankItemController[anchor.childCount];
		int count = 0;
		for (int i = 0; i < anchor.childCount; i++)
		{
			PvPRankItemController row = anchor.GetChild(i).GetComponent<PvPRankItemController>();
			if (row != null)
			{
				rows[count++] = row;
			}
		}
		System.Array.Resize(ref rows, count);
		return rows;
	}

	static string getDisplayName(string id)
	{
		string name = ASocial.PlayGameServices.GetDisplayName();
		if (id == ASocial.PlayGameServices.GetPlayerID() && !string.IsNullOrEmpty(name))
		{
			return name;
		}
		return id;
	}
}
