using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;

/// <summary>
/// Produces one resource over time. The production runs as a PRODUCTION task whose progress is
/// the share of the storage that is filled, so it carries on while the game is closed; a finished
/// (or missing) task means the storage is full.
/// </summary>
public class ProductionBuilding : Building
{
    [Serializable]
    public class ProductionBuildingLevel
    {
        public int maxCapacity;
        public float ratioPerSecond;
    }

    public ResourceTypes resource;
    public ProductionBuildingLevel[] productionLevels;

    /// <summary>
    /// Share of the storage that has to be filled before it can be collected.
    /// </summary>
    public float minimumCollectRatio = 0.05f;

    public event Action<Building> OnMaxCapacity;
    public event Action<Building> OnMinResourcesReached;
    public event Action<Building> OnResourcesCollected;

    private bool minimumNotified;

    private void Start()
    {
        TaskManager<TaskTypes>.Instance.OnTaskComplete += this.HandleOnTaskComplete;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= this.HandleOnTaskComplete;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (!this.minimumNotified && this.GetLevel() > 0 && this.IsMinimumCapacityReached())
        {
            this.minimumNotified = true;
            if (this.OnMinResourcesReached != null)
            {
                this.OnMinResourcesReached(this);
            }
        }
    }

    /// <summary>
    /// The first build starts the production; later upgrades keep what is stored.
    /// </summary>
    protected override void OnLevelIncreased()
    {
        if (this.GetProductionTask() == null)
        {
            this.StartProduction(this.GetLevel() == 1 ? 0f : 1f);
        }
        else
        {
            this.RefreshActions();
        }
    }

    private ProductionBuildingLevel GetCurrentLevel()
    {
        int level = Mathf.Clamp(this.GetLevel() - 1, 0, this.productionLevels.Length - 1);
        return this.productionLevels[level];
    }

    private Task<TaskTypes> GetProductionTask()
    {
        List<Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(this, TaskTypes.PRODUCTION);
        return (tasks.Count > 0) ? tasks[0] : null;
    }

    private float GetProductionLength()
    {
        return this.GetCurrentLevel().maxCapacity / Mathf.Max(this.GetProductionRatioInSeconds(), 0.0001f);
    }

    /// <summary>
    /// A new production task that starts with _filled of the storage already produced.
    /// </summary>
    private void StartProduction(float _filled)
    {
        this.minimumNotified = false;
        if (_filled >= 1f)
        {
            return;
        }
        Task<TaskTypes> task = new Task<TaskTypes>(this, this.GetProductionLength(), TaskTypes.PRODUCTION, true, null, this);
        TaskManager<TaskTypes>.Instance.AddTask(task);
        task.SetProgress(_filled);
    }

    /// <summary>
    /// Units produced per second: the level's ratio raised by statue and global production bonuses.
    /// </summary>
    public float GetProductionRatioInSeconds()
    {
        if (this.GetLevel() == 0)
        {
            return 0f;
        }
        float bonus;
        this.GetBonus(BonusTypes.PRODUCTION, true, true, out bonus);
        return this.GetCurrentLevel().ratioPerSecond * (1f + bonus);
    }

    public int GetStoredResources()
    {
        if (this.GetLevel() == 0)
        {
            return 0;
        }
        Task<TaskTypes> task = this.GetProductionTask();
        float filled = (task == null) ? 1f : task.GetProgress();
        return Mathf.FloorToInt(filled * this.GetCurrentLevel().maxCapacity);
    }

    public float GetNormalizedStorageCapacity()
    {
        if (this.GetLevel() == 0)
        {
            return 0f;
        }
        return (float)this.GetStoredResources() / Mathf.Max(1, this.GetCurrentLevel().maxCapacity);
    }

    public bool IsMinimumCapacityReached()
    {
        return this.GetStoredResources() > 1 && this.GetNormalizedStorageCapacity() >= this.minimumCollectRatio;
    }

    /// <summary>
    /// True when the player's storage of the resource is at its cap.
    /// </summary>
    public bool AreWarehousesFilled()
    {
        return FENLAREXResourcesManager.Instance.GetResource(this.resource) >= FENLAREXResourcesManager.Instance.GetMaxCapacity(this.resource);
    }

    /// <summary>
    /// Moves what is stored into the wallet (up to the cap); anything that does not fit stays in
    /// the building.
    /// </summary>
    public void CollectResources(string _context)
    {
        int stored = this.GetStoredResources();
        if (stored < 1)
        {
            return;
        }
        // TryAdd reports a negative amount when the wallet is already over its cap.
        int added = Mathf.Max(0, FENLAREXResourcesManager.Instance.TryAdd(this.resource, stored, this.transform));
        int left = stored - added;
        EventTracker.Instance.AddResource(this.resource, added, EventTracker.ResourcesEventsTypes.Collect, _context);
        this.LaunchCollectParticles(added);

        Task<TaskTypes> task = this.GetProductionTask();
        float filled = (float)left / Mathf.Max(1, this.GetCurrentLevel().maxCapacity);
        if (task != null)
        {
            this.minimumNotified = false;
            task.SetProgress(filled);
        }
        else
        {
            this.StartProduction(filled);
        }

        if (this.OnResourcesCollected != null)
        {
            this.OnResourcesCollected(this);
        }
        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// The collected amount flies from the building to the resource's bar in the HUD.
    /// </summary>
    private void LaunchCollectParticles(int _quantity)
    {
        if (_quantity <= 0 || CityHud.Instance == null)
        {
            return;
        }
        foreach (FENLAREXResourcesBar bar in CityHud.Instance.resourcesBars)
        {
            if (bar != null && bar.type == this.resource)
            {
                CityHud.Instance.particlesFeedback.Launch(this.resource, this.transform.position, bar.transform, _quantity);
                return;
            }
        }
    }

    /// <summary>
    /// Keeps what is stored but recomputes the production time after a level or bonus change.
    /// </summary>
    public void RefreshActions()
    {
        Task<TaskTypes> task = this.GetProductionTask();
        if (task == null)
        {
            return;
        }
        float progress = task.GetProgress();
        task.ChangeLength(this.GetProductionLength());
        task.SetProgress(progress);
    }

    private void HandleOnTaskComplete(Task<TaskTypes> _task)
    {
        if (_task.type == TaskTypes.PRODUCTION && _task.GetSource() == this && this.OnMaxCapacity != null)
        {
            this.OnMaxCapacity(this);
        }
    }
}
