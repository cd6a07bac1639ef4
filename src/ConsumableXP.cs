using System;

/// <summary>
/// The definition of an experience potion: value is the experience it gives.
/// </summary>
[Serializable]
public class ConsumableXP : ConsumableItemDefinition
{
    public ConsumableXP()
    {
        this.type = ConsumableType.XP;
    }

    public ConsumableXP(ConsumableItemDefinition _definition) : base(_definition)
    {
        this.type = ConsumableType.XP;
    }
}
