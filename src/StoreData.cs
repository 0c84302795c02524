using System;
using UnityEngine;

/// <summary>
/// A store entry: the items it sells and their price, or, for an in-app purchase, the currency
/// pack and its sale. Sale times are "year,month,day,hour,minute,second" in Pacific time, or "0".
/// </summary>
[Serializable]
public class StoreData
{
	[Serializable]
	public class StoreItem
	{
		public string ItemID;

		public int Count;
	}

	public string _id;

	public string _displayName;

	public StoreItem[] _items;

	public int _hcCost;

	public int _scCost;

	public bool _isIap;

	public IAPCost _iapCost;

	public IAPCost _saleOffIapCost;

	public float _saleOff;

	public string _saleStartTime = "0";

	public string _saleEndTime = "0";

	public bool _isJustOneTimeRecommendIap;

	public string _storeIcon;

	public string Id
	{
		get { return _id; }
	}

	public StoreItem[] Items
	{
		get { return _items; }
	}

	public Cost BuyCost
	{
		get { return new Cost(_hcCost, _scCost); }
	}

	public IAPCost IapCost
	{
		get { return _iapCost; }
	}

	public IAPCost SaleOffIapCost
	{
		get { return _saleOffIapCost; }
	}

	public GameObject StoreIcon
	{
		get { return Resources.Load(string.IsNullOrEmpty(_storeIcon) ? _id + "_icon" : _storeIcon) as GameObject; }
	}
}
