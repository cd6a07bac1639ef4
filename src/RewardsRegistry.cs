using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The rewards of one chest or gift, with what the windows showing it need (chest model, gift
/// message, analytics). Rewards of the same RewardSO are merged. Saved with the game data as
/// SaveableRegistry entries, since the RewardSO references are not serialized.
/// </summary>
[Serializable]
public class RewardsRegistry
{
    public string chestPath;
    public bool isAGift;
    public bool isPayment;
    public string msg;
    public bool sendAnalitycs;
    public string analitycsId;
    public bool isViewed;
    public bool rewardExist;

    [JsonIgnore]
    private List<RewardCollection> rewards = new List<RewardCollection>();

    [JsonProperty]
    private List<SaveableRegistry.SaveableReward> savedRewards = new List<SaveableRegistry.SaveableReward>();

    #region Registering

    /// <summary>
    /// A copy is kept, merged into the collection of the same RewardSO when there is one. Rewards
    /// without a type or quantity are left out.
    /// </summary>
    public void RegisterReward(RewardCollection _reward)
    {
        if (_reward == null || _reward.rewardType == null || _reward.quantity <= 0 || _reward.IsAlreadyClaimed())
        {
            return;
        }
        RewardCollection same = this.rewards.Find(x => x.rewardType == _reward.rewardType && !x.IsAlreadyClaimed());
        if (same != null)
        {
            same.MergeReward(_reward);
            return;
        }
        RewardCollection copy = new RewardCollection(_reward.rewardType);
        copy.quantity = _reward.quantity;
        copy.rarity = _reward.rarity;
        this.rewards.Add(copy);
    }

    /// <summary>
    /// Null entries (gifts that gave nothing) are skipped.
    /// </summary>
    public void RegisterFixedRewardsHelper(RewardCollection[] _rewards)
    {
        if (_rewards == null)
        {
            return;
        }
        for (int i = 0; i < _rewards.Length; i++)
        {
            this.RegisterReward(_rewards[i]);
        }
    }

    public void Merge(RewardsRegistry _other)
    {
        if (_other == null)
        {
            return;
        }
        for (int i = 0; i < _other.rewards.Count; i++)
        {
            this.RegisterReward(_other.rewards[i]);
        }
    }

    public void StoreInPendingRewards()
    {
        GameFSM.gameData.StorePendingReward(this);
    }

    #endregion

    #region Queries

    public bool HasRewards()
    {
        return this.rewards.Exists(x => !x.IsAlreadyClaimed());
    }

    /// <summary>
    /// The rewards still to claim, lowest rarity first, so the best one is shown last.
    /// </summary>
    public List<RewardCollection> GetAllRewardsInOrder()
    {
        List<RewardCollection> result = this.rewards.FindAll(x => !x.IsAlreadyClaimed());
        List<RewardCollection> registered = new List<RewardCollection>(result);
        result.Sort((a, b) =>
        {
            int byRarity = ((int)a.rarity).CompareTo((int)b.rarity);
            return byRarity != 0 ? byRarity : registered.IndexOf(a).CompareTo(registered.IndexOf(b));
        });
        return result;
    }

    /// <summary>
    /// The number of reward collections still to claim; hard coins count only with includeGems.
    /// </summary>
    public int GetTotalNumberOfRewards(bool includeGems = true)
    {
        return this.rewards.FindAll(x => !x.IsAlreadyClaimed() && (includeGems || !IsHardCoin(x))).Count;
    }

    public Dictionary<T, RewardCollection> GetRegisteredRewardIfExist<T>() where T : RewardSO
    {
        Dictionary<T, RewardCollection> result = new Dictionary<T, RewardCollection>();
        foreach (RewardCollection reward in this.rewards)
        {
            T rewardType = reward.rewardType as T;
            if (rewardType != null && !result.ContainsKey(rewardType))
            {
                result.Add(rewardType, reward);
            }
        }
        return result;
    }

    /// <summary>
    /// Takes the hard coins out of the registry and returns how many there were.
    /// </summary>
    public int GetNumberOfHardCoinsAndRemoveFromReward()
    {
        int hardCoins = 0;
        List<RewardCollection> coins = this.rewards.FindAll(x => !x.IsAlreadyClaimed() && IsHardCoin(x));
        for (int i = 0; i < coins.Count; i++)
        {
            hardCoins += coins[i].quantity;
            this.rewards.Remove(coins[i]);
        }
        return hardCoins;
    }

    #endregion

    #region Claiming

    /// <summary>
    /// Applies every reward that can be applied now (all of them with _force, the player claiming
    /// anyway); the others stay to claim (see CheckApplyRewardErrors).
    /// </summary>
    public void TryToClaimAllRewards(string _context, bool _force = false)
    {
        for (int i = 0; i < this.rewards.Count; i++)
        {
            if (string.IsNullOrEmpty(this.rewards[i].CanApplyReward(_force)) && !this.rewards[i].IsAlreadyClaimed())
            {
                this.rewards[i].ApplyReward(_context, this.isPayment);
            }
        }
    }

    /// <summary>
    /// Why rewards still to claim cannot be applied now (for example no room in the armory).
    /// </summary>
    public string[] CheckApplyRewardErrors()
    {
        List<string> errors = new List<string>();
        for (int i = 0; i < this.rewards.Count; i++)
        {
            string error = this.rewards[i].CanApplyReward(false);
            if (!string.IsNullOrEmpty(error) && !errors.Contains(error))
            {
                errors.Add(error);
            }
        }
        return errors.ToArray();
    }

    #endregion

    private static bool IsHardCoin(RewardCollection _reward)
    {
        ResourceReward resource = _reward.rewardType as ResourceReward;
        return resource != null && resource.resourceType == ResourceTypes.HARD_COIN;
    }

    [OnSerializing]
    private void OnSerializing(StreamingContext _context)
    {
        this.savedRewards = SaveableRegistry.SaveRewards(this.rewards);
    }

    [OnDeserialized]
    private void OnDeserialized(StreamingContext _context)
    {
        this.rewards = SaveableRegistry.LoadRewards(this.savedRewards);
    }

    /// <summary>
    /// A registry in saveable form: each reward as its RewardSO type and Resources path, reloaded
    /// by LoadRegistry. Claimed rewards are not kept.
    /// </summary>
    [Serializable]
    public class SaveableRegistry
    {
        [Serializable]
        public class SaveableReward
        {
            public string type;
            public string path;
            public int quantity;
            public Rarity rarity;
        }

        public List<SaveableReward> saveableRewards = new List<SaveableReward>();
        public string chestPath;
        public bool isAGift;
        public bool isPayment;
        public string msg;
        public bool sendAnalitycs;
        public string analitycsId;
        public bool rewardExist;

        public SaveableRegistry()
        {
        }

        public SaveableRegistry(RewardsRegistry _registry)
        {
            if (_registry == null)
            {
                return;
            }
            this.saveableRewards = SaveRewards(_registry.rewards);
            this.chestPath = _registry.chestPath;
            this.isAGift = _registry.isAGift;
            this.isPayment = _registry.isPayment;
            this.msg = _registry.msg;
            this.sendAnalitycs = _registry.sendAnalitycs;
            this.analitycsId = _registry.analitycsId;
            this.rewardExist = _registry.rewardExist;
        }

        public RewardsRegistry LoadRegistry()
        {
            RewardsRegistry registry = new RewardsRegistry();
            registry.rewards = LoadRewards(this.saveableRewards);
            registry.chestPath = this.chestPath;
            registry.isAGift = this.isAGift;
            registry.isPayment = this.isPayment;
            registry.msg = this.msg;
            registry.sendAnalitycs = this.sendAnalitycs;
            registry.analitycsId = this.analitycsId;
            registry.rewardExist = this.rewardExist;
            return registry;
        }

        public static List<SaveableReward> SaveRewards(List<RewardCollection> _rewards)
        {
            List<SaveableReward> result = new List<SaveableReward>();
            foreach (RewardCollection reward in _rewards)
            {
                if (reward.IsAlreadyClaimed() || reward.rewardType == null)
                {
                    continue;
                }
                SaveableReward saved = new SaveableReward();
                saved.type = reward.rewardType.GetType().Name;
                saved.path = reward.rewardType.GetResourcesPath();
                saved.quantity = reward.quantity;
                saved.rarity = reward.rarity;
                result.Add(saved);
            }
            return result;
        }

        /// <summary>
        /// Rewards whose type or asset no longer loads are dropped.
        /// </summary>
        public static List<RewardCollection> LoadRewards(List<SaveableReward> _saved)
        {
            List<RewardCollection> result = new List<RewardCollection>();
            if (_saved == null)
            {
                return result;
            }
            foreach (SaveableReward saved in _saved)
            {
                Type type = Type.GetType(saved.type);
                if (type == null)
                {
                    continue;
                }
                RewardCollection reward = new RewardCollection();
                reward.quantity = saved.quantity;
                reward.rarity = saved.rarity;
                reward.LoadAndIni(type, saved.path);
                EquipableReward equipable = reward.rewardType as EquipableReward;
                ConsumableReward consumable = reward.rewardType as ConsumableReward;
                if (reward.rewardType == null || (equipable != null && equipable.itemPrefab == null) || (consumable != null && consumable.itemPrefab == null))
                {
                    continue;
                }
                GenericItemPrefab item = equipable != null ? (GenericItemPrefab)equipable.itemPrefab : (consumable != null ? consumable.itemPrefab : null);
                if (item != null && string.IsNullOrEmpty(item.infoPrefabPath))
                {
                    item.infoPrefabPath = saved.path;
                }
                result.Add(reward);
            }
            return result;
        }
    }
}
