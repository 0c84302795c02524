/*
 * Serializable per-level recommendations, held in a ScriptableObject table: a weapon and five
 * armor pieces with target scores, plus a skill upgrade id and index.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelRecommendData
{
	public string _levelId;
	public string _recommendWeaponId;
	public int _weaponScore;
	public string _recommendArmorArm;
	public string _recommendArmorBreast;
	public string _recommendArmorLeg;
	public string _recommendArmorShoulder;
	public string _recommendArmorHead;
	public int _armorScore;
	public string _recommendSkillUpgradeId;
	public int _skillIndex;
}

public class LevelRecommendDataBase : ScriptableObject {

	public LevelRecommendData[] _dataTable;
}
