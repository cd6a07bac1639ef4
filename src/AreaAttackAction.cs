/*
 * A jump skill that strikes every opposing fighter on the hexes next to the executer. Each hit
 * builds an attack result and scales its damage. Depending on actionValueIsPushCells, Action.value
 * is either the number of push cells or a damage multiplier. In push mode the action counts pushed
 * fighters, follows their state-machine changes and ends only when the last push completes;
 * otherwise it ends right after the hits. The AI weighting scores a candidate landing hex by how
 * many pushable opponents surround it.
 */
using System;
using Settworks.Hexagons;
using Facebook.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public class AreaAttackAction : JumpBaseAction {

    public float endActionDelayAfterHit = 0f;

    /// <summary>
    /// Applied only in push mode, where Action.value is used for the push instead of damage.
    /// </summary>
    public float damageMultiplier = 0.5f;
    public bool actionValueIsPushCells = true;
    /// <summary>
    /// Number of pushed fighters whose push has not yet finished; the state-change handler counts
    /// it down to zero.
    /// </summary>
    private int expectedPushes = 0;

    #region OVERRIDEN METHODS 


    public override void InitializeAction(ActionController.SerializableAction _action, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition)
    {
        base.InitializeAction(_action, _executer, _target, _targetPosition);
        isAreaAttack = true;
    }

    protected override void HitAction()
    {
        HexCoord executerPosition = Executer.GetPoint();

        FENLAREXGrid grid = CombatManager.Instance.Grid;

        Executer.MyCombatStatistics.attacksDone++;
        foreach (var pos in executerPosition.Neighbors())
        {
            var isInside = grid.IsInsideGrid(pos);
            if (isInside)
            {
                FENLAREXGridCell cell = grid.GetCell(pos);
                // The query uses the opposite of the executer's side flag.
                AbstractFighter fighterToAttack = cell.GetFighterIfAny(!Executer.IsPlayer);
                if (fighterToAttack != null)
                {
                    // The base result is generated unscaled; scaling happens below.
                    var DAMAGE_MULT = 1;

                    AbstractFighter.AttackResult result = Executer.fightingState.GenerateAttackResult(Executer, fighterToAttack, DAMAGE_MULT, AttackTypes.SKILL);
                    int pushValue = 0;
                    float maxDamage = result.damage;

                    // Example: damage 40 with value 2 in push mode gives a 2-cell push and 40 ×
                    // 0.5 = 20 damage. With push mode off and value 1.5, the result is 60 damage
                    // and no push.
                    if (actionValueIsPushCells)
                    {
                        pushValue = (int) Action.value;
                        maxDamage *= damageMultiplier;
                    }
                    else
                    {
                        maxDamage *= Action.value;
                    }


                    result.pushedCells = pushValue;
                    // The result is passed by ref and may be changed, so the push check below
                    // reads result.pushedCells rather than pushValue.
                    Executer.CheckAttackResultTable(ref result);
                    AbstractFighter.HIT_ANIMATIONS hit_anim = Executer.GetHitAnimation(Target, AttackTypes.SKILL, pushValue);
                    fighterToAttack.FighterMovementRotation.LookAtPoint(TargetPosition, true);
                    fighterToAttack.ApplyDamage(Executer, result.attackType, maxDamage, false, true, hit_anim);

                    // if attack was deadly, there is no point ;)
                    if (!fighterToAttack.IsDead())
                    {
                        // Only fighters that survived and were actually pushed are counted as
                        // pending.
                        if (result.pushedCells > 0)
                        {
                            fighterToAttack.ChangeStateToPush(result);
                            expectedPushes++;

                            if (actionValueIsPushCells)
                            {

                                // Handlers are attached only in push mode, because only then does
                                // the action wait for pushes to finish.
                                fighterToAttack.Fsm.OnStateChange += Target_Fsm_OnStateChange;
                            }
                        }
                    }
                }
            }
        }

        // The action ends now when push mode is off or nobody was pushed; otherwise the last
        // finished push ends it.
        if (!actionValueIsPushCells || expectedPushes == 0f)
        {
            EndAction();
        }
        
    }

    /// <summary>
    /// A push counts as complete when the fighter leaves PushedState, or moves from EndStepState to
    /// IdleState. Example: with three fighters pushed, the third to finish calls EndAction.
    /// </summary>
    private void Target_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        if (_oldState.GetType() == typeof(AbstractFighter.PushedState))
        {
            AbstractFighter target = _oldState.owner as AbstractFighter;
            target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            expectedPushes--;
            if (expectedPushes == 0)
            {
                EndAction();
            }
        }
        else if (_oldState.GetType() == typeof(AbstractFighter.EndStepState) && _newState.GetType() == typeof(AbstractFighter.IdleState))
        {
            AbstractFighter target = _oldState.owner as AbstractFighter;
            target.Fsm.OnStateChange -= Target_Fsm_OnStateChange;
            expectedPushes--;
            if (expectedPushes == 0)
            {
                EndAction();
            }
        }
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill,
        SkillAIEvaluationTrigger _trigger)
    {
        int weight = 0;

        bool isGoodPosition = false;



        // The base class supplies the landing hex and whether that hex can be used.
        HexCoord point = GetValidAttackPosition(_executer, _target, _position, out isGoodPosition);

        if (!isGoodPosition)
        {
            // disallow target
            weight = int.MinValue + 1;
        }
        else
        {
            // get fighters around target
            FENLAREXGrid grid = CombatManager.Instance.Grid;

            int numEnemiesInRange = 0;
            foreach (var pos in point.Neighbors())
            {
                if (!grid.IsInsideGrid(pos)) continue;

                FENLAREXGridCell cell = grid.GetCell(pos);
                AbstractFighter fighterToAttack = cell.GetFighterIfAny(!_executer.IsPlayer);
                if (fighterToAttack != null)
                {

                    bool canBePushed = false;
                    if (!actionValueIsPushCells)
                    {
                        canBePushed = true;
                    }
                    else
                    {
                        // In push mode a fighter counts if its push multiplier is non-zero, or if
                        // it is under 10% life.
                        float pushValue = fighterToAttack.GetStatValue(StatType.PUSH_MULTIPLIER);
                        if (pushValue != 0)
                        {
                            canBePushed = true;
                        }
                        else
                        {
                            canBePushed = fighterToAttack.MyLifeModule.GetPercentage() < 0.1f;
                        }
                    }

                    if (canBePushed)
                    {
                        numEnemiesInRange++;

                    }
                }

            }

            var fighters = CombatManager.Instance.GetFighters(!_executer.IsPlayer);

            // One hit scores 0. Two hits score 2 only if the opposing side has exactly two
            // fighters, otherwise 1. Three or more hits score 2.
            if (numEnemiesInRange == 1)
            {
                weight = 0;
            }
            else if (numEnemiesInRange == 2)
            {
                weight = fighters.Length == 2 ? 2 : 1;
            }
            else if (numEnemiesInRange >= 3)
            {
                weight = 2;
            }

        }

        return weight;
    }

    #endregion
}
