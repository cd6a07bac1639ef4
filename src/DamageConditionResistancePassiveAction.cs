/*
 * At start, registers each configured damage reduction modifier on the executer's stats with its
 * base chance multiplier set to Action.value. EndAction unregisters the same entries, and the
 * HasFinished guard limits that to one pass.
 */
using UnityEngine;

public class DamageConditionResistancePassiveAction : PassiveActionController
{
    public DamageReductionModifierSO.DamageReductionModifierSV[] damageReductions;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        foreach (var item in damageReductions)
        {
            // The configured entries themselves are changed, so the multiplier stays on them after
            // registration.
            item.baseChanceMultiplier = Action.value;
            Executer.MyStats.RegisterDamageReductionModifier(item, 0);
        }
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            foreach (var item in damageReductions)
            {
                item.baseChanceMultiplier = Action.value;
                Executer.MyStats.UnregisterDamageReductionModifier(item, 0);
            }
        }

        base.EndAction();
    }
}
