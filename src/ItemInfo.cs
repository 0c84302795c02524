/// <summary>
/// One entry of the player's inventory: the item, how many, and for equipment the attribute
/// values it rolled.
/// </summary>
public class ItemInfo
{
	public int _uid;

	public string _itemId;

	public int _count;

	public float[] _params;

	public int _from;

	public bool _isNew = true;

	/// <summary>
	/// The sum of its attribute values.
	/// </summary>
	public int Score
	{
		get
		{
			float score = 0f;
			if (_params != null)
			{
				foreach (float value in _params)
				{
					score += value;
				}
			}
			return (int)score;
		}
	}
}
