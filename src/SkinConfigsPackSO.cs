using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pack of complete looks (premium skins) for generated fighters; each look is made for one
/// visual model, or for any when its model name is empty.
/// </summary>
public class SkinConfigsPackSO : ScriptableObject
{
    [Serializable]
    public class PackEntry
    {
        public string visualPrefab;
        public SkinConfigScriptableObject skinConfig;
    }

    public PackEntry[] entries = new PackEntry[0];

    /// <summary>
    /// One of the looks that fit the visual model, at random; null when none fits.
    /// </summary>
    public SkinConfigScriptableObject PickRandomSkinConfigForFighter(string _visualPrefab)
    {
        List<SkinConfigScriptableObject> candidates = new List<SkinConfigScriptableObject>();
        foreach (PackEntry entry in this.entries)
        {
            if (entry.skinConfig != null && (string.IsNullOrEmpty(entry.visualPrefab) || entry.visualPrefab == _visualPrefab))
            {
                candidates.Add(entry.skinConfig);
            }
        }
        if (candidates.Count == 0)
        {
            return null;
        }
        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }
}
