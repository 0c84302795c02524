using UnityEngine;

/// <summary>
/// The combat's damage over time. No hit starts one, so RemoveAllDot, called as a PvP round
/// ends, has none to remove.
/// </summary>
public class DotManager : MonoBehaviour
{
	static DotManager _instance;

	public static DotManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void RemoveAllDot()
	{
	}
}
