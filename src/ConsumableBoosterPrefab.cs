using System;
using UnityEngine;

/// <summary>
/// A booster: used from the storehouse (with no fighter), it starts a timed global effect of its
/// boosterType through the BoosterManager.
/// </summary>
public class ConsumableBoosterPrefab : ConsumableItemPrefab
{
    public ConsumableBooster consumableDef;

    /// <summary>
    /// A booster's definition: its kind and how long it lasts.
    /// </summary>
    [Serializable]
    public class ConsumableBooster : ConsumableItemDefinition
    {
        public BoosterType boosterType;
        public float durationHours;

        public ConsumableBooster()
        {
            this.type = ConsumableType.BOOSTER;
        }

        public ConsumableBooster(ConsumableItemDefinition _definition) : base(_definition)
        {
            this.type = ConsumableType.BOOSTER;
        }

        public TimeSpan GetDuration()
        {
            return TimeSpan.FromHours(this.durationHours);
        }

        /// <summary>
        /// The duration in hours, without decimals when whole ("24", "1.5").
        /// </summary>
        public string GetFormmatedDuration()
        {
            return this.durationHours.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public override void CopyInfo(GenericItemDefinition _info)
    {
        ConsumableBooster booster = _info as ConsumableBooster;
        this.consumableDef = booster != null ? booster : new ConsumableBooster((ConsumableItemDefinition)_info);
    }

    public override GenericItemDefinition GetItemDefinition()
    {
        return this.consumableDef;
    }

    public override ConsumableItemDefinition GetConsumableItemDefinition()
    {
        return this.consumableDef;
    }

    public ConsumableBooster GetBoosterItemDefinition()
    {
        return this.consumableDef;
    }

    /// <summary>
    /// Starts the booster; the fighter is not used (BoosterManager.OnBoosterActive tells the
    /// listeners, as no fighter received it).
    /// </summary>
    public override void UseConsumable(CityFighter _fighter)
    {
        BoosterManager.Instance.ActivateBooster(this);
        EventTracker.Instance.ItemActioned("Storehouse", this.infoPrefabPath, this.consumableDef.type.ToString());
    }
}
