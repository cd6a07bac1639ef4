/*
 * A jump skill that, after the base hit, deals one front-facing hit to the target. The damage is
 * the generated damage times Action.value, with no push.
 */
using System;
using Settworks.Hexagons;
using Facebook.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public class AttackWithJumpNormal : JumpBaseAction {

    #region OVERRIDEN METHODS 
    protected override void HitAction()
    {
        base.HitAction();
        var damageMultiplier = 1;

        AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, Target, damageMultiplier, AttackTypes.SKILL);
    
        // Example: 30 damage with value 1.5 gives 45.
        Target.ApplyDamage(Executer, result.attackType, result.damage * Action.value, false, true, AbstractFighter.HIT_ANIMATIONS.Front);



    }

    #endregion
}
