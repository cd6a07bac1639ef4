/*
 * On each turn step, deals damage equal to a fraction of the target's max life and credits it to
 * the executer; applying and removing do nothing.
 */
using UnityEngine;

public class BleedConditionAction : AbstractDamageConditionAction
{
    public override void ConditionAppliedAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {

    }

    public override void ConditionTurnStepAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {
        // Value 0.05 on 300 max life deals 15 per step, sent as DAMAGE_CONDITION attack damage of
        // the BLEED type.
        float damage = _target.MyLifeModule.maxLife * _condition.GetValue();
        _target.ApplyDamage(_executer, AttackTypes.DAMAGE_CONDITION, damage, false, false, AbstractFighter.HIT_ANIMATIONS.Front, DamageTypes.BLEED);
    }

    public override void RemoveCondition(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {

    }

}
