using System;

/// <summary>
/// Endless-mode data of the current level (CurrentLvlData).
/// </summary>
[Serializable]
public class EndlessData
{
}
