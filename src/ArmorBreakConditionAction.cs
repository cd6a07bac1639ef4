/*
 * While the condition lasts, it changes the target's damage multiplier and shows the condition
 * icon on the target's damage label for each attack received. Applying passes the condition value
 * to ModifyDamageMultiplier and subscribes to OnAttackReceived; removal unsubscribes and passes a
 * mirrored value.
 */
using UnityEngine;

public class ArmorBreakConditionAction : AbstractDamageConditionAction
{
    private float damageMultiplier = 1f;

    /// <summary>
    /// The attack handler receives no target or condition, so these fields hold the ones from the
    /// most recent apply for it to use.
    /// </summary>
    AbstractFighter target;
    DamageCondition.DamageConditionSerializable condition;

    public override void ConditionAppliedAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {
        _target.OnAttackReceived += _target_OnAttackReceived;

        damageMultiplier = _condition.GetValue();
        target = _target;
        condition = _condition;
        
        _target.ModifyDamageMultiplier(damageMultiplier);
    }

    public override void ConditionTurnStepAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {
        
    }

    public override void RemoveCondition(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {
        _target.OnAttackReceived -= _target_OnAttackReceived;
        // Mirrors the applied value around 1: 1.5 gives 0.5, and 0.8 gives 1.2.
        float revertedDamageMultiplier = 1 + ( 1 - damageMultiplier);
        _target.ModifyDamageMultiplier(revertedDamageMultiplier);

    }

    private void _target_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        FENLAREXLabelManager.Instance.SetNextImageForLabel(target.transform, condition.damageCondition.icon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);
    }
}
