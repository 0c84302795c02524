using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the offers go by: the player's in-app purchases, kept in the profile by
/// PlayerProfile.BuyIAP.
/// </summary>
public class IAPRecommendManager : MonoBehaviour
{
	/// <summary>
	/// _isValid once anything was bought; then the last product and the dearest (by its US price;
	/// the earlier of two at one price).
	/// </summary>
	public class PurchaseData
	{
		public bool _isValid;

		public string _lastIapID;

		public string _mostExpensiveIapID;
	}

	static IAPRecommendManager _instance;

	public static IAPRecommendManager Instance
	{
		get { return _instance; }
	}

	public PurchaseData IapPurchaseData
	{
		get
		{
			List<string> bought = GameManager.Instance.PlayerProfile.IapBought;
			PurchaseData data = new PurchaseData();
			data._isValid = bought.Count > 0;
			int highest = -1;
			foreach (string id in bought)
			{
				int dollar = IAPManager.Instance.getIapDollar(id);
				if (dollar > highest)
				{
					highest = dollar;
					data._mostExpensiveIapID = id;
				}
				data._lastIapID = id;
			}
			return data;
		}
	}

	void Awake()
	{
		_instance = this;
	}
}
