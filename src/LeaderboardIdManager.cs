using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sign-in service's ids of the game's leaderboards, by the names the game gives them.
/// </summary>
public class LeaderboardIdManager : MonoBehaviour
{
	static LeaderboardIdManager _instance;

	static readonly Dictionary<string, string> _ids = new Dictionary<string, string>
	{
		{ "EW2_PVP_KILL", "leaderboard_pvp_kill" },
	};

	public static LeaderboardIdManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Null for a name with no leaderboard.
	/// </summary>
	public string GetLeaderboardGameCenterId(string name)
	{
		string id;
		return _ids.TryGetValue(name, out id) ? id : null;
	}
}
