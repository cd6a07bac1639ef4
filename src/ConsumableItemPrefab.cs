using System;
using UnityEngine;

/// <summary>
/// The info prefab of a consumable: applies it to a city fighter and tells the views when one
/// was used.
/// </summary>
public abstract class ConsumableItemPrefab : GenericItemPrefab
{
    public static event Action<ConsumableType, CityFighter> OnConsumableUsed;

    public Sprite consumableIcon;

    public abstract ConsumableItemDefinition GetConsumableItemDefinition();

    public abstract void UseConsumable(CityFighter _fighter);

    /// <summary>
    /// Null when the consumable can be used on the fighter, otherwise the error's localization key.
    /// </summary>
    public virtual string CanBeUsed(CityFighter _fighter)
    {
        return null;
    }

    public override Rarity GetRarity()
    {
        return this.GetConsumableItemDefinition().rarity;
    }

    public void TriggerUsedEvent(ConsumableType _type, CityFighter _fighter)
    {
        if (OnConsumableUsed != null)
        {
            OnConsumableUsed(_type, _fighter);
        }
    }
}
