/*
 * Asset holding only a list of season-end chest rewards.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineSeasonEndSO : ScriptableObject
{
    public List<ChestReward.ChestRewardInfo> rewards = new List<ChestReward.ChestRewardInfo>();
}
