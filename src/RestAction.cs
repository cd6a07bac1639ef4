/*
 * Grants skill points equal to Action.value to the executer's side. This happens immediately when
 * ShouldInterrupt holds, or else at the executer's next turn step. After a 1.5 second delay it
 * ends the executer's step and the action. EvaluateWeightForAI judges whether resting helps by
 * checking whether allies' other skills are short of points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RestAction : ActionController
{
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        // Immediate only on the executer's own turn, with at least half its movement points and
        // all its attack points left. Otherwise it waits for its next step.
        bool inmediate = ShouldInterrupt();
        if(inmediate)
            ApplySkill();
        else
        {
            TryPlayAnimHelper(this, true);
            TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
        }
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;
        }
        base.EndAction();
    }
    /// <summary>
    /// Fires for every fighter's step; only the executer's own step applies the skill.
    /// </summary>
    void HandleOnTurnStepStarts(ITurnTarget _target)
    {
        if (_target == Executer)
            ApplySkill();
    }

    void ApplySkill()
    {
        PlayActionAnim(false);
        if(Executer.IsPlayer)
            CombatManager.Instance.skillPointsManagerPlayer.AddSkillPoints((int)Action.value, false);
        else
            CombatManager.Instance.skillPointsManagerEnemy.AddSkillPoints((int)Action.value, false);

        // The context must hold the ActiveSkillSO under the "Skill" key; its icon is shown on the
        // label.
        ActiveSkillSO skillSO = context["Skill"]  as ActiveSkillSO;
        string label = RebornLocalization.Get("SKILL_POINTS_SKILL_LABEL", "+" + (int)Action.value);
        FloatingLabelManager.Instance.ShowLabel(label, Executer.transform, 1.0f, false, skillSO.spriteIcon);
        StartCoroutine(CustomDelay(1.5f));//So other labels (like float label) have time to appear and disappear
    }

    IEnumerator CustomDelay(float _time)
    {
        yield return new WaitForSeconds(_time);
        Refresh(false);
        Executer.EndStep();
        EndAction();
    }

    public override string GetReadableEffect(bool _positive)
    {
        if (_positive)
            return "1";
        else
            return "0";

    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {

        //Don't use skill while fighting
        if(_executer.Fsm.GetCurrentState() == _executer.fightingState)
            return int.MinValue;

        //Don't use skill if isn't my turn
        if(CombatManager.Instance.TurnsManager.StepTarget != _executer)
            return int.MinValue;

        //Don't use skill if there is any other skill of this type
        List<ActionController> similarActions = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);
        if (similarActions != null && similarActions.Count > 0)
            return int.MinValue;

        // Starts one above int.MinValue, so when no skill is short of points the result still
        // differs from the rejection value.
        int bestAction = int.MinValue+1;

        SkillsManager skillsManager = CombatManager.Instance.SkillsManager;
        SkillPointsManager skillPointsManager = _executer.IsPlayer ? CombatManager.Instance.skillPointsManagerPlayer : CombatManager.Instance.skillPointsManagerEnemy;
        AbstractFighter[] allFighters = CombatManager.Instance.GetFighters(_executer.IsPlayer);
        foreach (AbstractFighter f in allFighters)
        {
            // The pool is read per fighter and never reduced inside the loop, so each skill is
            // compared against the full pool.
            int skillPoints = skillPointsManager.SkillPoints;
            foreach (ActiveSkillSO skill in f.activeSkills) {

                if (_activeSkill.ID() == skill.ID())
                    continue;

                int finalCost = skillsManager.GetSkillFinalCost(f, skill);
                int remainderPoints = skillPoints - finalCost;
                if(remainderPoints < 0) //The skill point manager doesn't have enough points for this actual skill
                {
                    // The threshold uses this rest skill's own value at the target's level, or
                    // level 0 when the target has no data.
                    int targetSkillLevel = !_target.HasData() ? 0 : _target.Data.GetSkillLevel(_activeSkill.ID(), false, false);
                    SerializableAction action = _activeSkill.GetAcion(targetSkillLevel);

                    // Example with a rest value of 4: a skill needing 3 more points than available
                    // (3 > 2) scores 2 and skips the fighter's remaining skills. A shortfall of 1
                    // or 2 scores 1.
                    if(Mathf.Abs(remainderPoints) > action.value / 2) //The difference between available points and needed points is too high
                    {
                        bestAction = Mathf.Max(bestAction, 2);
                        break;
                    }

                    bestAction = Mathf.Max(bestAction, 1);
                }
            }
        }

        return bestAction;
    }


    public override bool ShouldInterrupt()
    {
        int conMV = Executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
        int conAP = Executer.GetConsumableStatPoints(StatType.ATTACK_POINTS);

        int totalMV = (int)Executer.GetStatValue(StatType.MOVEMENT_POINTS);
        int totalAP = (int)Executer.GetStatValue(StatType.ATTACK_POINTS);
        // With 7 total movement points the half is 3.5, so 4 remaining passes and 3 does not.
        bool res = conMV >= totalMV / 2f && conAP == totalAP;
        return res && Executer.IsMyTurn();
    }
}
