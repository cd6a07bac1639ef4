/*
 * Heals the target once, when the condition is applied, by a fraction of its maximum life; turn
 * steps and removal do nothing.
 */
using UnityEngine;

public class AddHealthConditionAction : AbstractDamageConditionAction
{
    public override void ConditionAppliedAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {
        // Value 0.25 with 200 max life adds 50; an entry with no asset gets 1 from GetValue, which
        // heals a full max life.
        float value = _target.MyLifeModule.maxLife * _condition.GetValue();
        _target.MyLifeModule.AddLife(value);
    }

    public override void ConditionTurnStepAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {

    }

    public override void RemoveCondition(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target)
    {

    }

}
