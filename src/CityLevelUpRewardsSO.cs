using System;
using UnityEngine;

/// <summary>
/// What each city level gives when it is reached.
/// </summary>
public class CityLevelUpRewardsSO : ScriptableObject
{
    [Serializable]
    public class Level
    {
        public FENLAREXResourcesCollection[] rewards;
    }

    public Level[] levels;
}
