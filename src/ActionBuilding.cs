using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;

/// <summary>
/// A building that runs timed actions on gladiators (healing, training, leveling up). Each action
/// is a task whose target is the fighter and whose source is this building.
/// </summary>
public abstract class ActionBuilding : Building
{
    /// <summary>
    /// Whether an action can start; when not, errorMsg is a localization key.
    /// </summary>
    public class ActionError
    {
        public bool canDoAction;
        public string errorMsg;

        public ActionError(bool _canDoAction, string _errorMsg)
        {
            this.canDoAction = _canDoAction;
            this.errorMsg = _errorMsg;
        }
    }

    /// <summary>
    /// How many fighters the current level can serve at once.
    /// </summary>
    protected abstract int GetMaxFighters();

    /// <summary>
    /// Time of an action on a fighter before the building's time bonuses.
    /// </summary>
    protected abstract float GetBaseActionTime(CityFighter _fighter, TaskTypes _type);

    public override int GetMaxActivesTasks()
    {
        return this.GetMaxFighters() + 1;
    }

    /// <summary>
    /// Applies the statue and global HEALING_TRAINING_TIME bonuses, e.g. 100s with 0.2 gives 80s.
    /// </summary>
    protected float GetActionTime(CityFighter _fighter, TaskTypes _type)
    {
        float factor;
        this.GetBonus(BonusTypes.HEALING_TRAINING_TIME, true, false, out factor);
        return this.GetBaseActionTime(_fighter, _type) * factor;
    }

    protected int GetLevelIndex(int _length)
    {
        return Mathf.Clamp(this.GetLevel() - 1, 0, Mathf.Max(0, _length - 1));
    }

    protected List<Task<TaskTypes>> GetFighterTasks()
    {
        List<Task<TaskTypes>> result = new List<Task<TaskTypes>>();
        foreach (KeyValuePair<string, Task<TaskTypes>> kp in TaskManager<TaskTypes>.Instance.GetAllActiveTasks())
        {
            if (kp.Value.GetSource() == this && kp.Value.GetTarget() is CityFighter)
            {
                result.Add(kp.Value);
            }
        }
        return result;
    }

    /// <summary>
    /// The checks every action shares: built, not blocked by an upgrade, a free place for that
    /// action and an idle fighter (a training fighter may still level up; its training pauses).
    /// </summary>
    protected ActionError CheckCommonConditions(CityFighter _fighter, TaskTypes _type)
    {
        if (this.GetLevel() == 0)
        {
            return new ActionError(false, "BUILDING_NOT_BUILT_ERROR");
        }
        if (!this.canDoActionsWhileUpgrading && this.IsUpgradeActive())
        {
            return new ActionError(false, "BUILDING_UPGRADING_ERROR");
        }
        if (this.GetFighterTasks().FindAll(x => x.type == _type).Count >= this.GetMaxFighters())
        {
            return new ActionError(false, "BUILDING_FULL_ERROR");
        }
        foreach (Task<TaskTypes> task in TaskManager<TaskTypes>.Instance.GetActiveTasks(_fighter))
        {
            if (!(_type == TaskTypes.LEVELING_UP && task.type == TaskTypes.TRAINING))
            {
                return new ActionError(false, "GLADIATOR_BUSY_ERROR");
            }
        }
        return new ActionError(true, null);
    }

    /// <summary>
    /// Pays the cost and starts the action task; when resources are short the hard-coin window
    /// offers to cover them first.
    /// </summary>
    protected void StartAction(CityFighter _fighter, TaskTypes _type, FENLAREXResourcesCollection[] _cost, TaskProperties<TaskTypes> _property)
    {
        ResourcesCollection<ResourceTypes>[] diff = FENLAREXResourcesManager.Instance.GetResourcesDiff((ResourcesCollection<ResourceTypes>[])_cost);
        if (ResourcesCollection<ResourceTypes>.AllPositives(diff))
        {
            this.PayAndStart(_fighter, _type, _cost, _property);
            return;
        }
        FENLAREXBuyHardWindow.Instance.Open(RebornLocalization.GetAndReplace("BUY_RESOURCES_MESSAGE", "[VALUE]", RebornLocalization.Get(this.nameKey)), delegate (bool _paid)
        {
            if (_paid)
            {
                this.PayAndStart(_fighter, _type, _cost, _property);
            }
        }, new List<Task<TaskTypes>>(), diff);
    }

    private void PayAndStart(CityFighter _fighter, TaskTypes _type, FENLAREXResourcesCollection[] _cost, TaskProperties<TaskTypes> _property)
    {
        FENLAREXResourcesManager.Instance.TrySubstract(_cost, this.transform);
        if (_type == TaskTypes.LEVELING_UP)
        {
            // The level-up task's action puts the training back in progress when it ends.
            foreach (Task<TaskTypes> training in TaskManager<TaskTypes>.Instance.GetActiveTasks(_fighter, TaskTypes.TRAINING))
            {
                training.GetProgress();
                training.ChangeStatus(Status.PAUSED, false);
            }
        }
        float time = this.GetActionTime(_fighter, _type);
        Task<TaskTypes> task = new Task<TaskTypes>(_fighter, time, _type, true, _property, this);
        TaskManager<TaskTypes>.Instance.AddTask(task);
        EventTracker.Instance.GladiatorActionDDNA(_fighter.Data, _type.ToString(), EventTracker.ProcessStatus.START, (double)time, this, 0, null, _cost);
        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// After a level or bonus change, running actions keep their progress but take the new time.
    /// </summary>
    public void RefreshActions()
    {
        foreach (Task<TaskTypes> task in this.GetFighterTasks())
        {
            CityFighter fighter = task.GetTarget() as CityFighter;
            float progress = task.GetProgress();
            task.ChangeLength(this.GetActionTime(fighter, task.type));
            task.SetProgress(progress);
        }
    }
}
