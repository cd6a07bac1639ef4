/*
 * Tracks progress toward a tiered mission whose tiers are the entries of targetQuantities, with a
 * reward and a skip cost for each tier. One running quantity, currentQuantity, holds progress, and
 * the current tier is worked out from it on demand rather than stored. IncreaseValue and SetValue
 * feed SetCurrentQuantity, which detects when a tier's target is reached, raises
 * MissionUnlockedEvent and calls LockMission. LockMission records a pending reward in the
 * manager's saved data and can freeze progress until ApplyReward clears the lock. Completion,
 * enabled state and descriptions also read the shared NorrizaMissionManager instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class NorrizaMission : ScriptableObject
{
    public enum GLOBAL_DIFFICULTY
    {
        BASIC,
        NORMAL,
        ADVANCED
    }

    public bool persistent = true;                    // Set this to true when the mission must be saved independently
                                                    // from the general values of quantities
    public bool enabled = true;
    [SerializeField]
    public List<NorrizaMission> missionDependencies = new List<NorrizaMission>();

    /// <summary>
    /// Tier index whose reward is waiting to be claimed; -1 means unlocked. While it is not -1,
    /// SetValue rejects unforced updates.
    /// </summary>
    private int lockedDifficulty = -1;

    public string missionUniqueId;
    public string titleKey;
    public string descriptionKey;

    public float[] targetQuantities;
    public RewardCollection[] rewards;
    public int[] skipCost;

    public GLOBAL_DIFFICULTY category;
    public bool accumulable = false;

    /// <summary>
    /// Progress snapshot taken by CacheValuesBeforePlaying and returned by
    /// GetProgressBeforePlaying.
    /// </summary>
    private float cachedProgress = 0.0f;

    public bool isAchievement = false;

    /// <summary>
    /// Raw progress. For non-accumulable missions it runs across all tiers, so tier progress is
    /// this value minus the sum of earlier targets.
    /// </summary>
    private float currentQuantity;


    public delegate void MissionUnlockedHandler(NorrizaMission _mission);
    /// <summary>
    /// Raised from SetCurrentQuantity when the current tier's target is first reached while the
    /// mission is unlocked, before LockMission runs.
    /// </summary>
    public event MissionUnlockedHandler MissionUnlockedEvent;

    #region Public Methods

    /// <summary>
    /// Reward and skip-cost arrays are sized to match the targets, so every tier index is valid in
    /// all three arrays. The reward entries are left at their default values.
    /// </summary>
    public static NorrizaMission _Constructor(string _id, string _titleKey, string _descriptionKey, GLOBAL_DIFFICULTY _category, params float[] _targetQuantities)
    {
        NorrizaMission _mission = ScriptableObject.CreateInstance<NorrizaMission>();
        _mission.missionUniqueId = _id;
        _mission.titleKey = _titleKey;
        _mission.descriptionKey = _descriptionKey;

        _mission.targetQuantities = _targetQuantities;
        _mission.rewards = new RewardCollection[_targetQuantities.Length];
        _mission.skipCost = new int[_targetQuantities.Length];

        _mission.category = _category;

        // Starts progress and the lock from a fresh MissionData instead of from saved data.
        _mission._Initialize(new NorrizaMissionsDataModel.MissionData());

        return _mission;
    }

    /// <summary>
    /// Targets and skip costs are truncated or padded with zeros. Rewards keep their old entries,
    /// and new slots get a new RewardCollection. For example, resizing from 3 to 5 keeps tiers 0 to
    /// 2 and adds two zero-target tiers.
    /// </summary>
    public void ResizeArrays(int _size)
    {
        float[] old_targetQuantities = new float[targetQuantities.Length];
        targetQuantities.CopyTo(old_targetQuantities, 0);
        RewardCollection[] old_rewards = new RewardCollection[rewards.Length];
        rewards.CopyTo(old_rewards, 0);

        targetQuantities = new float[_size];
        rewards = new RewardCollection[_size];

        for (int i = 0; i < Mathf.Min(old_targetQuantities.Length, _size); i++)
        {
            targetQuantities[i] = old_targetQuantities[i];
        }


        for (int i = 0; i < _size; i++)
        {
            if (i > old_rewards.Length - 1)
            {
                rewards[i] = new RewardCollection();
            }
            else
            {
                rewards[i] = old_rewards[i];
            }
        }

        //skipCost
        old_targetQuantities = null;
        old_rewards = null;
        // Skip costs go through a float buffer and are cast back to int, so integer values come
        // back unchanged.
        float[] olf_skipCost = new float[skipCost.Length];
        skipCost.CopyTo(olf_skipCost, 0);
        skipCost = new int[_size];

        for (int i = 0; i < Mathf.Min(olf_skipCost.Length, _size); i++)
        {
            skipCost[i] = (int)olf_skipCost[i];
        }

        olf_skipCost = null;
        old_targetQuantities = null;
        old_rewards = null;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Restores saved progress and the locked tier. A lockedLevel other than -1 keeps the mission
    /// frozen until its reward is applied.
    /// </summary>
    public void _Initialize(NorrizaMissionsDataModel.MissionData _missionData)
    {
        currentQuantity = _missionData.currentValue;
        lockedDifficulty = _missionData.lockedLevel;
    }

    /// <summary>
    /// Zero and negative increments are rejected outright. Otherwise the increment is added to the
    /// raw quantity and SetValue's checks apply.
    /// </summary>
    public bool IncreaseValue(float _value)
    {
        if (_value <= 0)
        {
            return false;
        }

        return SetValue((currentQuantity + _value));
    }

    /// <summary>
    /// Unless forced, updates are refused while the current tier is completed, the mission is
    /// disabled, or a reward is locked. Returns whether the value was stored.
    /// </summary>
    public bool SetValue(float _totalValue, bool _isForced = false)
    {
        if (!_isForced)
        {
            if (IsCompleted() || !IsEnabled() || IsLocked())
            {
                return false;
            }
        }

        SetCurrentQuantity(_totalValue);

        return true;
    }

    private void SetCurrentQuantity(float _quantity)
    {
        // The tier is taken before the quantity changes, so the completion check below tests the
        // tier that was in progress.
        int _previousDifficulty = GetCurrentDifficulty();

        currentQuantity = _quantity;

        if (_quantity < 0)
            _quantity = 0;

        bool hadUnlockedMission = false;

        // Locks the mission when is completed 
        if (GetCurrentQuantity(_previousDifficulty) >= GetTargetQuantity(_previousDifficulty) && lockedDifficulty == -1)
        {
            if (MissionUnlockedEvent != null)
            {
                MissionUnlockedEvent(this);
            }

            hadUnlockedMission = true;

            LockMission(_previousDifficulty);
            // LockMission may have capped currentQuantity, so the saved value is read back from it
            // instead of using the requested amount.
            _quantity = Mathf.Max(currentQuantity, 0);
        }

        // Non-persistent missions still save when they unlock, so the locked state and the capped
        // value survive.
        if (persistent || hadUnlockedMission)
            UpdateSavedValue(_quantity);
    }

    public void AddDependence(NorrizaMission _dependence)
    {
        if (!missionDependencies.Contains(_dependence))
        {
            missionDependencies.Add(_dependence);
        }
    }

    public void SetCustomTextValue(string _textValue)
    {
        customTextValue = _textValue;
    }

    public bool IsCompleted()
    {
        bool result = false;

        // Evaluates as (reached target && enabled) || allCompleted, so the manager flag marks
        // every mission completed, including disabled ones.
        if ((GetCurrentQuantity() >= targetQuantities[GetCurrentDifficulty()]) && IsEnabled() ||
            NorrizaMissionManager.Instance.allCompleted)
        {
            result = true;
        }

        return result;
    }

    public bool IsCompleted(int _difficulty)
    {
        bool result = false;
        _difficulty = ClampDifficulty(_difficulty);
        if ((GetCurrentQuantity(_difficulty) >= targetQuantities[_difficulty]) && IsEnabled() ||
            NorrizaMissionManager.Instance.allCompleted)
        {
            result = true;
        }

        return result;
    }

    public bool IsCompletedInLastGame()
    {
        return NorrizaMissionManager.Instance.MissionWasCompletedInLastGame(this);
    }

    /// <summary>
    /// Null entries are skipped. An empty list counts as all completed.
    /// </summary>
    public bool AreDependenciesCompleted(int _level)
    {
        bool allAreCompleted = true;

        foreach (NorrizaMission _dependence in missionDependencies)
        {
            if (_dependence == null)
                continue;

            if (!_dependence.IsCompleted(_level))
            {
                allAreCompleted = false;
                break;
            }
        }

        return allAreCompleted;
    }

    /// <summary>
    /// Dependencies are checked only at tier 0, so one completed tier of each dependency is enough.
    /// </summary>
    public bool IsEnabled()
    {
        bool _enabled = enabled;

        _enabled &= AreDependenciesCompleted(0);

        return _enabled;
    }

    /// <summary>
    /// Three cases. A non-achievement with a reward locks and caps progress. An achievement with a
    /// reward records a pending reward but stays unlocked. Without a reward, nothing is recorded.
    /// </summary>
    private void LockMission(int _difficulty)
    {
        // Lock mission until items are claimed
        if (!isAchievement && GetRewardAt(_difficulty) != null)
        {
            // Saves the locked tier so _Initialize can restore the lock later.
            if (!NorrizaMissionManager.Instance.SavedData.missions.ContainsKey(missionUniqueId))
                NorrizaMissionManager.Instance.SavedData.missions.Add(missionUniqueId, new NorrizaMissionsDataModel.MissionData());
            NorrizaMissionManager.Instance.SavedData.missions[missionUniqueId].lockedLevel = _difficulty;

            // An older pending tier is kept, so rewards are claimed from the lowest unclaimed tier
            // upward.
            if (!NorrizaMissionManager.Instance.SavedData.pendingRewards.ContainsKey(missionUniqueId))
            {
                NorrizaMissionManager.Instance.SavedData.pendingRewards[missionUniqueId] = _difficulty;
            }

            // Runs after lockedDifficulty is set, so this call does not lock again and only stores
            // the capped value.
            lockedDifficulty = _difficulty;
            // For example, with non-accumulable targets {10, 20, 30}, jumping from 25 to 40
            // reaches tier 1, since 40 - 10 = 30 ≥ 20. The quantity is capped to 10 + 20 = 30, so
            // the excess 10 is dropped.
            SetCurrentQuantity(accumulable ? GetTargetQuantity(_difficulty) : GetAccumulatedQuantity(_difficulty) + GetTargetQuantity(_difficulty));

        }
        else if (isAchievement && GetRewardAt(_difficulty) != null)
        {
            if (!NorrizaMissionManager.Instance.SavedData.pendingRewards.ContainsKey(missionUniqueId))
            {
                NorrizaMissionManager.Instance.SavedData.pendingRewards[missionUniqueId] = _difficulty;
            }

            // Achievements stay unlocked, so progress keeps counting while the reward waits in
            // pendingRewards.
            lockedDifficulty = -1;
        }
        else
        {
            // The reward is null, so it doesn't need to be claimed.
            lockedDifficulty = -1;
        }
    }

    private bool IsLocked()
    {
        return (lockedDifficulty != -1);
    }

    #endregion

    #region Getters
    public float GetProgress()
    {
        // Not clamped, unlike the overload below, so it can exceed 1 or go negative.
        return GetCurrentQuantity() / targetQuantities[GetCurrentDifficulty()];
    }

    public float GetProgress(int _difficulty)
    {
        _difficulty = ClampDifficulty(_difficulty);

        // Clamped to 0..1. For example, targets {10, 20, 30} with a quantity of 25 give 1, 0.75
        // and 0 for tiers 0, 1 and 2.
        return Mathf.Clamp01(GetCurrentQuantity(_difficulty) / targetQuantities[_difficulty]);
    }

    public float GetProgressBeforePlaying()
    {
        return cachedProgress;
    }

    /// <summary>
    /// Averages the clamped per-tier progress. With the example above, (1 + 0.75 + 0) / 3 ≈ 0.58.
    /// </summary>
    public float GetOverallProgress()
    {
        float _progress = 0;

        for (int i = 0; i < GetMaxDifficulty(); i++)
        {
            _progress += GetProgress(i);
        }

        return _progress / GetMaxDifficulty();
    }

    /// <summary>
    /// Sums the targets of the tiers below _difficulty. For example, tier 2 of {10, 20, 30} gives
    /// 30.
    /// </summary>
    public float GetAccumulatedQuantity(int _difficulty)
    {
        _difficulty = ClampDifficulty(_difficulty);

        float _sumQuantities = 0.0f;

        for (int i = 0; i < _difficulty; i++)
        {
            _sumQuantities += targetQuantities[i];
        }

        return _sumQuantities;
    }

    public float GetCurrentQuantity()
    {
        return GetCurrentQuantity(GetCurrentDifficulty());
    }

    /// <summary>
    /// Accumulable missions compare the raw quantity against each tier's target directly.
    /// Otherwise, earlier tiers' targets are subtracted first.
    /// </summary>
    private float GetCurrentQuantity(int _difficulty)
    {
        float _result = 0.0f;

        if (accumulable)
        {
            _result = currentQuantity;
        }
        else
        {
            float _accumulated = GetAccumulatedQuantity(_difficulty);

            _result = currentQuantity - _accumulated;
        }
        return _result;
    }

    /// <summary>
    /// Despite its name, this returns the raw quantity, not a sum of targets.
    /// </summary>
    public float GetAccumulatedQuantity()
    {
        return currentQuantity;
    }

    public float GetTargetQuantity()
    {
        return targetQuantities[GetCurrentDifficulty()];
    }

    public float GetTargetQuantity(int _difficulty)
    {
        _difficulty = ClampDifficulty(_difficulty);

        return targetQuantities[_difficulty];
    }

    /// <summary>
    /// For example, with four tiers, current tiers 0, 1, 2 and 3 return rewards 0, 0, 1 and 3.
    /// </summary>
    public RewardCollection GetReward()
    {
        int _currentDifficulty = GetCurrentDifficulty();
        // Past the first tier, the reward shown is the previous one, except on the last tier.
        if (_currentDifficulty == 0)
        {

        }
        else if (_currentDifficulty == GetMaxDifficulty() - 1)
        {

        }
        else
        {
            _currentDifficulty -= 1;
        }
        return GetRewardAt(_currentDifficulty);
    }

    public RewardCollection GetRewardAt(int _index)
    {
        // Clamped to the last tier.
        _index = Mathf.Clamp(_index, 0, GetMaxDifficulty() - 1);
        return rewards[_index];
    }

    /// <summary>
    /// Returns -1 when no reward is pending for this mission's id.
    /// </summary>
    public int GetLastPendingReward()
    {
        int _pending = -1;

        NorrizaMissionsDataModel _missions = NorrizaMissionManager.Instance.SavedData;

        if (_missions.pendingRewards.ContainsKey(missionUniqueId))
        {
            _pending = _missions.pendingRewards[missionUniqueId];
        }

        return _pending;
    }

    /// <summary>
    /// Uses the locked tier, which is -1 for achievements; GetRewardAt clamps it to tier 0.
    /// </summary>
    public void ApplyReward()
    {
        ApplyReward(lockedDifficulty);
    }

    /// <summary>
    /// For example, claiming tier 0 while the current tier is 2 and not completed gives 2 - 0 = 2
    /// pending, so tier 1 becomes the next pending reward. A count of 1 or less clears the entry.
    /// </summary>
    public void ApplyReward(int _difficulty)
    {
        GetRewardAt(_difficulty).ApplyReward("Mission"+titleKey, false);

        // Calculates if there's another reward to claim in this mission
        int _missionsPending = GetCurrentDifficulty() - _difficulty;

        if (IsCompleted())
        {
            _missionsPending++;
        }

        NorrizaMissionsDataModel _missions = NorrizaMissionManager.Instance.SavedData;

        if (_missionsPending > 1)
        {
            _missions.pendingRewards[missionUniqueId] = (_difficulty + 1);
        }
        else
        {
            _missions.pendingRewards.Remove(missionUniqueId);
        }

        // Clears the lock so SetValue accepts progress again.
        lockedDifficulty = -1;
    }

    public float GetSkipCost()
    {
        int _difficulty = GetCurrentDifficulty();

        return GetSkipCostAt(_difficulty);
    }

    public float GetSkipCostAt(int _index)
    {
        _index = Mathf.Clamp(_index, 0, GetMaxDifficulty() - 1);
        return skipCost[_index];
    }

    public int GetMaxDifficulty()
    {
        return targetQuantities.Length;
    }

    /// <summary>
    /// Returns the first tier whose target is not yet met, or the last tier if all are met. For
    /// example, non-accumulable {10, 20, 30} at 25 gives 1, while accumulable at 25 gives 2.
    /// </summary>
    public int GetCurrentDifficulty()
    {
        int _difficulty = 0;

        for (int i = 0; i < GetMaxDifficulty(); i++)
        {
            _difficulty = i;

            if (accumulable)
            {
                if (currentQuantity < targetQuantities[i])
                {
                    break;
                }
            }
            else
            {
                if ((currentQuantity - GetAccumulatedQuantity(i)) < targetQuantities[i])
                {
                    break;
                }
            }
        }

        return _difficulty;
    }

    /// <summary>
    /// Keeps every tier index inside the targets array.
    /// </summary>
    private int ClampDifficulty(int _difficulty)
    {
        return Mathf.Clamp(_difficulty, 0, (GetMaxDifficulty() - 1));
    }

    public string GetDescription(string _localisedDescription)
    {
        return GetDescription(_localisedDescription, GetCurrentDifficulty());
    }

    private string customTextValue = null;

    /// <summary>
    /// Replaces the manager's quantity tag with the tier's target, with negatives shown as 0. A
    /// non-empty custom text from SetCustomTextValue replaces the number.
    /// </summary>
    public string GetDescription(string _localisedDescription, int _difficulty)
    {
        _difficulty = ClampDifficulty(_difficulty);

        float _tq = GetTargetQuantity(_difficulty);
        if (_tq <= 0)
            _tq = 0;

        string _targetValue = _tq + "";
        if (!string.IsNullOrEmpty(customTextValue))
        {
            _targetValue = customTextValue;
        }

        if (_localisedDescription.Contains(NorrizaMissionManager.Instance.quantityLocalizationTag))
        {
            _localisedDescription = _localisedDescription.Replace(
                NorrizaMissionManager.Instance.quantityLocalizationTag,
                _targetValue
			);
        }

        return _localisedDescription;
    }

    public override string ToString()
    {
        return string.Format("[NorrizaMission] " + missionUniqueId + " Title: " + titleKey + " Desc: " + descriptionKey + " Difficulty: " + GetCurrentDifficulty() + " Target: " + GetTargetQuantity() + " " + (GetProgress() * 100f) + "%");
    }

    /// <summary>
    /// Uses the clamped progress, so 0.75 becomes "75%".
    /// </summary>
    public string GetFormattedProgress(int _level = 0)
    {
        return string.Format("{0}%", this.GetProgress(_level) * 100f);
    }

    /// <summary>
    /// Meant to be called before play starts, so GetProgressBeforePlaying can be compared with
    /// later progress.
    /// </summary>
    public void CacheValuesBeforePlaying()
    {
        cachedProgress = GetProgress();
    }

    public void UpdateSavedValue(float _newValue)
    {
        NorrizaMissionsDataModel _missions = NorrizaMissionManager.Instance.SavedData;

        // Without saved data, nothing is stored.
        if (_missions == null)
            return;

        if (!_missions.missions.ContainsKey(missionUniqueId))
            _missions.missions.Add(missionUniqueId, new NorrizaMissionsDataModel.MissionData());

        _missions.missions[missionUniqueId].currentValue = _newValue;
    }

    #endregion
}
