/*
 * Dash that hits and pushes: the hit deals damage scaled by damageMultiplier and pushes Target by
 * Action.value cells. The action ends only once both the push and the return leg are done, or when
 * the target dies. It turns off the base class's ending on arrival and watches Target's state
 * machine to learn when the push finishes.
 */
using Settworks.Hexagons;
using System;
using UnityEngine;
public class DashActionWithPush : DashAction {
    /// <summary>
    /// Supplies the AI weight in EvaluateWeightForAI, so it has to be assigned.
    /// </summary>
    public ChargeActionController chargeAction;
    bool pushEnded = false;
    public float damageMultiplier = 0.5f;
    public DashActionWithPush(){}
    public override void StartExecutingAction(Action _callback) {
        base.StartExecutingAction(_callback);
        // Set after the base start so that arrival only flags returnToPositionCompleted; Update
        // below ends the action.
        endActionWhenReturnToPosition = false;
        Executer.GetComponent<AnimationNotifier>().RegistreSkillHitCallback(() => {
            if (this == null) {
                return;
            }
            HitAction();
        });
    }
    private void HitAction() {
        Executer.MyCombatStatistics.attacksDone++;

        int hexDistanceTarget = HexCoord.Distance(validTargetPoint, Target.GetPoint());

        if (hexDistanceTarget == 1) { // Si el target esta a distancia de combate le hace daño
            if (this == null) {
                return;
            }
            AbstractFighter.AttackResult attackResult = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);

            // The cast truncates, so an Action.value of 2.7 pushes 2 cells; CheckAttackResultTable
            // receives the result by ref and may still change the count.
            attackResult.pushedCells = (int)Action.value;


            Executer.CheckAttackResultTable(ref attackResult);

            Target.ApplyDamage(Executer, attackResult.attackType, attackResult.damage * damageMultiplier, false, true, Target.GetHitAnimation(attackResult));


            if (attackResult.pushedCells > 0) {
                Target.ChangeStateToPush(attackResult);
                Target.Fsm.OnStateChange += Target_Fsm_OnStateChange;
            } else {
                pushEnded = true;
            }
        } else {
            pushEnded = true;
        }

        ReturnToPosition();
    }

    protected override void Update () {
		base.Update ();

        if ((pushEnded && returnToPositionCompleted) || Target.IsDead()) {
            EndAction();
        }
	}

    /// <summary>
    /// The push counts as finished when the target leaves PushedState, or goes from EndStepState to
    /// IdleState; in either case the handler removes itself.
    /// </summary>
    private void Target_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState) {
        if (_oldState.GetType() == typeof(AbstractFighter.PushedState)) {
            var _fighter = _oldState.owner as AbstractFighter;
            _fighter.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            pushEnded = true;
        } else if (_oldState.GetType() == typeof(AbstractFighter.EndStepState) && _newState.GetType() == typeof(AbstractFighter.IdleState)) {
            var _fighter = _oldState.owner as AbstractFighter;
            _fighter.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            pushEnded = true;
        }
    }
    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger) {


        return chargeAction.EvaluateWeightForAI(_executer, _target, _position, _activeSkill, _trigger);
    }
}
