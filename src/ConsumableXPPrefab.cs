/*
 * Consumable that grants a fixed amount of fighter experience. CanBeUsed checks the fighter first
 * and returns null or an error key. UseConsumable adds the experience through FighterManager, logs
 * the action with EventTracker and calls TriggerUsedEvent.
 */
using UnityEngine;

public class ConsumableXPPrefab : ConsumableItemPrefab
{
    public const string ERROR_XP = "ERROR_XP";
    public ConsumableXP consumableDef;    
    
    public override void CopyInfo(GenericItemDefinition _info)
    {
        consumableDef = new ConsumableXP((ConsumableItemDefinition)_info);        
    }

    public override GenericItemDefinition GetItemDefinition()
    {
        return consumableDef;
    }

    public override ConsumableItemDefinition GetConsumableItemDefinition()
    {
        return consumableDef;
    }

    public override void UseConsumable(CityFighter _fighter)
    {        
        // The definition's value is truncated to an int. At the final level the grant is capped to
        // the remaining gap: value 500, relative 1000 and needed 800 give a difference of 200, so
        // 200 is added.
        int result = (int)(consumableDef.value);

        int neededExpToNextLevel = _fighter.Data.GetNeededExpToNextLevel(false);
        int relativeExpToNextLevel = _fighter.Data.GetRelativeExpToNextLevel(false);               
        int difference = relativeExpToNextLevel - neededExpToNextLevel;

        if (_fighter.Data.IsFinalLevelReached() && difference < result)
        {
            result = difference;
        }
    
        FighterManager.Instance.AddExp(_fighter.Data, result, true);
        EventTracker.Instance.ItemActioned("FighterWindow", infoPrefabPath, consumableDef.type.ToString());

        TriggerUsedEvent(consumableDef.type, _fighter);
    }

    public override string CanBeUsed(CityFighter _fighter)
    {
        string result = null;

        int neededExpToNextLevel = _fighter.Data.GetNeededExpToNextLevel(false);
        int relativeExpToNextLevel = _fighter.Data.GetRelativeExpToNextLevel(false);
        int difference = relativeExpToNextLevel - neededExpToNextLevel;

        // Use is blocked at max level, or at the final level when no gap is left (difference zero
        // or negative). Otherwise the null result means the item is usable.
        if (_fighter.Data.IsMaxLevelReached() || (_fighter.Data.IsFinalLevelReached() && difference <= 0))
        {
            result = ERROR_XP;
        }

        return result;
    }    
}
