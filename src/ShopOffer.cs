/*
 * Serializable record of one shop offer: its chest reward, expiry date, in-app id and expired
 * flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopOffer
{
       public ChestReward.ChestRewardInfo chestReward = new ChestReward.ChestRewardInfo();

       public DateTime expiredDate;
       public string inAppId;
       public bool isExpired;
}
