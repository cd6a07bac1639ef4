/*
 * The building supplies per-level tables, read through GetLevelIndex, and answers the base class's
 * GetMaxFighters and GetBaseActionTime. The context string selects the task: PROMOTE_CONTEXT means
 * LEVELING_UP with TrainingLevelUpTraskProperty requirements, and anything else means TRAINING
 * with TrainingTaskProperty. DoAction runs CanDoAction without the resource check, then passes a
 * one-element cost array to StartAction. Callers that want affordability tested call CanDoAction
 * with _checkResources set.
 */
using Reborn.TaskManaging;
using UnityEngine;

/// <summary>
/// Trains the gladiators of one class (TrainingTaskProperty) and levels them up or promotes them
/// (TrainingLevelUpTraskProperty), up to the level its own level allows.
/// </summary>
public class TrainingBuilding : ActionBuilding
{
    /// <summary>
    /// The context the promote window asks with: the action is a level-up, not a training.
    /// </summary>
    public const string PROMOTE_CONTEXT = "PROMOTE_WINDOW";

    /// <summary>
    /// Only fighters whose data type equals this value can use the building.
    /// </summary>
    public FighterTypes type;
    /// <summary>
    /// This and the next two tables are indexed by GetLevelIndex with the table's own length.
    /// </summary>
    public int[] maxGladiators;
    public int[] maxGladiatorLevelLevels;
    public float[] timeFactor;

    protected override int GetMaxFighters()
    {
        // Level 0 means no slots, whatever the table holds.
        return (this.GetLevel() == 0) ? 0 : this.maxGladiators[this.GetLevelIndex(this.maxGladiators.Length)];
    }

    public int GetMaxGladiatorLevel()
    {
        return (this.GetLevel() == 0) ? 0 : this.maxGladiatorLevelLevels[this.GetLevelIndex(this.maxGladiatorLevelLevels.Length)];
    }

    /// <summary>
    /// Unlike the two getters above, this one has no level-0 case, so it reads the table even at
    /// level 0.
    /// </summary>
    private float GetTimeFactor()
    {
        return this.timeFactor[this.GetLevelIndex(this.timeFactor.Length)];
    }

    private TrainingTaskProperty.TaskBaseRequirements GetTrainingRequirements()
    {
        TrainingTaskProperty property = this.GetComponent<TrainingTaskProperty>();
        // There is one requirements entry per level index, taken from the TrainingTaskProperty on
        // the same GameObject.
        return property.requirements[this.GetLevelIndex(property.requirements.Length)];
    }

    /// <summary>
    /// The level-up entry for the fighter's meta level moved by _levelOffset.
    /// </summary>
    private TrainingLevelUpTraskProperty.TaskRequeriments GetLevelUpRequirements(CityFighter _fighter, int _levelOffset)
    {
        TrainingLevelUpTraskProperty property = this.GetComponent<TrainingLevelUpTraskProperty>();
        // The index is clamped to the table. With 5 entries, meta level 4 and offset 1 gives index
        // 4, meta level 9 also gives 4, and a negative sum gives 0.
        int index = Mathf.Clamp(_fighter.Data.GetMetaLevel() + _levelOffset, 0, property.requirements.Length - 1);
        return property.requirements[index];
    }

    public FENLAREXResourcesCollection GetLevelingUpCost(CityFighter _fighter, int _levelOffset)
    {
        // Only the first cost entry is used.
        return this.GetLevelUpRequirements(_fighter, _levelOffset).cost[0];
    }

    public float GetLevelingUpTime(CityFighter _fighter, int _levelOffset)
    {
        float factor;
        // The bonus factor is applied here on top of the base time and building factor. For
        // example, time 100, building factor 0.8 and bonus 0.9 give 72.
        this.GetBonus(BonusTypes.HEALING_TRAINING_TIME, true, false, out factor);
        return this.GetLevelUpRequirements(_fighter, _levelOffset).time * this.GetTimeFactor() * factor;
    }

    public FENLAREXResourcesCollection GetTrainingCost(CityFighter _fighter)
    {
        // The cost depends on the fighter's current training value.
        return this.GetTrainingRequirements().GetTaskCost(_fighter.Data.training);
    }

    public float GetTrainingTime(CityFighter _fighter)
    {
        return this.GetActionTime(_fighter, TaskTypes.TRAINING);
    }

    protected override float GetBaseActionTime(CityFighter _fighter, TaskTypes _type)
    {
        if (_type == TaskTypes.LEVELING_UP)
        {
            // The level-up base time uses offset 0, meaning the fighter's current meta level.
            return this.GetLevelUpRequirements(_fighter, 0).time * this.GetTimeFactor();
        }
        return this.GetTrainingRequirements().GetTaskTime(_fighter.Data.training, this.GetTimeFactor());
    }

    /// <summary>
    /// _checkResources also asks for the action's cost to be affordable.
    /// </summary>
    public ActionError CanDoAction(CityFighter _fighter, string _context, bool _checkResources)
    {
        // The type check comes first, so a fighter of another class always gets the compatibility
        // error.
        if (_fighter.Data.type != this.type)
        {
            return new ActionError(false, "NEED_COMPATIBLE_TRAINING_BUILDING_ERROR");
        }
        bool levelUp = _context == PROMOTE_CONTEXT;
        if (levelUp)
        {
            // Either a level-up or a promotion being possible is enough to continue.
            if (!_fighter.Data.CanLevelUp() && !_fighter.Data.CanPromote())
            {
                return new ActionError(false, "GLADIATOR_CANT_LEVEL_UP_ERROR");
            }
            // The meta level must be below the building's cap. At building level 0 the cap is 0,
            // so this always fails.
            if (_fighter.Data.GetMetaLevel() >= this.GetMaxGladiatorLevel())
            {
                return new ActionError(false, "NEED_TO_UPGRADE_TRAINING_BUILDING_ERROR");
            }
        }
        else if (_fighter.Data.training >= FighterManager.Instance.maxTraining)
        {
            return new ActionError(false, "GLADIATOR_MAX_TRAINING_ERROR");
        }

        ActionError common = this.CheckCommonConditions(_fighter, levelUp ? TaskTypes.LEVELING_UP : TaskTypes.TRAINING);
        // A failed common check, or a call without the resource check, returns the common result
        // unchanged.
        if (!common.canDoAction || !_checkResources)
        {
            return common;
        }
        FENLAREXResourcesCollection cost = levelUp ? this.GetLevelingUpCost(_fighter, 0) : this.GetTrainingCost(_fighter);
        // Only the cost's single type and quantity are checked.
        if (!FENLAREXResourcesManager.Instance.HasEnoughResource(cost.type, cost.quantity))
        {
            return new ActionError(false, "NOT_ENOUGH_RESOURCES_ERROR");
        }
        return common;
    }

    /// <summary>
    /// From the promote window this levels the fighter up; from anywhere else it trains it.
    /// </summary>
    public void DoAction(CityFighter _fighter, string _context)
    {
        // Resources are not checked here.
        ActionError check = this.CanDoAction(_fighter, _context, false);
        if (!check.canDoAction)
        {
            // The error text is localized with the localized building name as its argument.
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(check.errorMsg, RebornLocalization.Get(this.nameKey)));
            return;
        }
        if (_context == PROMOTE_CONTEXT)
        {
            this.StartAction(_fighter, TaskTypes.LEVELING_UP, new FENLAREXResourcesCollection[] { this.GetLevelingUpCost(_fighter, 0) }, this.GetComponent<TrainingLevelUpTraskProperty>());
        }
        else
        {
            this.StartAction(_fighter, TaskTypes.TRAINING, new FENLAREXResourcesCollection[] { this.GetTrainingCost(_fighter) }, this.GetComponent<TrainingTaskProperty>());
        }
    }
}
