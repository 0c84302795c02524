using System.Collections;
using UnityEngine;

/// <summary>
/// Gifts waiting for the player, handed out at home (HomeUIController.CheckGift). They come
/// from outside the game; none arrive here unless something adds them to GiftDataList.
/// </summary>
public class GiftManager : MonoBehaviour
{
	static GiftManager _instance;

	ArrayList _giftDataList = new ArrayList();

	public static GiftManager Instance
	{
		get { return _instance; }
	}

	public ArrayList GiftDataList
	{
		get { return _giftDataList; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void ClearData()
	{
		_giftDataList.Clear();
	}
}
