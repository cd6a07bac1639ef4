/*
 * Stacks a stat factor on the executer for each death on the chosen side: allies when
 * boostWhenAllyDie is set, enemies otherwise. Each qualifying kill raises the counter, cancels the
 * previous factor with its reciprocal and applies the larger one.
 */
using UnityEngine;

public class FighterDiesBoostAction : PassiveActionController
{
    public FighterStatSO stat;
    public bool boostWhenAllyDie;
        
    /// <summary>
    /// Counts the qualifying deaths seen since the action started.
    /// </summary>
    int deadCounter;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        AbstractFighter.OnKilled += AbstractFighter_OnKilled;
    }

    void OnDestroy()
    {
        AbstractFighter.OnKilled -= AbstractFighter_OnKilled;
    }

    void AbstractFighter_OnKilled(AbstractFighter _killedFighter)
    {
        var isRightSideTeam = false;
        if (boostWhenAllyDie)
        {
            isRightSideTeam = _killedFighter.IsPlayer ==Executer.IsPlayer;
        }
        else
        {
            isRightSideTeam = _killedFighter.IsPlayer != Executer.IsPlayer;
        }

        if(!isRightSideTeam)
            return;

        deadCounter++;
        if(deadCounter > 0)
        {
            // With a value of 1.1, the second death removes 1.1 and applies 1.2. On the first
            // death the previous factor is 1, whose reciprocal is also 1.
            var previous = GetBoostValue(deadCounter -1);
            if(previous != 0)
                Executer.MyStats.ModifyStat(stat.statType, 1/previous, false);

            var value = GetBoostValue(deadCounter);
            Executer.MyStats.ModifyStat(stat.statType, value, false);

            Refresh(true); // Al menos una vez lo refresca
        }
            
    }

    float GetBoostValue(int _quantity)
    {
        if (_quantity < 0)
            _quantity = 0;

        // Grows linearly by value minus 1 per death, starting from 1. Negative counts are treated
        // as zero.
        return 1 + (Action.value - 1) * _quantity;
    }

    public override string GetReadableEffect(bool _positive)
    {
        // Reports the boost above 1, for example 0.2 after two deaths at 1.1.
        var value = GetBoostValue(deadCounter);
        var result = 0f;
        if(value != 0)
            result =  value - 1;
                
        return result.ToString();
    }
}
