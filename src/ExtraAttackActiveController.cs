/*
 * Grants automatic successes: for the first Action.value success calculations after initialization
 * it returns 1, then it passes the calculated value through until EndAction unsubscribes.
 */
using UnityEngine;

public class ExtraAttackActiveController : ModifyConsumablePointsAction
{
    private int attacksCounter = 0;

    public override void InitializeAction(SerializableAction _action, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition)
    {
        base.InitializeAction(_action, _executer, _target, _targetPosition);
        Executer.OnSuccesesCalculated += Executer_OnSuccesesCalculated;
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            Executer.OnSuccesesCalculated -= Executer_OnSuccesesCalculated;
        }

        base.EndAction();
    }

    private int Executer_OnSuccesesCalculated(int _currentSuccess, AbstractFighter _target)
    {
        // The int counter is compared with the value, so an Action.value of 1.5 allows two calls.
        if (attacksCounter < Action.value)
        {
            attacksCounter++;
            return 1;
        }

        return _currentSuccess;
    }
}
