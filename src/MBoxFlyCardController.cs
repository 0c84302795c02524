using System.Collections;
using UnityEngine;

/// <summary>
/// A reward card of the mystery box: its icon and amount, flying to its slot. Equipment cards
/// open the item's detail on a tap.
/// </summary>
public class MBoxFlyCardController : MonoBehaviour
{
	public SpriteText _amount;

	public Transform _icon;

	public UIButton _detailButton;

	public StoreData Data;

	public Transform Target;

	void Awake()
	{
		_detailButton.scriptWithMethodToInvoke = this;
		_detailButton.methodToInvoke = "OnDetailTapped";
	}

	/// <summary>
	/// "x3" for items; a currency amount alone.
	/// </summary>
	public void setAmount(int amount, bool isCurrency)
	{
		_amount.Text = isCurrency ? StringUtils.GetSplitNumberString(amount) : "x" + amount;
	}

	public void setDetialShow(bool isShow)
	{
		_detailButton.gameObject.SetActive(isShow);
	}

	public void setIcon(GameObject icon, GameObject mask, Color maskColor)
	{
		icon.transform.parent = _icon;
		icon.transform.localPosition = Vector3.zero;
		if (mask != null)
		{
			mask.transform.parent = icon.transform;
			mask.GetComponent<PackedSprite>().Color = maskColor;
		}
	}

	public void fly(float time)
	{
		StartCoroutine(Fly(time));
	}

	IEnumerator Fly(float time)
	{
		Vector3 from = transform.position;
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(from, Target.position, t / time);
			yield return null;
		}
		transform.position = Target.position;
	}

	void OnDetailTapped()
	{
		MBoxUIController.Instance.onClickTipItem(Data);
	}
}
