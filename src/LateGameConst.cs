using UnityEngine;

/// <summary>
/// Settings asset (Resources/LateGameConst.json) that can change without a new build: prices,
/// limits, store and IAP ids, and the server addresses, which all point at this machine.
/// </summary>
public class LateGameConst : ScriptableObject
{
	public string[] PHOTON_SERVER_ADDRESS;
	public string[] PHOTON_SERVER_ADDRESS_PVP;
	public string[] PHOTON_SERVER_NAME_IDS;
	public string PVPServerAddrLive;
	public string PVPServerAddrStage;

	public int MAX_ROOM_LIST;
	public bool IsMaxRoomListLimited;
	public float LOBBY_REFEASH_INTERVAL;
	public int GET_RANDOM_ROOMS_COUNT;
	public int MAX_GUEST_NAME_COUNT;
	public bool IsTransferDataInLoading;
	public int PVPMessageShowTime;

	public int AttackBuffPrice;
	public int AttackBuffEffect;
	public int DefendBuffPrice;
	public int DefendBuffEffect;

	public int InventorySize;
	public int InventoryYellowLine;

	public int MBoxOpenCost;
	public int MBoxOpenAllCost;
	public int MBoxHalfMaxTime;

	public int hpPotionRecommendLine;
	public string hpRecommendStoreId;
	public int ragePotionRecommendLine;
	public string rageRecommendStoreId;
	public bool isGangnamPopupOn;

	public string RecommendIAPHcId;
	public string RecommendIAPHcId_2;
	public string RecommnedIAPScId;
	public string RecommnedIAPScId_2;
}
