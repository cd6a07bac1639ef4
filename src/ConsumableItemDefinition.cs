using System;
using UnityEngine;

/// <summary>
/// What a consumable is: its rarity, its type and the value it gives (experience, training
/// points, or health as a fraction of the maximum), with the colour to show that value in.
/// </summary>
[Serializable]
public class ConsumableItemDefinition : GenericItemDefinition
{
    public Rarity rarity;
    public ConsumableType type;
    public float value;
    public Color valueColor = Color.white;

    public ConsumableItemDefinition()
    {
    }

    public ConsumableItemDefinition(ConsumableItemDefinition _source)
    {
        this.itemKey = _source.itemKey;
        this.itemName = _source.itemName;
        this.slotType = _source.slotType;
        this.is2D = _source.is2D;
        this.rarity = _source.rarity;
        this.type = _source.type;
        this.value = _source.value;
        this.valueColor = _source.valueColor;
    }

    /// <summary>
    /// The value as shown: health as a percentage ("+25%"), anything else as a number ("+500").
    /// </summary>
    public string GetFormattedValue()
    {
        if (this.type == ConsumableType.HEALING)
        {
            return string.Format("+{0}%", Mathf.RoundToInt(this.value * 100f));
        }
        return string.Format("+{0}", Mathf.RoundToInt(this.value));
    }
}
