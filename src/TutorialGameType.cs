/// <summary>
/// Three tutorial kinds whose implicit underlying values run 0 to 2.
/// </summary>
public enum TutorialGameType
{
	hp,
	revive,
	unlock_skill,
}
