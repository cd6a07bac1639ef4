/*
 * Holds one reward: the RewardSO that defines it, a quantity, a rarity and a private flag that
 * lets it be applied only once. The asset reference is excluded from JSON, and LoadAndIni is the
 * method here that sets it again from a reward type and a Resources path.
 */
using Newtonsoft.Json;
using System;
using System.Net.Mime;
using GameSparks.Core;
using UnityEngine;

[Serializable]
public class RewardCollection
{
    [JsonIgnore]
    public RewardSO rewardType;
    public int quantity;
    public Rarity rarity;

    private bool alreadyClaimed = false;

    public RewardCollection()
    {
    }

    public RewardCollection(RewardSO _rewardSo)
    {
        this.rewardType = _rewardSo;
    }

    /// <summary>
    /// Resource rewards with a source transform take the particle-effect path; all others call the
    /// asset's own ApplyReward. Later calls do nothing.
    /// </summary>
    public void ApplyReward(string _context,  bool _isSavings = false, Transform _source = null)
    {
        if (!alreadyClaimed)
        {
            if (_source != null && rewardType is ResourceReward)
            {
                ResourceReward _reward = ( rewardType as ResourceReward );
                _reward.ApplyRewardWithParticleEffects( this, _source, _context, _isSavings );
            }
            else
            {
                rewardType.ApplyReward(this, _context, _isSavings);
            }
            alreadyClaimed = true;
        }
    }

    /// <summary>
    /// Returns null once claimed; otherwise the asset's answer.
    /// </summary>
    public string CanApplyReward(bool _force = false)
    {
        if (alreadyClaimed)
        {
            return null;
        }
        return rewardType.CanApplyReward(this, _force);
    }

    [Serializable]
    public class FixedRewardArray
	{
		public RewardCollection[] array;
	}

    /// <summary>
    /// Merges only collections that share the same asset reference; the quantities add, and the
    /// larger rarity enum value is kept.
    /// </summary>
    public void MergeReward(RewardCollection _reward)
	{
        if ( _reward.rewardType != this.rewardType )
        {
            return;
		}
        this.quantity += _reward.quantity;
        this.rarity = _reward.rarity <= this.rarity ? this.rarity : _reward.rarity;
    }

	/// <summary>
	/// Equipable and consumable types wrap the prefab at the path in a new runtime reward instance;
	/// any other type loads a RewardSO directly. Returns this so the call can be chained.
	/// </summary>
	public RewardCollection LoadAndIni(Type _type, string _path)
	{
		if (_type == typeof(EquipableReward))
		{
			EquipableItemPrefab equipable = Resources.Load<EquipableItemPrefab>(_path);
			if (equipable == null)
			{
			}

			var instance = ScriptableObject.CreateInstance<EquipableReward>();
			instance.itemPrefab = equipable;

			rewardType = instance;
		}
		else if (_type == typeof(ConsumableReward))
		{
			ConsumableItemPrefab consumable = Resources.Load<ConsumableItemPrefab>(_path);
			if (consumable == null)
			{
			}

			var instance = ScriptableObject.CreateInstance<ConsumableReward>();
			instance.itemPrefab = consumable;

			rewardType = instance;
		}
		else
		{
			rewardType = Resources.Load<RewardSO>(_path);
			if (rewardType == null)
			{
			}
		}

		return this;
	}

    public bool IsAlreadyClaimed()
	{
		return this.alreadyClaimed;
	}

	public override string ToString()
	{
		return string.Format("[Reward] Type:{0} Quantity:{1} Rarity:{2} Claimed:{3}", rewardType.name, quantity, rarity, alreadyClaimed);
	}
}
