/*
 * ScriptableObject array of character levels, each with the XP it requires and the stat points it
 * grants, read through read-only properties.
 */
using System;
using UnityEngine;

[Serializable]
public class Level
{
    public int _requiredXP;
    public int _additionalStatPoints;
	
	public int RequiredXP
	{
		get {return _requiredXP;}	
	}
	
	public int AdditionalStatPoints
	{
		get {return _additionalStatPoints;}	
	}
}

public class LevelTable : ScriptableObject
{	
	public Level[] _table;
	public Level[] Table
	{
		get {return _table;}
	}
}
