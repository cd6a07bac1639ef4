/*
 * Builds the clan war reward chest. Each of three token types gets its base quantity scaled by a
 * multiplier picked from the ranking, then rounded up.
 */
using UnityEngine;

public class OnlineClanWarResultSO : ScriptableObject
{
    public ChestReward.ChestRewardInfo GetReward(int ranking, int reward1, int reward2, int reward3)
    {
        ChestReward.ChestRewardInfo chestRewardReward = new ChestReward.ChestRewardInfo();
        // Wood, silver and gold tokens take reward1, reward2 and reward3 respectively.
        ChestReward.ResourceAndQuantity resource = CreateResourcePrize(ResourceTypes.TOKEN_MULTIPLAYER_WOOD, ranking, reward1);
        ChestReward.ResourceAndQuantity resource2 = CreateResourcePrize(ResourceTypes.TOKEN_MULTIPLAYER_SILVER, ranking, reward2);
        ChestReward.ResourceAndQuantity resource3 = CreateResourcePrize(ResourceTypes.TOKEN_MULTIPLAYER_GOLD, ranking, reward3);
        chestRewardReward.TryAddResource(resource);
        chestRewardReward.TryAddResource(resource2);
        chestRewardReward.TryAddResource(resource3);
        return chestRewardReward;
    }

    private ChestReward.ResourceAndQuantity CreateResourcePrize(ResourceTypes type, int ranking, int quantity)
    {
        float multiplierForRank = GetMultiplierForRank(ranking);
        string pathForResource = GetPathForResource(type);
        // Rounding up means a positive base with a positive multiplier yields at least 1; for
        // example, 7 with a multiplier of 0.5 gives ceil(3.5) = 4.
        quantity = Mathf.CeilToInt((float)quantity * multiplierForRank);
        // Types without a path return null, though the quantity is computed first.
        if (string.IsNullOrEmpty(pathForResource))
        {
            return null;
        }
        return new ChestReward.ResourceAndQuantity
        {
            reward = pathForResource,
            rarity = Rarity.R5,
            quantity = quantity
        };
    }

    private float GetMultiplierForRank(int ranking)
    {
        // Rank 1 takes the full amount and rank 3 the draw percentage; rank 2 and any other value
        // take the loss percentage.
        switch (ranking)
        {
            case 1:
                return 1f;
            case 2:
                return ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_LOSS;
            case 3:
                return ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_DRAW;
            default:
                return ClanWarsManager.PERCENTAGE_OF_REWARD_WHEN_LOSS;
        }
    }

    private string GetPathForResource(ResourceTypes type)
    {
        switch (type)
        {
            case ResourceTypes.TOKEN_MULTIPLAYER_WOOD:
                return "Multiplayer Wood Token Reward";
            case ResourceTypes.TOKEN_MULTIPLAYER_SILVER:
                return "Multiplayer Silver Token Reward";
            case ResourceTypes.TOKEN_MULTIPLAYER_GOLD:
                return "Multiplayer Gold Token Reward";
            default:
                return null;
        }
    }
}
