using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Loot table entry that carries a RewardCollection; its rarity is the reward's rarity.
/// </summary>
public class RewardCollectionMonobehavior : AbstractLootItem
{
    public RewardCollection reward;
    /// <summary>
    /// Record how much the chances were reduced per reward collections. Each of the chests the keys are chest paths" 
    /// the key part of the key-pair recorded is a a string combining the serialized rewardSO scriptable objects and the chance reduction they got in that path
    /// ie: RewardSO, reductionMultipliter, Token_Mutliplayer_10
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> reductionRegistry = new Dictionary<string, Dictionary<string, int>>();

	public void ApplyReward(string _context)
    {
        reward.ApplyReward(_context);
    }

    public override Rarity GetRarity()
    {
        return reward.rarity;
    }
}
