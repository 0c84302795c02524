/// <summary>
/// Categories for Logger. Each has its own flag there; only Normal prints by default.
/// </summary>
public enum LOG_TYPE
{
	Normal,
	CombatController,
	EnemyManager,
	EnemyDataManager,
	LevelManager,
	MapManager,
	AllInput,
	GameManager,
	NetworkDebug,
	Flurry,
	Tapjoy,
	MobileAppTracking,
	StoreData,
	GiftData,
	PushData,
	IAPPurchasedData,
	AirPlay,
	AdColony,
	PvP,
}
