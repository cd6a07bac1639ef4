using UnityEngine;

/// <summary>
/// Holds a fighter's stats on a prefab (the class's stats template or an instantiated fighter).
/// </summary>
public class FighterStatsMonobehaviourWrapper : MonoBehaviour
{
    public FighterStats fighterStats;
}
