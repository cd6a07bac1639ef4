/*
 * Adjusts the executer's follow-up attacks, meaning those whose successive attack counter is above
 * 1, before they land. The handler is hooked at start and unhooked once in EndAction.
 */
using UnityEngine;

public class ExtraAttackPassiveAction : PassiveActionController
{
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Executer.OnPreAttack += HandleOnPreAttack;
    }

    protected override void EndAction()
    {
        if (! HasFinished())
        {
            Executer.OnPreAttack -= HandleOnPreAttack;
        }

        base.EndAction();
    }

    AbstractFighter.AttackResult HandleOnPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        // A follow-up counter becomes a plain block with no damage modifier, push or flee points.
        // Every follow-up's damage is then scaled, for example 30 by 0.5 down to 15.
        if (_attackResult.succesiveAttacksCounter > 1 && _attackResult.attackType == AttackTypes.COUNTER)
        {
            _attackResult.attackType = AttackTypes.BLOCK;
            _attackResult.damageModifier = 0;
            _attackResult.pushedCells = 0;
            _attackResult.fleePoints = 0;
        }

        if (_attackResult.succesiveAttacksCounter > 1)
        {
            _attackResult.damage *= Action.value;
        }


        return _attackResult;
    }
}
