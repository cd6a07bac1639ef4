/*
 * Base for condition effect components: each subclass reacts when a condition is applied, on each
 * turn step and on removal, and gets the condition entry, its executer and its target.
 */
using UnityEngine;

public abstract class AbstractDamageConditionAction : MonoBehaviour
{
    public abstract void ConditionAppliedAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target);

    public abstract void ConditionTurnStepAction(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target);

    public abstract void RemoveCondition(DamageCondition.DamageConditionSerializable _condition, AbstractFighter _executer, AbstractFighter _target);
}
