/*
 * Heals a city fighter at this building. The fighter cap, healing time and cost are looked up per
 * level, from this building's arrays and from the HealingTaskProperty on the same object. Time and
 * cost are computed from the fighter's health progress. DoAction runs CanDoAction again and shows
 * the localized error on failure; otherwise it starts a HEALING task that pays a single cost
 * collection.
 */
using Reborn.TaskManaging;
using UnityEngine;

/// <summary>
/// Heals gladiators; time and cost grow with the missing health (HealingTaskProperty).
/// </summary>
public class Infirmary : ActionBuilding
{
    public int[] maxGladiatorsHealing;
    public float[] timeFactor;

    protected override int GetMaxFighters()
    {
        // Level 0 gives no healing slots. Any other level picks an entry of maxGladiatorsHealing
        // through GetLevelIndex, which is given the array's length.
        return (this.GetLevel() == 0) ? 0 : this.maxGladiatorsHealing[this.GetLevelIndex(this.maxGladiatorsHealing.Length)];
    }

    private HealingTaskProperty.HealingTaskPropertyLevels GetRequirements()
    {
        HealingTaskProperty property = this.GetComponent<HealingTaskProperty>();
        // Needs a HealingTaskProperty component on this object, which GetComponent fetches again
        // on each call.
        return property.requirements[this.GetLevelIndex(property.requirements.Length)];
    }

    protected override float GetBaseActionTime(CityFighter _fighter, TaskTypes _type)
    {
        // The level's timeFactor and the fighter's health progress are both passed in, so the base
        // time depends on the building level and on how hurt the fighter is.
        return this.GetRequirements().GetTaskTime(_fighter.GetHealthProgress(), this.timeFactor[this.GetLevelIndex(this.timeFactor.Length)]);
    }

    public FENLAREXResourcesCollection GetHealingCost(CityFighter _fighter)
    {
        return this.GetRequirements().GetTaskCost(_fighter.GetHealthProgress());
    }

    public float GetHealingTime(CityFighter _fighter)
    {
        return this.GetActionTime(_fighter, TaskTypes.HEALING);
    }

    public ActionError CanDoAction(CityFighter _fighter, string _context)
    {
        // A health progress of 1 or more means full health, so the fighter is refused before the
        // common building checks run.
        if (_fighter.GetHealthProgress() >= 1f)
        {
            return new ActionError(false, "GLADIATOR_FULL_HEALTH_ERROR");
        }
        return this.CheckCommonConditions(_fighter, TaskTypes.HEALING);
    }

    public void DoAction(CityFighter _fighter, string _context)
    {
        ActionError check = this.CanDoAction(_fighter, _context);
        if (!check.canDoAction)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(check.errorMsg));
            return;
        }
        // The cost is computed again at start and wrapped in a one-element array.
        this.StartAction(_fighter, TaskTypes.HEALING, new FENLAREXResourcesCollection[] { this.GetHealingCost(_fighter) }, this.GetComponent<HealingTaskProperty>());
    }
}
