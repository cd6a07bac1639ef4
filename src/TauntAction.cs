/*
 * Extends the stats boost so that, while it lasts, every opposing fighter's AI prioritises the
 * executer. The priority is set on start and again when a combat starts. On removal it is cleared
 * only for enemies still pointing at the executer. The action ends when results are shown, or when
 * another fighter on the same side applies an action of this same type.
 */
using UnityEngine;

public class TauntAction : StatsBoostAction
{
    public GameObject enemySelectedMarker;
    /// <summary>
    /// Life fraction at or below which the AI never picks this skill.
    /// </summary>
    public float healthToDiscardThisSkillForAI = 0.5f;
    /// <summary>
    /// Minimum lead in life fraction the executer needs over the enemies' current priority target.
    /// </summary>
    public float nornalizedHealthDiffToIgnoreThisSkillForAI = 0.4f;

    GameObject enemySelectedMarkerInstance;

    public override void InitializeAction(ActionController.SerializableAction _action, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition)
    {
        base.InitializeAction(_action, _executer, _target, _targetPosition);
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        SetPriorityTargetOnEnemies();
        CombatManager.OnCombatStarted += CombatManager_CombatStarted;
        CombatManager.Instance.OnShowingResults += CombatManager_Instance_OnShowingResults;
        CombatManager.Instance.SkillsManager.OnSkillApplied += CombatManager_Instance_SkillsManager_OnSkillApplied;
    }

    protected override void EndAction()
    {
        base.EndAction();
    }

    protected override void RemoveAction(bool _manual = false, bool _destroyAuto = true)
    {
        base.RemoveAction(_manual, _destroyAuto);
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
        for (int i = 0; i < enemies.Length; i++)
        {
            AbstractFighter enemy = enemies[i];
            // Only enemies still prioritising this executer are reset; a priority on another
            // fighter is left in place.
            AbstractFighter enemyPriorityTarget = enemy.MyAI.GetPriorityEnemyIfSet();
            if (enemyPriorityTarget != null)
                if (enemyPriorityTarget == Executer)
                    enemy.MyAI.SetPriorityEnemy(null);
        }

        CombatManager.OnCombatStarted -= CombatManager_CombatStarted;
        CombatManager.Instance.OnShowingResults -= CombatManager_Instance_OnShowingResults;
        CombatManager.Instance.SkillsManager.OnSkillApplied -= CombatManager_Instance_SkillsManager_OnSkillApplied;
    }

    void SetPriorityTargetOnEnemies()
    {
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);

        foreach (AbstractFighter enemy in enemies)
        {
            enemy.MyAI.SetPriorityEnemy(Executer);
        }
    }

    public void MarkEnemy(AbstractFighter _enemy)
    {
        enemySelectedMarkerInstance = Instantiate(enemySelectedMarker) as GameObject;
        enemySelectedMarkerInstance.transform.SetParent(_enemy.MyTransform, false);
        enemySelectedMarkerInstance.transform.localPosition = Vector3.zero;
        enemySelectedMarkerInstance.SetActive(true);
    }

    //As it is a permanent action, if the combat end, the skill also dissapear
    void CombatManager_Instance_OnShowingResults(MatchResult _matchResult, float _animationTime)
    {
        EndAction();
    }

    void CombatManager_Instance_SkillsManager_OnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate)
    {
        // Same side, a different executer and the same runtime type: this taunt ends and the newer
        // one stays.
        if(_action.Executer.IsPlayer == Executer.IsPlayer && _action.Executer != Executer && _action.GetType() == GetType())
            EndAction();
    }

    void CombatManager_CombatStarted(CombatManager _manager)
    {
        SetPriorityTargetOnEnemies();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        //Don't use taunt when current health is low
        if(_executer.MyLifeModule.GetPercentage() <= healthToDiscardThisSkillForAI)
            return int.MinValue;

        //Don't use taunt in 1 vs 1 situation
        AbstractFighter[] allies = CombatManager.Instance.GetFighters(_executer.IsPlayer);
        if (allies.Length == 1) return int.MinValue;

        AbstractFighter enemy = _executer.MyAI.GetPriorityEnemyIfSet();
        //Don't use taunt while enemy is aggroed
        if(enemy != null) return int.MinValue;

        //Don't use taunt when main enemy doesn't have so much better health
        AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
        if(enemies.Length > 0)
        {
            // Only the first enemy's priority target is sampled, standing for the whole side.
            AbstractFighter priorEnemySelected = enemies[0].MyAI.GetPriorityEnemyIfSet();
            if(priorEnemySelected != null)
            {
                // Example: an executer at 0.9 and a prioritised fighter at 0.6 differ by 0.3,
                // which is below the default 0.4, so the skill is rejected.
                float enemyNormalizedHealthDif = _executer.MyLifeModule.GetPercentage() - priorEnemySelected.MyLifeModule.GetPercentage();
                if(enemyNormalizedHealthDif < nornalizedHealthDiffToIgnoreThisSkillForAI)
                    return int.MinValue; 
            }
        }

        int points = 0;
        foreach (AbstractFighter f in allies)
        {
            if(f == _executer) continue;
            // Each other ally scores 2 when the executer has more than 1.5 times its current life,
            // otherwise 1 when the executer's life fraction is higher. For example, 300 against
            // 180 scores 2, since 300 > 270.
            if(_executer.MyLifeModule.GetCurrentLife() > f.MyLifeModule.GetCurrentLife() * 1.5f)
                points += 2;
            else if(_executer.MyLifeModule.GetPercentage() > f.MyLifeModule.GetPercentage())
                points ++;
        }

        // 4 or more points give weight 2, 2 or 3 points give 1, and fewer give 0.
        int weight = 0;
        if(points >= 4)
            weight = 2;
        else if(points >= 2)
            weight = 1;

        return weight;
    }
}
