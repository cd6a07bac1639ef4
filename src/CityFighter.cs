using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;

/// <summary>
/// A hired gladiator in the city: the target of healing, training and leveling-up tasks. It holds
/// the fighter's data and the stats object the city's bonuses are applied to.
/// </summary>
public class CityFighter : AbstractEntity
{
    /// <summary>
    /// A training loss closer than this is shown as near.
    /// </summary>
    private const double TRAINING_LOSS_NEAR_SECONDS = 24 * 3600;

    public string equipTrigger = "Equip";
    public string levelUpTrigger = "LevelUp";

    public FighterData Data { get; private set; }

    public string id
    {
        get { return this.Data.id; }
    }

    public FighterStats GladiatorStats
    {
        get { return this.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats; }
    }

    public void Initialize(FighterData _data)
    {
        this.Data = _data;
    }

    public override string GetId()
    {
        return this.Data.id;
    }

    /// <summary>
    /// A fighter can level up while its training is paused.
    /// </summary>
    public override int GetMaxActivesTasks()
    {
        return 2;
    }

    public string GetGladiatorName()
    {
        return this.Data.name;
    }

    /// <summary>
    /// The level within the rank as the player reads it (from 1), like the rank below.
    /// </summary>
    public int GetLevel()
    {
        return this.Data.GetRelativeLevel(true);
    }

    public int GetRank()
    {
        return this.Data.GetCurrentRank(true);
    }

    public int GetRank(bool _safe)
    {
        return this.Data.GetCurrentRank(_safe);
    }

    /// <summary>
    /// Stats again from the data and the city's current statue and donation bonuses.
    /// </summary>
    public void RefreshStats()
    {
        FighterStats stats = this.GladiatorStats;
        Dictionary<StatType, float> bonuses = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(stats);
        FighterManager.Instance.InitializeFighterStats(stats, this.Data, this.Data.GetMetaLevel(), bonuses);
    }

    #region Health
    public int GetMaxHealth()
    {
        return this.GladiatorStats.GetStat(StatType.HEALTH).GetTotalIntValue();
    }

    public float GetHealthProgress()
    {
        return this.Data.normalizedHealth;
    }

    public int GetCurrentHealth()
    {
        return Mathf.RoundToInt(this.GetMaxHealth() * this.GetHealthProgress());
    }

    public void InstantHeal()
    {
        this.Data.normalizedHealth = 1f;
        SaveGameManager.Instance.SaveGame();
    }
    #endregion

    #region Tasks
    /// <summary>
    /// The first running task on this fighter, or null.
    /// </summary>
    public Task<TaskTypes> GetCurrentTask()
    {
        foreach (KeyValuePair<string, Task<TaskTypes>> kp in TaskManager<TaskTypes>.Instance.GetAllActiveTasks())
        {
            if (kp.Value.GetTarget() == this)
            {
                return kp.Value;
            }
        }
        return null;
    }

    public TaskTypes GetCurrentAction()
    {
        Task<TaskTypes> task = this.GetCurrentTask();
        return (task != null) ? task.type : TaskTypes.NONE;
    }
    #endregion

    #region Training loss
    /// <summary>
    /// A training loss whose date has passed takes one point of training away and schedules the next
    /// loss (none once the training is gone).
    /// </summary>
    private void Update()
    {
        if (this.Data != null && this.Data.HasTrainingLost() && this.GetTrainingLostReaiminngSeconds() <= 0f)
        {
            this.Data.training--;
            this.Data.SetTrainingLostDate(default(DateTime));
            FighterManager.Instance.ResetTrainingLost(this.Data);
            SaveGameManager.Instance.SaveGameSoftWithUpload("TrainingLoss");
        }
    }

    public float GetTrainingLostReaiminngSeconds()
    {
        double seconds = (this.Data.trainingLostDate - TimeManager.Instance.GetServerTime()).TotalSeconds;
        return (float)Math.Max(0d, seconds);
    }

    public bool IsTrainingLossNear()
    {
        return this.Data.training > 0 && this.Data.HasTrainingLost() && this.GetTrainingLostReaiminngSeconds() < TRAINING_LOSS_NEAR_SECONDS;
    }
    #endregion

    #region Animations
    public void EquipAnimation()
    {
        this.PlayTrigger(this.equipTrigger);
    }

    public void LevelUpAnimation()
    {
        this.PlayTrigger(this.levelUpTrigger);
    }

    private void PlayTrigger(string _trigger)
    {
        Animator animator = this.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(_trigger);
        }
    }
    #endregion
}
