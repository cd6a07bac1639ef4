using System;
using UnityEngine;

/// <summary>
/// Multi-chest draw weights: for each rarity, the weight of a reward of that rarity at each key
/// index (usedKeys[0] for the first key, ...).
/// </summary>
public class RewardsRarityWeightsSO : ScriptableObject
{
    [Serializable]
    public class RarityAndKeys
    {
        public Rarity rarity;
        public float[] usedKeys = new float[0];
    }

    public RarityAndKeys[] rarities = new RarityAndKeys[0];

    /// <summary>
    /// The weights of _rarity; a rarity that is not listed weighs nothing at every key.
    /// </summary>
    public RarityAndKeys GetRarityAndKeys(Rarity _rarity)
    {
        RarityAndKeys result = Array.Find(this.rarities, x => x.rarity == _rarity);
        if (result == null)
        {
            result = new RarityAndKeys();
            result.rarity = _rarity;
            int keys = 0;
            foreach (RarityAndKeys r in this.rarities)
            {
                keys = Mathf.Max(keys, r.usedKeys.Length);
            }
            result.usedKeys = new float[keys];
        }
        return result;
    }
}
