using UnityEngine;

/// <summary>
/// A button of the inventory filter: its label from the text table.
/// </summary>
public class FilterItemController : MonoBehaviour
{
	public void SetText(string id)
	{
		GetComponent<UIButton>().Text = LanguageTextManager.GetString(id);
	}
}
