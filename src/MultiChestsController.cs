/*
 * Runs a screen of chests where each key opens one chest and grants one reward.
 * InitializeRandomRewards first rolls match rewards from the given random tables. It then fills
 * the remaining slots up to the chest count from a start table and resets keys. Because it also
 * sets chests to null, SetChests must be called after it to hook chest clicks. Each click spends a
 * key through GetNextChestReward, which registers the reward in combatRewards. TryToClaimRewards
 * claims that registry and undoes item reductions held by rewards that were never opened.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiChestsController : MonoBehaviour
{

	/// <summary>
	/// Raised once a clicked chest reports it has opened, with that chest's reward and the keys
	/// left after spending.
	/// </summary>
	public delegate void HandleChestOpened(ChestController _chest, RewardCollection _reward, int _keys);
	public event HandleChestOpened OnChestOpened;

	public delegate void HandleMultiChestsClaimed(RewardsRegistry.SaveableRegistry _rewardsRegistry);
	public event HandleMultiChestsClaimed OnChestsClaimed;

	public RandomReward startTable;
	public int initialKeys;
	public int[] buyKeysHardCoinCost = new int[] {
		15,
		20
	};
	public RewardsRarityWeightsSO rewardsRarityWeights;

	/// <summary>
	/// Start-table rewards not yet handed out; GetNextChestReward removes each one it picks.
	/// </summary>
	private List<RewardCollectionMonobehavior> pendingRewards = new List<RewardCollectionMonobehavior>();
	/// <summary>
	/// Rewards rolled from the random tables, handed out in order using usedKeys as the index.
	/// </summary>
	private List<RewardCollectionMonobehavior> matchRewards = new List<RewardCollectionMonobehavior>();
	/// <summary>
	/// Every rolled reward, opened or not, kept for the closing analytics event.
	/// </summary>
	private List<RewardCollectionMonobehavior> allRewards = new List<RewardCollectionMonobehavior>();

	public int AvailableKeys { get; private set; }
	private int usedKeys;
	/// <summary>
	/// Writing this shifts both which matchRewards entry comes next and which weight column
	/// GetRarityWeights reads.
	/// </summary>
	public int UsedKeys { get { return usedKeys; } set { usedKeys = value; } }

	private int chestCount;
	private ChestController[] chests;
	public RewardsRegistry combatRewards { get; private set; }

	private bool videoWatched;

	public void SetChests(ChestController[] _chests)
	{
		chests = _chests;
		for (int i = 0; i < chests.Length; i++)
		{
			chests[i].OnChestCkicled += HandleOnChestClicked;
		}
	}

	public void InitializeRandomRewards(int _lootMetalevel, RandomReward _customStartTable, RewardsRegistry _fixedRewards, RandomReward[] _randomRewards, int _chestCount)
	{
		chestCount = _chestCount;
		usedKeys = 0;
		chests = null;

		combatRewards = new RewardsRegistry();

		matchRewards.Clear();
		pendingRewards.Clear();
		allRewards.Clear();

		// Fixed rewards go into the registry straight away, without needing a chest to be opened.
		combatRewards.Merge(_fixedRewards);

		if (_randomRewards != null)
		{
			for (int i = 0; i < _randomRewards.Length; i++)
			{
				RewardCollectionMonobehavior rewardCollection = _randomRewards[i].GetReward(_lootMetalevel, RandomItemOptions.DEFAULT, null, null, true);
				if (rewardCollection != null)
				{
					matchRewards.Add(rewardCollection);
					allRewards.Add(rewardCollection);
				}
			}
		}

		// The custom table is used only when its table is set; otherwise the inspector's
		// startTable is used.
		RandomReward _startTableToRoll = (_customStartTable.table != null) ? _customStartTable : startTable;

		// Starts at matchRewards.Count so match plus pending rewards total chestCount: 2 match
		// rewards and chestCount 5 roll 3 pending. A null roll decrements i so that slot is rolled
		// again, repeating while the table keeps returning null.
		for (int i = matchRewards.Count; i < chestCount; i++)
		{
			RewardCollectionMonobehavior rewardCollection = _startTableToRoll.GetReward(_lootMetalevel, RandomItemOptions.DEFAULT, null, null, true);
			if (rewardCollection != null)
			{
				pendingRewards.Add(rewardCollection);
				allRewards.Add(rewardCollection);
			}
			else
			{
				i--;
			}
		}

		AvailableKeys = initialKeys;
	}

	public void TryToClaimRewards(bool _logEvents = true)
	{
		// Subscribers get a saveable snapshot taken before claiming changes combatRewards.
		if (OnChestsClaimed != null)
		{
			RewardsRegistry.SaveableRegistry saveableRegistry = new RewardsRegistry.SaveableRegistry(combatRewards);
			OnChestsClaimed(saveableRegistry);
		}

		combatRewards.TryToClaimAllRewards("Combat Reward");
		// If applying the rewards reported issues, the registry is kept in pending rewards;
		// otherwise it is removed from game data.
		string[] applyRewardIssues = combatRewards.CheckApplyRewardErrors();
		if (applyRewardIssues != null && applyRewardIssues.Length > 0)
			combatRewards.StoreInPendingRewards();
		else
			GameFSM.gameData.RemoveRewardsReigstry(combatRewards);

		// Only rewards still pending are walked, since opened ones were removed in
		// GetNextChestReward; their reductionRegistry entries are passed to RemoveItemChosen.
		for (int i = 0; i < pendingRewards.Count; i++)
		{
			var rewards = pendingRewards[i];
			foreach (var reduction in rewards.reductionRegistry)
			{
				foreach (var reduccionKeyValue in reduction.Value)
				{
					GameFSM.gameData.RemoveItemChosen(reduction.Key, reduccionKeyValue.Key, reduccionKeyValue.Value);
				}
			}
		}

		if (_logEvents)
			EventTracker.Instance.MultiChestClosed(usedKeys, videoWatched, allRewards, CombatManager.Instance.MatchSnapshot, combatRewards);
	}

	public RewardCollection GetNextChestReward()
	{
		if (AvailableKeys <= 0)
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("BUY_MORE_KEYS_ERROR"));
			return null;
		}

		// Match rewards come first: with 2 match rewards, keys 0 and 1 give them and key 2 onward
		// draws from pendingRewards.
		bool _usageCombat = usedKeys < matchRewards.Count;
		RewardCollection nextReward = null;
		if (_usageCombat)
		{
			nextReward = matchRewards[usedKeys].reward;
		}
		else
		{
			float[] _pendingRarityWeights = GetRarityWeights();
			// Weighted pick seeded by a name built from the key count, for example "Multichest_2";
			// the picked reward is removed so it cannot be drawn twice.
			int indexProcced = DRAVOLIN.Singleton<DRAVOLIN.DependentRandom>.instance.WhatProcked(string.Format("Multichest_{0}", usedKeys), _pendingRarityWeights);
			nextReward = pendingRewards[indexProcced].reward;
			pendingRewards.RemoveAt(indexProcced);
		}

		combatRewards.RegisterReward(nextReward);
		// Stored as pending right away so each opened reward is saved before the final claim.
		combatRewards.StoreInPendingRewards();
		usedKeys++;
		AvailableKeys -= 1;

		return nextReward;
	}

	private void HandleOnChestClicked(ChestController _chest)
	{
		var nextReward = GetNextChestReward();
		if (nextReward != null)
		{
			_chest.Open();
			// The lambda reports AvailableKeys as it is when the chest's event fires, and each
			// successful click adds another handler to that chest.
			_chest.OnChestOpened += (ChestController _chest1) =>
			{
				if (OnChestOpened != null)
				{
					OnChestOpened(_chest, nextReward, AvailableKeys);
				}
			};
		}
	}

	public List<RewardCollectionMonobehavior> GetRewards()
	{
		var rewards = new List<RewardCollectionMonobehavior>();
		rewards.AddRange(matchRewards);
		rewards.AddRange(pendingRewards);

		return rewards;
	}

	public void AddKeysPack(bool _video, bool _purchased)
	{
		// A pack grants initialKeys again, and videoWatched latches to true once any pack came
		// from a video.
		AddKeys(initialKeys);

		if (!videoWatched && _video)
		{
			videoWatched = _video;
		}
	}

	public void AddKeys(int _quantity)
	{
		AvailableKeys += _quantity;
	}

	public bool ThereAreMoreChests()
	{
		return usedKeys < chestCount;
	}

	private float[] GetRarityWeights()
	{
		var _rarityWeights = new float[pendingRewards.Count];
		for (int i = 0; i < pendingRewards.Count; i++)
		{
			var reward = pendingRewards[i];
			var rarityWeights = rewardsRarityWeights.GetRarityAndKeys(reward.reward.rarity);

			// Each pending reward's weight is its rarity's usedKeys entry at the current key
			// index, so those arrays need an entry for every key that can draw from
			// pendingRewards.
			_rarityWeights[i] = rarityWeights.usedKeys[usedKeys];
		}

		return _rarityWeights;
	}

	public void ToggleCanOpenChests(bool _toggle)
	{
		// Requires SetChests to have been called after InitializeRandomRewards, since chests is
		// otherwise null.
		for (int i = 0; i < chests.Length; i++)
		{
			chests[i].ToggleCanBeOpened(_toggle);
		}
	}
}
