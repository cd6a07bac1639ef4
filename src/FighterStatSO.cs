using System;
using UnityEngine;

/// <summary>
/// A fighter stat (health, attack, armour...): its type and the range of its base value at each
/// meta level (the minimum untrained, the maximum fully trained).
/// </summary>
public class FighterStatSO : ScriptableObject
{
    public static readonly string RESOURCES_FOLDER = "FighterStats/";

    [Serializable]
    public class StatLevel
    {
        public float minValue;
        public float maxValue;
    }

    /// <summary>
    /// A stat a fighter class has, with the class multiplier applied to it.
    /// </summary>
    [Serializable]
    public class SerializableFighterStat
    {
        public FighterStatSO stat;
        public float modiferByClass = 1f;
    }

    public StatType statType;
    public Sprite sprite;
    public StatLevel[] levels = new StatLevel[0];

    public static FighterStatSO LoadStat(string _name)
    {
        return Resources.Load<FighterStatSO>(RESOURCES_FOLDER + _name);
    }
}
