/*
 * ScriptableObject holding PvP settings: rounds and round time per level, matchmaking step,
 * percent and offset arrays, power recovery time, cap and cost, daily play limits and rewards, and
 * rank-range reward rows.
 */
using UnityEngine;
using System;

[Serializable]
public class PvPData
{
	public string _levelID;
	public int _roundNumber;
	public float _roundTime;
}

[Serializable]
public class PvPRewardData
{
	public int _rankLow;
	public float _rankHight;
	
}

public class PvPDataList : ScriptableObject {	
	
	public PvPData[] _levels;
	
	public int[] _matchStep;
	public float[] _matchPercent;
	public int[] _matchOffset;
	
	public int _powerRecoverTime;
	public int _maxPower;
	public int _powerRecoverCost;
	
	public int _dailyTimes;
	public int _dailyReward;
	
	public int[] _pvpTimes;
	public int[] _pvpTimeRewards;
	
	public PvPRewardData[] _rewardData;
}
