/*
 * A charge skill. It plays its animation and registers a hit callback with the executer's
 * AnimationNotifier. On the hit it builds an attack result with Action.value push cells, applies
 * damage scaled by damageMultiplier, and either pushes the target and waits for the push to end or
 * ends at once. Being attacked while charging also ends it. It does not call the base
 * StartExecutingAction, so AlreadyStarted, the callback, the sound, OnActionStarts and the removal
 * subscription are not set here.
 */
using System;
using Settworks.Hexagons;
using Facebook.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public class ChargeActionController : ActionController
{
    public float damageMultiplier = 0.5f;

    /// <summary>
    /// Life-fraction thresholds used in the AI weighting, read as lifeUmbral1 above lifeUmbral2.
    /// </summary>
    public float lifeUmbral1ForSkillAI = 0.5f;
    public float lifeUmbral2ForSkillAI = 0.2f;
    #region PUBLIC METHODS

    public override void StartExecutingAction(System.Action _callback)
    {
        PlayActionAnim();

        Executer.MyCombatStatistics.attacksDone++;
        Executer.OnAttackReceived += Executer_OnAttackReceived;
        // Snaps the executer to the 3D position of its current hex.
        Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());

        AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
        notifier.RegistreSkillHitCallback(
            () =>
            {
                // The hit can arrive after this object is destroyed; Unity's null check skips it
                // then.
                if (this == null) { return; }
                AbstractFighter.AttackResult result =  Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
                result.pushedCells = (int) Action.value;

                Executer.CheckAttackResultTable(ref result);
                // Example: 40 damage with the default multiplier deals 20, and a value of 2 pushes
                // two cells.
                Target.ApplyDamage(Executer, result.attackType, result.damage * damageMultiplier, false, true, Target.GetHitAnimation(result));

                if (result.pushedCells > 0)
                {
                    Target.ChangeStateToPush(result);
                    // if push not 0 -> register to push end!
                     Target.Fsm.OnStateChange += Target_Fsm_OnStateChange;
                }
                else
                {
                    EndAction();
                }
            });

    }

    /// <summary>
    /// Fires when the pushed target leaves PushedState, or moves from EndStepState to IdleState. It
    /// unsubscribes and ends the charge.
    /// </summary>
    private void Target_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_oldState.GetType() == typeof (AbstractFighter.PushedState))
        {
            AbstractFighter target = _oldState.owner as AbstractFighter;
            target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            EndAction();
        }
        else if (_oldState.GetType() == typeof (AbstractFighter.EndStepState) &&
                 _newState.GetType() == typeof (AbstractFighter.IdleState))
        {
            AbstractFighter target = _oldState.owner as AbstractFighter;
            target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            EndAction();
        }
    }

    private void Executer_OnAttackReceived(AbstractFighter _other ,AttackTypes _attackType, float _totalDamage)
    {
        
        // An attack on the executer before the hit ends the charge early.
        EndAction();
    }


    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        int weight = 0;
        float targetPushMultiplier = _target.GetStatValue(StatType.PUSH_MULTIPLIER);


        bool canInflictDmg = (targetPushMultiplier != 0 && _executer.CanAttackTo(_target));

        // A target under 10% life returns int.MaxValue before any other check, even one that
        // cannot be attacked.
        if (_target.MyLifeModule.GetPercentage() < 0.1f)
        {
            return int.MaxValue;
        }
        if (!canInflictDmg)
        {
            return int.MinValue;
        }


        // Being behind the target scores the maximum weight of 2.
        if (_executer.IsBack(_target))
        {
            weight = 2;
        }


        if (weight != 2)
        {
            Vector3 direction = (_target.transform.position - _executer.transform.position);
            direction = direction.normalized;
            Quaternion rotation = Quaternion.LookRotation(direction);


            // Both hexes are queried from the target's hex using the executer-to-target yaw, once
            // with 1 and once with 2. A non-floor cell at either one scores 2.
            HexCoord potentialBackPoint = FENLAREXGrid.GetHexForwardPoint(rotation.eulerAngles.y, _target.GetPoint(), 0, 1);
            HexCoord potentialBackPoint2 = FENLAREXGrid.GetHexForwardPoint(rotation.eulerAngles.y, _target.GetPoint(), 0, 2);

            FENLAREXGrid grid = CombatManager.Instance.Grid;


            if (grid.IsInsideGrid(potentialBackPoint))
            {

                FENLAREXGridCell cell = grid.GetCell(potentialBackPoint);
                if (cell.celltype != FENLAREXGridCell.CellTypes.FLOOR)
                {
                    weight = 2;
                }
            }

            if (weight != 2)
            {
                if (grid.IsInsideGrid(potentialBackPoint2))
                {

                    FENLAREXGridCell cell = grid.GetCell(potentialBackPoint2);
                    if (cell.celltype != FENLAREXGridCell.CellTypes.FLOOR)
                    {
                        weight = 2;
                    }
                }
        
                if (weight != 2)
                {
                    float percentage = _target.MyLifeModule.GetPercentage();

                    // Otherwise the score depends on target life. Example: 0.3 is below 0.5 but
                    // not below 0.2, so it scores 1.
                    if (percentage < lifeUmbral2ForSkillAI)
                    {
                        weight = 2;
                    }
                    else if (percentage < lifeUmbral1ForSkillAI)
                    {
                        weight =  1;
                    }
                    else
                    {
                        weight = 0;
                    }
                }
            }  
        }

        return weight;
    }

    protected override void EndAction()
    {
        // Runs before base.EndAction sets hasFinished, so the unsubscribe happens only on the
        // first call.
        if (!HasFinished())
        {
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
        }
        base.EndAction();
    }

    public override bool CanBeInterrupted()
    {
        return true;
    }
    #endregion


}
