/*
 * Heals the target by a fraction of the executer's maximum life, then ends at once. If the target
 * is already at full life, neither the label nor the life changes.
 */
using UnityEngine;
using System;

public class AddHealthPassiveAction : PassiveActionController
{
    public GameObject specialParticleSystem;

    public override void StartExecutingAction( System.Action _callback)
    {    
        base.StartExecutingAction(_callback);
       
        float addHealthQuantity = GetHealthQuantity();


        if(Target.MyLifeModule.GetPercentage() < 1)
        {
            FENLAREXLabelManager.Instance.SetNextImageForLabel(Target.transform, PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.LIFE);

            if(specialParticleSystem != null)
                ParticleSystemManager.Instance.Emit(specialParticleSystem, Executer.transform.position, true);

            Target.MyLifeModule.AddLife(addHealthQuantity);
        }

        EndAction();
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
        // Action.value works as a fraction. For example, 0.1 with a maxLife of 200 gives 20 life.
        float addHealthQuantity = Action.value * Executer.MyLifeModule.maxLife;
        return addHealthQuantity;
    }
}
