/*
 * Computes a player's hard-coin reward at clan season end. The clan's rank picks a base amount
 * from rewards, and the player's rank inside the clan picks a weight band that scales it down.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineClanSeasonEndSO : ScriptableObject
{
    public List<ChestReward.ChestRewardInfo> rewards = new List<ChestReward.ChestRewardInfo>();

    /// <summary>
    /// Weights for player ranks 1-10, 11-20, 21-30, 31-40 and 41-50, summing to 2.35.
    /// </summary>
    public float[] weights = new float[5]
    {
        1f,
        0.75f,
        0.3f,
        0.2f,
        0.1f
    };

    public ChestReward.ChestRewardInfo GetReward(int _clanPosition, int _playerPositionInClan)
    {
        ChestReward.ChestRewardInfo chestRewardInfo = new ChestReward.ChestRewardInfo();
        chestRewardInfo.hardCoinsContent = GetAmountOfRewardByUser(_clanPosition, _playerPositionInClan);
        return chestRewardInfo;
    }

    /// <summary>
    /// _position is a zero-based index into rewards; an index outside the list throws.
    /// </summary>
    public int GetAmountOfReward(int _position)
    {
        int result = 0;
        result = rewards[_position].hardCoinsContent;
        return result;
    }

    public int GetAmountOfRewardByUser(int _clanposition, int _userPosition)
    {
        float reward = 0f;
        // Clan position is 1-based, so position 1 reads rewards[0]. The base amount is read even
        // with no current clan, in which case the result is 0.
        int amountOfReward = GetAmountOfReward(_clanposition - 1);
        if (Clan.Current != null)
        {
            float playerWeightByPosition = GetPlayerWeightByPosition(_userPosition);
            float weightSum = 0f;
            float[] bandWeights = weights;
            float currentWeight;
            foreach (float weight in bandWeights)
            {
                currentWeight = weight;
                weightSum += currentWeight;
            }
            // The share is the player's weight divided by the weight sum and by 10. For example,
            // base 1000 and player rank 5 give 1 / 2.35 / 10 ≈ 0.0426, so 42.55, rounded up to 43.
            float playerShare = playerWeightByPosition / weightSum / 10f;
            reward = amountOfReward * playerShare;
        }
        return Mathf.CeilToInt(reward);
    }

    public float GetPlayerWeightByPosition(float _userPosition)
    {
        float result = 1f;
        // Ranks outside 1-50, including 0 and negatives, keep the default weight 1.
        if (_userPosition > 0f && _userPosition <= 10f)
        {
            result = weights[0];
        }
        else if (_userPosition > 10f && _userPosition <= 20f)
        {
            result = weights[1];
        }
        else if (_userPosition > 20f && _userPosition <= 30f)
        {
            result = weights[2];
        }
        else if (_userPosition > 30f && _userPosition <= 40f)
        {
            result = weights[3];
        }
        else if (_userPosition > 40f && _userPosition <= 50f)
        {
            result = weights[4];
        }
        return result;
    }
}
