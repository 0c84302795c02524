using UnityEngine;

/// <summary>
/// The co-op mission summary in the combat scene. Nothing in this build brings it up (a co-op
/// mission ends through CombatController.MissionFinished), so it reports itself not showing and
/// a lost partner routes to the mission result.
/// </summary>
public class MultiSummaryController : MonoBehaviour
{
	static MultiSummaryController _instance;

	bool _isShowing;

	public static MultiSummaryController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public bool IsShowing
	{
		get { return _isShowing; }
	}
}
