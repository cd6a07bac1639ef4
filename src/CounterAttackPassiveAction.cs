/*
 * Subscribes to attacks the executer receives when it starts and detaches in EndAction. The
 * HasFinished check means the detach runs only while the action has not yet finished.
 */
using UnityEngine;
using Settworks.Hexagons;

public class CounterAttackPassiveAction : PassiveActionController
{
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Executer.OnAttackReceived += HandleOnAttackReceived;
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            Executer.OnAttackReceived -= HandleOnAttackReceived;
        }

        base.EndAction();
    }

    void HandleOnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
    }
}
