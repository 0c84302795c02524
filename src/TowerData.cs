/// <summary>
/// A tower as GameManager derives it from the level table.
/// </summary>
public class TowerData
{
	public string _towerId;

	public bool _isDungeon;
}
