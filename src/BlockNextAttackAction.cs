/*
 * While the action runs, the target's resetAttackerAttackPointsWhenBlock flag is cleared. Its
 * earlier value is saved at start and restored after the base EndAction runs.
 */
using System;
using Settworks.Hexagons;
using Facebook.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public class BlockNextAttackAction : ModifyNextAttackReceivedAction
{
    bool originalResetAttackPointsValue;



    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        originalResetAttackPointsValue = Target.resetAttackerAttackPointsWhenBlock;
        Target.resetAttackerAttackPointsWhenBlock = false;
    }

    protected override void EndAction()
    {
        base.EndAction();
        // This runs on every EndAction call, because only the base guards with hasFinished.
        Target.resetAttackerAttackPointsWhenBlock = originalResetAttackPointsValue;
    }
}
