using System;
using UnityEngine;

/// <summary>
/// Service spawned with the game's services; its data travels with an ongoing match
/// (GameSparksManager.UpdateCombatSimulationData).
/// </summary>
public class CombatSimulator : MonoBehaviour
{
    /// <summary>
    /// Combat data stored with an ongoing match, sent as JSON.
    /// </summary>
    [Serializable]
    public class CombatSimulatorData
    {
    }
}
