using System;

/// <summary>
/// One round of a rounds combat mode: the enemies it brings.
/// </summary>
[Serializable]
public class RoundParameters
{
    public CombatLevelPreset enemiesPreset;
}
