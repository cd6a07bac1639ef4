/*
 * Serializable data for one spin prize: what it awards, whether it is dead, its rarity, and
 * separate visual and real weights.
 */
using UnityEngine;

[System.Serializable]
public class SpinPrize
{
    public string itemOrLootTable;
    public bool isDead = false;
    public Rarity rarity;
    public float visualWeight;
    public float realWeight;

}
