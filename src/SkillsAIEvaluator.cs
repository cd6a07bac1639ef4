/*
 * When an AI trigger fires, decides whether one side's fighters spend skill points on an active
 * skill, and which one. Initialize must run first: it binds the side's skill points manager and
 * random stream, and disables the component at difficulty 0. SkillsEvaluation rolls against
 * difficulty and gathers weighted candidates from EvaluateSkill. It keeps only the top weight and
 * tries those candidates in random order until SkillsManager applies one. Floor skills get their
 * landing point from GetSkillPositionForFloorSkills, which reports unsuitable situations through
 * an error string.
 */
using Settworks.Hexagons;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillsAIEvaluator : MonoBehaviour
{


    /// <summary>
    /// One possible use of a skill; weight is the averaged score from EvaluateSkill that is used
    /// for ranking.
    /// </summary>
    private class SkillApplyInfo
    {
        public ActiveSkillSO activeSkill;
        public AbstractFighter executer;
        public AbstractFighter target;
        public Vector3 position;
        public int cost;
        public float weight;

        public override string ToString()
        {
            return string.Format("[SkillApplyInfo] {0} Executer:{1} Target:{2} Cost:{3} Weight:{4}", activeSkill.name, executer.name, target.name, cost, weight);
        }

    }


    /// <summary>
    /// Separate random streams for the two sides, chosen in Initialize.
    /// </summary>
    public static readonly string SEED_ID_FOR_ATTACKER = "SkillsAIEvaluatorAttacker";
    public static readonly string SEED_ID_FOR_DEFENDER = "SkillsAIEvaluatorDefender";
    /// <summary>
    /// Added to the divisor for each positive contribution; if every contribution is at most 2, the
    /// averaged weight stays at most 1.
    /// </summary>
    private static float MAX_EVALUATION_WEIGHT = 2f;
    public bool debugLog;

    public bool logInCombatLoggerToo;
    private SkillsManager skillsManager;
    private SkillPointsManager skillPointsManager;
    private string seedID;

    [Range(0, 1)]
    public float difficulty = 1f;

    public bool Initialized { get; private set; }
    public bool IsPlayer { get; private set; }

    /// <summary>
    /// Must run before any evaluation. Difficulty 0 leaves the evaluator uninitialized and
    /// disabled, so SkillsEvaluation then returns false right away.
    /// </summary>
    public void Initialize(float _difficulty, bool _isPlayer)
    {
        skillsManager = CombatManager.Instance.SkillsManager;
        IsPlayer = _isPlayer;
        difficulty = _difficulty;
        seedID = IsPlayer ? SEED_ID_FOR_ATTACKER : SEED_ID_FOR_DEFENDER;
        
        if (IsPlayer)
        {
            skillPointsManager = CombatManager.Instance.skillPointsManagerPlayer;
        }
        else
        {
            skillPointsManager = CombatManager.Instance.skillPointsManagerEnemy;
        }
        
        Initialized = difficulty != 0;
        enabled = Initialized;


        // Debug logging stays on only in the editor or with the developer menu, and combat logger
        // output also needs debugLog.
        debugLog = (DeveloperMenu.DeveloperMenuEnabled || Application.isEditor) && debugLog;
        logInCombatLoggerToo = debugLog && logInCombatLoggerToo;
    }

    public bool IsEnabled()
    {
        return enabled && Initialized;
    }

    public void Stop()
    {
        enabled = false;
    }

    /// <summary>
    /// Re-enables the component. _newDifficulty is used only when the evaluator was never
    /// initialized, for example after Initialize with difficulty 0.
    /// </summary>
    public void Resume(float _newDifficulty)
    {
        enabled = true;
        if (!Initialized)
        {
            Initialize(_newDifficulty, IsPlayer);
        }
    }


    /// <summary>
    /// Returns true when a skill was applied; a given _executer narrows the search to that fighter,
    /// and it must belong to this evaluator's side.
    /// </summary>
    public bool SkillsEvaluation(SkillAIEvaluationTrigger _trigger, AbstractFighter _executer= null)
    {
        bool ret = false;

        if (!Initialized )
        {
            Log(string.Format("Skills evaluatior NO INITIALIZED: {0} - {1} ", name, _trigger), false);

            return ret;
        }

        if (!enabled)
        {
            Log(string.Format("Skills evaluatior NOT ENABLED: {0} - {1} ", name, _trigger), false);

            return ret;
        }

        Log(string.Format("******** Skills evaluation STARTED: {0} - {1} Available Skill Points: {2}********", _trigger, name, skillPointsManager.SkillPoints), true);
        
        // Difficulty works as the probability of evaluating at all: at 0.7 a roll of 0.8 skips,
        // and at 1 a roll of up to 1 never skips. The roll is drawn before the executer side check
        // below.
        float chanceToDoIt = CombatRandom.Range(seedID, 0f, 1f, "SkillsEvaluation: " + _trigger + " IsPlayer: " + IsPlayer);

        if (difficulty < chanceToDoIt)
        {
            Log(string.Format("Skills evaluation skip due to difficulty: {0} >= {1}", difficulty, chanceToDoIt), false);

            return ret;
        }

        if (_executer != null && _executer.IsPlayer != IsPlayer)
        {
            return ret;
        }

        AbstractFighter[] fighters = _executer == null ? CombatManager.Instance.GetFighters(IsPlayer) : new AbstractFighter[] { _executer};

        List<SkillApplyInfo> skillApplyInfos = new List<SkillApplyInfo>();

        // Dead fighters, fighters already executing a skill and stunned fighters produce no
        // candidates.
        foreach (AbstractFighter fighter in fighters)
        {
            if (fighter.IsDead())
            {
                continue;
            }
            if (fighter.IsExecutingASkill())
            {
                Log(string.Format("[IGNORE] Fighter {0} is already executing a skill", fighter.name), false);
                continue;
            }

            if (fighter.IsConditionActive(DamageTypes.STUN))
            {
                Log(string.Format("[IGNORE] Fighter {0} because is stuned", fighter.name), false);
                continue;
            }

            // Only skills that list this trigger are scored, and the final cost from SkillsManager
            // is what EvaluateSkill checks against the side's points.
            foreach (ActiveSkillSO activeSkill in fighter.activeSkills)
            {
                if (!activeSkill.ContainsAIEvaluationTrigger(_trigger))
                {
                    continue;
                }

                int cost = skillsManager.GetSkillFinalCost(fighter, activeSkill);

                List<SkillApplyInfo> currentSkillApplyInfos = EvaluateSkill(fighter, activeSkill, cost, _trigger);

                skillApplyInfos.AddRange(currentSkillApplyInfos);
            }
        }

        if (skillApplyInfos.Count>0)
        {
            // EvaluateSkill can return lower-weighted candidates that were added before its
            // running maximum rose. So the best weight over all fighters and skills is found here,
            // and everything below it is dropped; for example, weights 0.5, 1 and 1 keep the two
            // at 1.
            float maxWeight = float.MinValue;
            foreach (SkillApplyInfo info in skillApplyInfos)
            {
                if (info.weight>maxWeight)
                {
                    maxWeight = info.weight;
                }
            }
            for (int i = 0; i < skillApplyInfos.Count; i++)
            {
                SkillApplyInfo info = skillApplyInfos[i];
                if (info.weight<maxWeight)
                {
                    Log(string.Format("[REMOVE CANDIDATE] {0} Removed because its weight is lower than Max Weight: {1}", info.ToString(), maxWeight), false);
                    skillApplyInfos.RemoveAt(i);
                    // Steps back after RemoveAt so the element that shifted into index i is not
                    // skipped.
                    i--;
                }
            }


            for (int i = 0; i < skillApplyInfos.Count; i++)
            {
                Log(string.Format("[FINAL CANDIDATE] {0}", skillApplyInfos[i].ToString()), true);

            }
            // Tied candidates are tried in random order. A failed application removes that
            // candidate and another is drawn, until one succeeds or none remain.
            while (!ret && skillApplyInfos.Count>0)
            {
                int randomIndex = CombatRandom.Range(seedID, 0, skillApplyInfos.Count, "[SkillsEvaluation]");
                SkillApplyInfo info = skillApplyInfos[randomIndex];
                ret = skillsManager.ApplyActiveSkill(info.activeSkill, info.executer, info.target, info.position, true);

                Log(string.Format("[APPLY SKILL] Index: {0} Succeded?: {1} - {2}", randomIndex, ret, info), ret);
                if (!ret)
                {
                    skillApplyInfos.RemoveAt(randomIndex);

                }
            }

        }
        else
        {
            Log("No skills to apply", false);
        }

        Log(string.Format("******** Skills evaluation ENDED: {1} - {0} ********", name, _trigger), true);
        Log(string.Format("-----------------------------------------------------", name, _trigger), true);

        return ret;

    }


    /// <summary>
    /// Scores one skill against each possible target and returns candidates; the list is empty when
    /// the side's current skill points cannot pay _cost.
    /// </summary>
    private List<SkillApplyInfo> EvaluateSkill(AbstractFighter _executer, ActiveSkillSO _activeSkill, int _cost, SkillAIEvaluationTrigger _trigger)
    {

        List<SkillApplyInfo> retInfos = new List<SkillApplyInfo>();

        // Points are checked per skill against the current total, without reserving any for other
        // candidates.
        if (_cost > skillPointsManager.SkillPoints)
        {
            Log(string.Format("[NOT ENOUGH POINTS] Skill {0} ignored due to cost {1} > {2}", _activeSkill, _cost, skillPointsManager.SkillPoints), false);
            return retInfos;
        }

        AbstractFighter[] targets = null;

        // SOME_ALLY considers the executer's whole side and ENEMY the opposing side. FLOOR skills
        // consider enemies when their secondary target is ENEMY, and otherwise the executer alone.
        switch (_activeSkill.skillTarget)
        {
            case SkillTarget.MYSELF:
                targets = new AbstractFighter[] { _executer };
                break;
            case SkillTarget.SOME_ALLY:
                targets = CombatManager.Instance.GetFighters(_executer.IsPlayer);
                break;
            case SkillTarget.ENEMY:
                targets = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
                break;
            case SkillTarget.FLOOR:
                if (_activeSkill.secondarySkillTarget==SkillTarget.ENEMY)
                {
                    targets = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
                }
                else
                {
                    targets = new AbstractFighter[] { _executer };
                }
                break;
            default:
                break;
        }

        float maxRawWeight = float.MinValue;
        foreach (AbstractFighter target in targets)
        {
            Vector3 interactionPosition = Vector3.zero;
            string skillTargetErrorMessage = null;
            // For FLOOR skills, only a secondary target of NONE computes a position here.
            // Otherwise the position stays Vector3.zero through the checks and weighting, and a
            // secondary ENEMY gets the target's position once the candidate is built.
            switch (_activeSkill.skillTarget)
            {
                case SkillTarget.MYSELF:
                    interactionPosition = _executer.transform.position;
                    break;
                case SkillTarget.SOME_ALLY:
                    interactionPosition = target.transform.position;
                    break;
                case SkillTarget.ENEMY:
                    interactionPosition = target.transform.position;
                    break;
                case SkillTarget.FLOOR:
                    if (_activeSkill.secondarySkillTarget == SkillTarget.NONE)
                    {
                        interactionPosition = GetSkillPositionForFloorSkills(_executer, _activeSkill, out skillTargetErrorMessage);
                    }
                    break;
                default:
                    break;
            }

            // A floor position error replaces the SkillsManager check, and any non-empty error
            // drops this target.
            string skillTargetError=null;
            if (string.IsNullOrEmpty(skillTargetErrorMessage))
            {
                skillTargetError = skillsManager.CanApplySkill(_activeSkill, interactionPosition, _executer, target);
            }
            else
            {
                skillTargetError = skillTargetErrorMessage;
            }

            if (!string.IsNullOrEmpty(skillTargetError))
            {
                Log(string.Format("[APPLY ERROR] Skill {0} can't be applied due to an error: {1}, Executer:{2} Target:{3} Position:{4}", _activeSkill.name, skillTargetError, _executer, target, interactionPosition), false);
                continue;
            }

            float weight = 0;
            float rawWeight = 0;


            // Without fighter data, the level-0 action is used.
            int skillLevel = _executer.HasData() ? _executer.Data.GetSkillLevel(_activeSkill.ID()) : 0;
            ActionController.SerializableAction sAction = _activeSkill.GetAcion(skillLevel);
            if (sAction!=null)
            {
                // Each positive contribution, from the action or from an addon, adds
                // MAX_EVALUATION_WEIGHT to the divisor, so the final weight is an average. Action
                // 4 and addon 2 give 6 / 4 = 1.5; action 3 and addon -1 give 2 / 2 = 1.
                float actionWeight = sAction.actionController.EvaluateWeightForAI(_executer, target, interactionPosition, _activeSkill, _trigger);
                rawWeight += actionWeight;

                if (actionWeight >0)
                {
                    weight += MAX_EVALUATION_WEIGHT;
                }

            }

            // Only the action's own weight can reject the target here; negative addons later only
            // lower the score.
            if (rawWeight < 0)
            {
                Log(string.Format("[NEGATIVE WEIGHT] Skill {0} can't be applied to: {1} because it return a negative value",  _activeSkill.name, target), false);

                continue;
            }
            Log(string.Format("[WEIGHT] Skill {0} custom weight: {1}", _activeSkill.name, rawWeight), true);


            foreach (SkillAIDirectorAddon addon in _activeSkill.skillAiDirectorsAddons)
            {
                float add = addon.EvaluateAddon(_executer, target, interactionPosition);
                rawWeight += add;
                Log(string.Format("[WEIGHT] Skill {0} addon {1} weight: {2}", _activeSkill.name, addon.name, add), true);

                if (add > 0)
                {
                    weight += MAX_EVALUATION_WEIGHT;
                }
            }

            // With no positive contribution, the raw sum is kept undivided.
            rawWeight = weight > 0 ? rawWeight/ weight : rawWeight;
                
            // maxRawWeight is a running maximum over targets, so a target is added when it ties or
            // beats every target before it. Earlier, lower ones stay in the list for the caller to
            // drop.
            if (rawWeight>= maxRawWeight)
            {
                maxRawWeight = rawWeight;

                SkillApplyInfo skillApplyInfo = new SkillApplyInfo();
                skillApplyInfo.activeSkill = _activeSkill;
                skillApplyInfo.executer = _executer;
                skillApplyInfo.target = target;
                skillApplyInfo.position = interactionPosition;
                skillApplyInfo.cost = _cost;
                skillApplyInfo.weight = rawWeight;

                if (_activeSkill.skillTarget == SkillTarget.FLOOR && _activeSkill.secondarySkillTarget == SkillTarget.ENEMY)
                {
                    skillApplyInfo.position = target.transform.position;
                }

                retInfos.Add(skillApplyInfo);
                Log(string.Format("[CANDIDATE] {0} Max Weight:{1}", skillApplyInfo.ToString(), maxRawWeight), true);
            }
            else
            {
                Log(string.Format("[SKIP] Skill {0} weight: {1} needed weight: {2}", _activeSkill.name, rawWeight, maxRawWeight), false);
            }


        }

        return retInfos;
    }

    /// <summary>
    /// Chooses where a FLOOR skill with no secondary target lands, by fleeing or by jumping. Sets
    /// _error when the skill should not be used, and EvaluateSkill then discards the target.
    /// </summary>
    private Vector3 GetSkillPositionForFloorSkills(AbstractFighter _executer, ActiveSkillSO _skill, out string _error)
    {
        Vector3 position = Vector3.zero;

        TurnsManager turnManager = CombatManager.Instance.TurnsManager;
        FENLAREXGrid grid = CombatManager.Instance.Grid;

        
        bool fly = false;

        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_executer.IsPlayer);

        _error = null;

        int availableAttackPoints = _executer.GetConsumableStatPoints(StatType.ATTACK_POINTS);
        // On the executer's own turn, it flees when it is in its flee state with distanceToEnemy
        // at 0 or less. Outside that state, it flees when no attack points are left.
        if (_executer.IsMyTurn())
        {
            if (_executer.Fsm.GetCurrentState()== _executer.fleeState)
            {
                fly = _executer.MyAI.fleeWeightsTable.distanceToEnemy<=0;
            }
            else
            {
                if (availableAttackPoints==0)
                {
                    fly = true;
                }
            }

        }
        else if (turnManager.StepTarget.IsPlayer!=_executer.IsPlayer)
        {
            // Here the opposing side holds the step. The code predicts where the nearest enemy
            // moves with its movement points and cell cost, and flees only if the executer would
            // then be in that enemy's attack range; otherwise the skill is refused.
            AbstractFighter neareastEnemy = CombatManager.Instance.Grid.GetNearestEnemy(_executer);

            if (neareastEnemy != null)
            {
                int enemyMovementPoints = (int) neareastEnemy.GetStatValue(StatType.MOVEMENT_POINTS);
                int enemyCellCost = (int) neareastEnemy.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST);
                int enemyAttackRange = (int) neareastEnemy.GetStatValue(StatType.ATTACK_RANGE);

                HexCoord targetHex = new HexCoord();
                AbstractFighter fighterOnTarget = null;
                bool fighterCantReachTargetHex = false;

                neareastEnemy.MyAI.GetTargetCell(enemyMovementPoints, enemyCellCost, false, false, ref targetHex, ref fighterOnTarget, ref fighterCantReachTargetHex);

                var enemiesInRange = CombatManager.Instance.Grid.InAttackRange(targetHex, enemyAttackRange, neareastEnemy.IsPlayer);

                foreach (AbstractFighter fighter in enemiesInRange)
                {
                    if (fighter==_executer)
                    {
                        fly = true;
                        break;
                    }
                }


            }
            if (!fly)
            {
                _error = "No enemy can reach this _executer, no need to use tis skill to flee.";
                return position;
            }
        }
        else
        {
            // Reached while another fighter of the executer's side holds the turn, and the skill
            // is refused then.
            if (!_executer.IsMyTurn() && turnManager.StepTarget.IsPlayer == _executer.IsPlayer)
            {
                _error = "We don't want to use Teleport skill in an ally turn";
                return position;
            }
        }

        int skillLevel = _executer.HasData() ? _executer.Data.GetSkillLevel(_skill.ID()) : 0;

        // Reach in cells is the skill area at its level minus one, so area 3 lets the landing cell
        // be 2 away.
        int radio = (int)_skill.GetArea(skillLevel) - 1;

        if (fly)
        {
            HexCoord targetHex = new HexCoord();
            AbstractFighter fighterOnTarget = null;
            bool fighterCantReachTargetHex = false;

            // On failure, the error is set, but the position is still taken from the untouched
            // targetHex.
            bool targetCellFound = _executer.MyAI.GetTargetCell(radio, 1, true, true, ref targetHex, ref fighterOnTarget, ref fighterCantReachTargetHex );
            if (!targetCellFound)
            {
                _error = "No cell found when flee";
            }
            position = targetHex.Position3D();
        }
        else
        {
            // Jump mode needs attack points left.
            if (availableAttackPoints == 0)
            {
                _error = "Conditions aren't good to do a flee, but the executer doesn't have attack points, Teleport shouldn't be used.";
                return position;
            }
            bool backPositionalreadyFound = false;

            // The first choice is the cell behind an enemy from GetHexForwardPoint, when it is an
            // accessible floor cell inside the grid and within reach; the first enemy that
            // qualifies wins.
            foreach (AbstractFighter fighter in enemies)
            {
                HexCoord backHex = FENLAREXGrid.GetHexForwardPoint(fighter.transform, fighter.GetPoint(), 180, 1);

                FENLAREXGridCell cell = grid.GetCell(backHex);
                if (cell.IsAccessible() && grid.IsInsideGrid(backHex) && cell.celltype == FENLAREXGridCell.CellTypes.FLOOR)
                {
                    int distanceToBack = HexCoord.Distance(backHex, _executer.GetPoint());
                    if (distanceToBack <= radio)
                    {
                        position = backHex.Position3D();
                        backPositionalreadyFound = true;

                        break;
                    }
                }
            }


            if (!backPositionalreadyFound)
            {
                HexCoord targetHex = new HexCoord();
                AbstractFighter fighterOnTarget = null;
                bool fighterCantReachTargetHex = false;

                int availableMovementPoints = _executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
                
                // The fallback is a reachable cell from GetTargetCell, rejected when an enemy is
                // already in the executer's attack range from it.
                bool targetCellFound = _executer.MyAI.GetTargetCell(radio, availableMovementPoints, false, false, ref targetHex, ref fighterOnTarget, ref fighterCantReachTargetHex);
                if (!targetCellFound)
                {
                    _error = string.Format("No cell found to jump when backPositionFound:{0}", backPositionalreadyFound);
                }
                else
                {
                    int attackRange = (int)_executer.GetStatValue(StatType.ATTACK_RANGE);
                    var enemiesInRange = CombatManager.Instance.Grid.InAttackRange(targetHex, attackRange, _executer.IsPlayer);
                    if (enemiesInRange != null && enemiesInRange.Length > 0)
                    {
                        _error = string.Format("No need to use this skills because i can reach an enemy by walk");
                    }
                    else
                    {
                        position = targetHex.Position3D();
                    }
                }
            }
        }

        // Any landing cell closer than 2 hexes is rejected, such as an adjacent one at distance 1;
        // the position is still returned along with the error.
        int distanceInversion = HexCoord.Distance(_executer.GetPoint(), HexCoord.AtPosition(position));
        if (distanceInversion<2)
        {
            _error = string.Format("Discarting this skill because the position is very near");
        }
        return position;
    }
    #region Log

    /// <summary>
    /// Colors the text green or red according to _positive, and passes it on only when both
    /// debugLog and logInCombatLoggerToo are set.
    /// </summary>
    public void Log(string _log, bool _positive)
    {
        if (!debugLog)
        {
            return;
        }
        if (_positive)
        {
            _log = string.Format("<color=green>{0}</color>", _log);
        }
        else
        {
            _log = string.Format("<color=red>{0}</color>", _log);
        }

        if (logInCombatLoggerToo)
        {
            CombatLogger.Instance.Log(_log);
        }
    }

    #endregion
}
