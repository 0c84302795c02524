using System;

/// <summary>
/// One quest: what it asks (_type with _param or _target), its reward, and the quest that
/// follows it in its chain (_next, empty at the end).
/// </summary>
[Serializable]
public class MissionData
{
	public string _id;

	public string _nameId;

	public string _type;

	public string _param;

	public int _target;

	public int _rewardHc;

	public int _rewardSc;

	public string _next;

	public string Id
	{
		get { return _id; }
	}
}
