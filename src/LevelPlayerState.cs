/// <summary>
/// Values kept per level in PlayerProfile.LevelUnlocked.
/// </summary>
public enum LevelPlayerState
{
	LEVEL_UNLOCK_NOT_SHOWED,
	LEVEL_UNLOCK_SHOWED,
}
