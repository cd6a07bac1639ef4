using UnityEngine;

/// <summary>
/// Base of the combat modes a match or a season event can use (a single random combat, a series
/// of rounds...), each an asset of its own.
/// </summary>
public abstract class CombatModeSO : ScriptableObject
{
}
