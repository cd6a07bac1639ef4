/*
 * Keeps a boost for Action.value turns, counted in turn steps: one turn equals as many steps as
 * there are fighters when the counters are set. Each step start takes one step away. The shown
 * turn count drops when the remaining steps fall below its ceiling. The action ends at zero steps
 * or when the target dies. Merging restarts the counters with the larger of the two durations.
 */
using UnityEngine;

public class StatsBoostAction : ActionController
{
    protected float stepsCounter;
    protected float turnsCounter;
    protected int originalFightersCount;

    public override void InitializeAction(ActionController.SerializableAction _action, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition)
    {
        base.InitializeAction(_action, _executer, _target, _targetPosition);
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        TryPlayAnimHelper(this, false);
        SetCounters((int)Action.value);
        TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;
        AbstractFighter.OnKilled += AbstractFighter_OnKilled;
    }

    protected override void RemoveAction(bool _manual = false, bool _destroyAuto = true)
    {
        base.RemoveAction(_manual, _destroyAuto);
        TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
    }

    void OnDestroy()
    {
        AbstractFighter.OnKilled -= AbstractFighter_OnKilled;
    }

    void AbstractFighter_OnKilled(AbstractFighter _killed)
    {
        ///This Action is applied in Target, if target is killed, we stop the action
        if(_killed == Target)
            EndAction();
        else
            stepsCounter -= turnsCounter;
    }

    void TurnsManager_OnTurnStepStarts(ITurnTarget _target)
    {
        stepsCounter --;
        // Example with 3 turns and 4 fighters, giving 12 steps. After 4 step starts, 8 remain;
        // ceil(8/4) = 2 is below 3, so turnsCounter drops to 2.
        int intTurnsCounter = Mathf.CeilToInt(stepsCounter / (float)originalFightersCount);
        if (intTurnsCounter < turnsCounter)
        {
            turnsCounter --;
            Refresh(false);
        }
        if (stepsCounter <= 0)
        {
            Refresh(false);
            EndAction();
        }
    }

    public override void MergeWith(ActionController _otherAction)
    {
        base.MergeWith(_otherAction);
        TryPlayAnimHelper(this, false);

        int totalTurns = (int)Mathf.Max(_otherAction.Action.value, Action.value);
        SetCounters(totalTurns);
        Refresh(true);
    }

    public override string GetReadableEffect(bool _positive)
    {
        return turnsCounter.ToString();
    }

    void SetCounters(int _totalTurns)
    {
        turnsCounter = _totalTurns;
        stepsCounter = turnsCounter * CombatManager.Instance.GetFighters().Length;
        originalFightersCount = CombatManager.Instance.GetFighters().Length;
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {                   
        int result = 0;
       
        //No more than one statsBoost simultaneous
        StatsBoostAction statsBoost = CombatManager.Instance.SkillsManager.GetActiveSkillIfExist(
            _executer, _target, _activeSkill) as StatsBoostAction;
        // Rejects only while an existing boost from this skill on the target still has steps left.
        if ((statsBoost != null) && (statsBoost.stepsCounter > 0))
            result = int.MinValue;
        
        return result;
    }
}
