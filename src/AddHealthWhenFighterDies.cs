/*
 * Subscribes to the global kill event when started and reacts to every later death. The executer's
 * own death ends the action. Otherwise, each kill on the executer's own side (when allies is set)
 * or on the opposing side (when it is not) heals the executer by a fraction of its own maximum
 * life. The handler is removed in OnDestroy.
 */
using UnityEngine;
using System;

public class AddHealthWhenFighterDies : PassiveActionController
{
    /// <summary>
    /// When true, only deaths on the executer's side heal. When false, only deaths on the other
    /// side do.
    /// </summary>
    public bool allies;

    public override void StartExecutingAction( System.Action _callback)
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
        // The executer's own death ends the action without any healing.
        if (_killedFighter == Executer)
        {
            EndAction();
        }
        else
        {
            //I dont give health if I'm dead
            if(Executer.IsDead())
            {
                EndAction();
                return;
            }
            
            if (_killedFighter.IsPlayer == Executer.IsPlayer && allies)
            {
                if(Executer.MyLifeModule.GetPercentage() < 1)
                {
                    FENLAREXLabelManager.Instance.SetNextImageForLabel(Executer.transform, PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.LIFE);
                }
                 
                // The label is shown only below full life, but the life is added either way. For
                // example, a value of 0.05 with a maxLife of 300 adds 15.
                float addHealthQuantity = GetHealthQuantity();
                Executer.MyLifeModule.AddLife(addHealthQuantity);
                Refresh(true);
            }
            else if (_killedFighter.IsPlayer != Executer.IsPlayer && !allies)
            {
                
                if(Executer.MyLifeModule.GetPercentage() < 1)
                {
                    FENLAREXLabelManager.Instance.SetNextImageForLabel(Executer.transform, PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.LIFE);
                }
                    
                float addHealthQuantity = GetHealthQuantity();
                Executer.MyLifeModule.AddLife(addHealthQuantity);
                Refresh(true);
            }
        }
    }

    public override string GetReadableEffect(bool _positive)
    {
        string result = string.Empty;
        if(!_positive)
            result = "SKIP_LABEL";
        
        return result;
    }

    float GetHealthQuantity()
    {
        float addHealthQuantity = Action.value * Executer.MyLifeModule.maxLife;
        return addHealthQuantity;
    }
}
