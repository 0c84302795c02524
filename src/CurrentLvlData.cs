/// <summary>
/// Holds data of the current level
/// </summary>
public class CurrentLvlData
{
    //the current level data
    private LevelData _levelData;
	
	private EndlessData _endlessData;
    //for endless mode
    private int _currentLoopCount;
	
	/// <summary>
	/// A loop count of -1 means no endless loop has started. Clear restores this same empty state.
	/// </summary>
	public CurrentLvlData()
	{
		_levelData = null;
		_endlessData = null;
		_currentLoopCount = -1;
	}
	
	public void Clear()
	{
		_levelData = null;
		_endlessData = null;
		_currentLoopCount = -1;
	}
	
	public LevelData CurrentLevelData
	{
		get
		{
			return _levelData;
		}
		
		set
		{
			_levelData = value;
		}
	}
	
	public EndlessData CurrentEndlessData
	{
		get
		{
			return _endlessData;
		}
		
		set
		{
			_endlessData = value;
		}
	}
	
	public int CurrentLoopCount
	{
		get
		{
			return _currentLoopCount;
		}
		
		set
		{
			_currentLoopCount = value;
		}
	}
}
