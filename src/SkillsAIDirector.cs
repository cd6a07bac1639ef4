/*
 * Drives when the two skill evaluators, one per combat side, get a chance to cast skills during a
 * match. Turn-step events from TurnsManager and pre-attack and kill events from the fighters are
 * routed to the evaluator of the right side. Each call then passes through RunSkillsEvaluation,
 * which gates it on three things: a per-side, per-trigger countdown, a shared cooldown counter and
 * the evaluator being initialized. At each step start, each side's Timer also counts down and can
 * force a Timer-triggered evaluation. Countdown lengths shrink as the side's average health drops,
 * using the multiplier from GetTicksMultiplierBasedOnGameProgress. Initialize must run before any
 * event arrives so the timers have their seed ids and the fighter handlers are attached;
 * StopAllAndReset detaches them again.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Random = System.Random;

public class SkillsAIDirector : MonoBehaviour
{
    #region internals
    
    /// <summary>
    /// Scales the first countdown after Initialize: with the default 10 to 10 range it becomes
    /// floor(0.5*10) = 5 on both bounds.
    /// </summary>
    private static readonly float INITIAL_TIMER_MULTIPLIER = 0.5f;
    public static readonly string AI_DIRECTOR_SEED_ID = "SkillAIDirector";
    public static readonly string SEED_ID_ATTACKER_TIMER = "SkillsDirectorAttackerTimer";
    public static readonly string SEED_ID_DEFENDER_TIMER = "SkillsDirectorDefenderTimer";

    [Serializable]
    public class Timer
    {
        private string seedId;
        public int Counter { get; private set; }
        public int timerLengthMin = 10;
        public int timerLengthMax = 10;

        [Tooltip("When the team health is low(0) the thinking time will be multiplied by this value")]
        public float timerModifierForMinHealth = 0.25f;

        public void Initialize(string _seedId)
        {
            seedId = _seedId;
            Reset(INITIAL_TIMER_MULTIPLIER);
        }

        /// <summary>
        /// Both bounds are floored after scaling, so with multiplier 0.25 and bounds 10 and 10 the
        /// roll is between 2 and 2. The seed id from Initialize keys the CombatRandom stream, so
        /// Initialize must be called first.
        /// </summary>
        public void Reset(float _multiplier)
        {
            var lenghtMultipliedMin = Mathf.FloorToInt(_multiplier * timerLengthMin);
            var lenghtMultipliedMax = Mathf.FloorToInt(_multiplier * timerLengthMax);

            Counter = CombatRandom.Range(seedId, lenghtMultipliedMin, lenghtMultipliedMax, "Reset");
        }

        /// <summary>
        /// Used with 0 after a kill so the next step start treats this timer as already expired.
        /// </summary>
        public void Force(int _newCounterValue)
        {
            Counter = _newCounterValue;
        }

        public void DecreaseCounter(int _delta)
        {
            Counter -= _delta;
        }

        public bool Evaluate()
        {
            var returnValue = Counter <= 0f;

            return returnValue;
        }
    }
    #endregion
    #region UNITY_EDITOR_FIELDS
    public SkillsAIEvaluator attackerEvaluator;
    public SkillsAIEvaluator defenderEvaluator;

    public Timer attackerTimer;
    public Timer defenderTimer;

    public int minTicksForTriggers = 2;
    public int maxTicksForTriggers = 8;
    //number of ticks until next evaluation
    public int ticksBetweenEvaluations = 2;
    #endregion
    private int ticksBetweenEvaluationsCounter;
    /// <summary>
    /// True when the player's fighters are the attacking side; it decides which evaluator and
    /// fighter list belong to the player.
    /// </summary>
    private bool playerIsAttacker;

    /// <summary>
    /// Per-trigger countdowns for the player side; a trigger may evaluate only once its value has
    /// been decremented to zero or below.
    /// </summary>
    private Dictionary<SkillAIEvaluationTrigger, int> triggersEvaluationTicksPlayer = new Dictionary<SkillAIEvaluationTrigger, int>();
    private Dictionary<SkillAIEvaluationTrigger, int> triggersEvaluationTicksEnemy = new Dictionary<SkillAIEvaluationTrigger, int>();

    /// <summary>
    /// Each evaluator is told whether it belongs to the player, which later selects the player or
    /// enemy countdown dictionary in RunSkillsEvaluation. The shared cooldown starts at 0, so the
    /// first eligible call is not held back by it.
    /// </summary>
    public void Initialize(BaseMatch _baseMatch, CombatManager _combatManager, float _skillsAIDifficultyForAttacker, float _skillsAIDifficultyForDefender, bool _playerIsAttacker)
    {
        playerIsAttacker = _playerIsAttacker;
        if (playerIsAttacker)
        {
            attackerEvaluator.Initialize(_skillsAIDifficultyForAttacker, true);
            defenderEvaluator.Initialize(_skillsAIDifficultyForDefender, false);
        } else
        {
            attackerEvaluator.Initialize(_skillsAIDifficultyForAttacker, false);
            defenderEvaluator.Initialize(_skillsAIDifficultyForDefender, true);
        }

        attackerTimer.Initialize(SEED_ID_ATTACKER_TIMER); 
        defenderTimer.Initialize(SEED_ID_DEFENDER_TIMER);
                
        foreach (var fighter in _combatManager.GetFighters(playerIsAttacker))
        {
            fighter.OnPreAttack += Ally_OnPreAttack;
            fighter.MyLifeModule.OnKill += Ally_MyLifeModule_OnKill;
        }
        foreach (var fighter in _combatManager.GetFighters(!playerIsAttacker))
        {
            fighter.OnPreAttack += Enemy_OnPreAttack;
            fighter.MyLifeModule.OnKill += Enemy_MyLifeModule_OnKill;
        }

        ticksBetweenEvaluationsCounter = 0;
    }

    private void OnEnable()
    {
        TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;
        TurnsManager.OnTurnStepEnds += TurnsManager_OnTurnStepEnds;
    }

    private void OnDisable()
    {
        TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
        TurnsManager.OnTurnStepEnds -= TurnsManager_OnTurnStepEnds;
    
    }

    private void FixedUpdate()
    {    
    }

    private void TurnsManager_OnTurnStepStarts(ITurnTarget _target)
    {
        if (!this.enabled)
            return;

        // Selects the evaluator of whichever side owns this turn step: the player's step goes to
        // attackerEvaluator when the player attacks, otherwise to defenderEvaluator, and the enemy
        // step is mirrored.
        if ((_target.IsPlayer && playerIsAttacker) || (!_target.IsPlayer && !playerIsAttacker))
        {
            StartCoroutine(Delayed_TurnsManager_OnTurnStepStarts(attackerEvaluator));
        } else
        {
            StartCoroutine(Delayed_TurnsManager_OnTurnStepStarts(defenderEvaluator));
        }
    }

    private IEnumerator Delayed_TurnsManager_OnTurnStepStarts(SkillsAIEvaluator _skillAIEvaluator)
    {
        //Delayed() is here beacuse we needed to wait for OTHER observers to do their job first
        yield return new WaitForEndOfFrame();

        // Timers tick only on step starts, and before the OnStepStart evaluation, so a timer
        // evaluation in the same step can consume the shared cooldown first.
        TimerSkillsEvaluation();
        RunSkillsEvaluation(_skillAIEvaluator, SkillAIEvaluationTrigger.OnStepStart);
    }

    private void TurnsManager_OnTurnStepEnds(ITurnTarget _target)
    {
        if (!this.enabled)
            return;

        // Same side mapping as step start, but no timer tick happens on step end.
        if ((_target.IsPlayer && playerIsAttacker) || (!_target.IsPlayer && !playerIsAttacker))
        {
            StartCoroutine(Delayed_TurnsManager_OnTurnStepEnds(attackerEvaluator));
        }
        else
        {
            StartCoroutine(Delayed_TurnsManager_OnTurnStepEnds(defenderEvaluator));
        }
    }

    private IEnumerator Delayed_TurnsManager_OnTurnStepEnds(SkillsAIEvaluator _skillAIEvaluator)
    {
        //Delayed() is here beacuse we needed to wait for OTHER observers to do their job first
        yield return new WaitForEndOfFrame();

        RunSkillsEvaluation(_skillAIEvaluator, SkillAIEvaluationTrigger.OnStepEnd);
    }

    /// <summary>
    /// A player-side fighter is about to attack. A normal attack gives the enemy defending side a
    /// reaction; a counterattack comes from the defending side, so the attacking side reacts. The
    /// attack result is returned unchanged.
    /// </summary>
    private AbstractFighter.AttackResult Ally_OnPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.attackType != AttackTypes.COUNTER)
        {
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);
        }
        else
        {
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);
        }
        return _attackResult;
    }  

    /// <summary>
    /// Mirror of Ally_OnPreAttack for enemy-side fighters.
    /// </summary>
    private AbstractFighter.AttackResult Enemy_OnPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.attackType != AttackTypes.COUNTER)
        {
            RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);
        }
        else
        {
            RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.OnEnemyPreAttack, _attackResult.target);
        }
        return _attackResult;
    }

    /// <summary>
    /// Whichever branch runs, the player's side is forced to evaluate and the player countdown
    /// dictionary is reset.
    /// </summary>
    private void Ally_MyLifeModule_OnKill(GameObject _who)
    {
        if (attackerEvaluator.IsPlayer)
        {
            ForceAllSkillEvaluations(attackerEvaluator, triggersEvaluationTicksPlayer, attackerTimer);
        }
        else
        {
            ForceAllSkillEvaluations(defenderEvaluator, triggersEvaluationTicksPlayer, defenderTimer);
        }
    }

    private void Enemy_MyLifeModule_OnKill(GameObject _who)
    {
        if (attackerEvaluator.IsPlayer)
        {
            // An enemy died; the enemy side defends, so its evaluator and trigger countdowns react.
            ForceAllSkillEvaluations(defenderEvaluator, triggersEvaluationTicksEnemy, defenderTimer);
        }
        else
        {
            // When the enemy side attacks, its evaluator and timer are the attacking-side ones.
            ForceAllSkillEvaluations(attackerEvaluator, triggersEvaluationTicksEnemy, attackerTimer);
        }
    }

    /// <summary>
    /// Coroutines are stopped so that delayed step handlers already queued do not run evaluations
    /// after the reset.
    /// </summary>
    public void StopAllAndReset()
    {
        attackerEvaluator.Stop();
        defenderEvaluator.Stop();

        StopAllCoroutines();

        triggersEvaluationTicksEnemy.Clear();
        triggersEvaluationTicksPlayer.Clear();

        foreach (var fighter in CombatManager.Instance.GetFighters(playerIsAttacker, null, true))
        {
            fighter.OnPreAttack -= Ally_OnPreAttack;
            fighter.MyLifeModule.OnKill -= Ally_MyLifeModule_OnKill;
        }

        foreach (var fighter in CombatManager.Instance.GetFighters(!playerIsAttacker, null, true))
        {
            fighter.OnPreAttack -= Enemy_OnPreAttack;
            fighter.MyLifeModule.OnKill -= Enemy_MyLifeModule_OnKill;
        }
    }      

    #region Evaluation_Utilites

    public void RandomEvaluationBetweenPlayerAndEnemy(SkillAIEvaluationTrigger _trigger)
    {
        // Only results 0 and 1 are handled; for any other value neither side evaluates.
        var random = CombatRandom.Range(AI_DIRECTOR_SEED_ID, 0, 2, "[CombatRandom.Range(seedID]");

        if (random == 0)
        {
            // The multiplier is read before the evaluation, so it reflects health before any skill
            // cast by it.
            var multiplier = GetTicksMultiplierBasedOnGameProgress(playerIsAttacker);
            var done = RunSkillsEvaluation(attackerEvaluator, _trigger);

            // The timer is reset only when a skill was cast; otherwise it stays at zero or below
            // and is eligible again on the next step start.
            if (done)
                attackerTimer.Reset(multiplier);
        }
        else if (random == 1)
        {
            var multiplier = GetTicksMultiplierBasedOnGameProgress(!playerIsAttacker);
            var done = RunSkillsEvaluation(defenderEvaluator, _trigger);

            if (done)
                defenderTimer.Reset(multiplier);
        }
    }

    //this is a special case of condition where ticksBetweenEvaluationsCounter is deliberately not evaluated
    private void TimerSkillsEvaluation()
    {
        // A timer only counts down while its evaluator is initialized and enabled, so a stopped
        // side keeps its remaining count.
        if (attackerEvaluator.Initialized && attackerEvaluator.enabled)
        {
            attackerTimer.DecreaseCounter(1);
        }

        if (defenderEvaluator.Initialized && defenderEvaluator.enabled)
        {
            defenderTimer.DecreaseCounter(1);
        }

        var attackerTimerValid = attackerTimer.Evaluate();
        var defenderTimerValid = defenderTimer.Evaluate();

        // When both timers have expired, one side is picked at random. The other side stays
        // expired and is reconsidered at the next step start.
        if (attackerTimerValid == true && defenderTimerValid != false)
        {
            RandomEvaluationBetweenPlayerAndEnemy(SkillAIEvaluationTrigger.Timer);
        } else if (attackerTimerValid == true && defenderTimerValid == false)
        {
            var done = RunSkillsEvaluation(attackerEvaluator, SkillAIEvaluationTrigger.Timer);
            var multiplier = GetTicksMultiplierBasedOnGameProgress(playerIsAttacker);
            if (done)
                attackerTimer.Reset(multiplier);
        } else if (attackerTimerValid == false && defenderTimerValid != false)
        {
            var done = RunSkillsEvaluation(defenderEvaluator, SkillAIEvaluationTrigger.Timer);
            var multiplier = GetTicksMultiplierBasedOnGameProgress(!playerIsAttacker);
            if (done)
                defenderTimer.Reset(multiplier);
        }
    }

    //returns true if some skill was cast
    private bool RunSkillsEvaluation(SkillsAIEvaluator _skillAiEvaluator, SkillAIEvaluationTrigger _trigger, AbstractFighter _target = null)
    {
        var result = false;
        // Timer triggers skip the per-trigger countdown and count as 0 remaining. Any other
        // trigger decrements its countdown and creates it on first use, so it seldom fires on its
        // first call. For example, a roll of 3 is stored and then decremented to 2, which blocks
        // evaluation.
        var remainingTicks = _trigger == SkillAIEvaluationTrigger.Timer ? 0 : DecreaseTicks(_trigger, _skillAiEvaluator.IsPlayer);
        
        // The cooldown counter is shared by both sides and decremented on every call, even blocked
        // ones. With ticksBetweenEvaluations = 2, a cast sets it to 2, the next call drops it to 1
        // and is blocked, and the call after that reaches 0 and is allowed.
        ticksBetweenEvaluationsCounter--;

        // The replay tick count advances on every call whether or not anything is evaluated.
        CombatManager.Instance.ReplayManager.IncrementTickCount();

        if (_skillAiEvaluator.Initialized && remainingTicks <= 0 && ticksBetweenEvaluationsCounter <= 0)
        {
            //series of actual skill evaluations
            result = _skillAiEvaluator.SkillsEvaluation(_trigger, _target);

            if (result)
            {
                ticksBetweenEvaluationsCounter = ticksBetweenEvaluations;

                if (_trigger != SkillAIEvaluationTrigger.Timer)
                {
                    // Only a successful cast rerolls the trigger's countdown; a failed one leaves
                    // it at zero or below, so the trigger stays ready.
                    SetTicksForNextEvaluation(_trigger, _skillAiEvaluator.IsPlayer);
                }  
            }           
        }

        return result;
    }

    /// <summary>
    /// Puts the timer and the shared cooldown into an expired state, then tries each trigger in
    /// enum declaration order, calling the evaluator directly so no cooldown, countdown or replay
    /// tick is applied. Every trigger visited is set to -1, so its next DecreaseTicks yields -2 and
    /// it is immediately eligible. The loop stops at the first trigger that casts.
    /// </summary>
    private void ForceAllSkillEvaluations(SkillsAIEvaluator _evaluator, Dictionary<SkillAIEvaluationTrigger, int> _triggersToClear, Timer _timerToReset)
    {
        _timerToReset.Force(0);
        ticksBetweenEvaluationsCounter = -1;

        var enumValues = Enum.GetValues(typeof(SkillAIEvaluationTrigger));
        for (int i = 0; i < enumValues.Length; i++)
        {
            var trigger = (SkillAIEvaluationTrigger)enumValues.GetValue(i);
            _triggersToClear[trigger] = -1;
            var done = _evaluator.SkillsEvaluation(trigger);
            if (done)
                break;
        }
    }

    /// <summary>
    /// The stored countdown is decremented and returned, and a trigger with no entry first gets a
    /// fresh roll. Exposed publicly, so callers outside the director also consume a tick.
    /// </summary>
    public int DecreaseTicks(SkillAIEvaluationTrigger _trigger, bool _isPlayer)
    {
        var evaluationDate = GetTicksForNextEvaluation(_trigger, _isPlayer);

        Dictionary<SkillAIEvaluationTrigger, int> collectionToChange;

        if (_isPlayer)
        {
            collectionToChange = triggersEvaluationTicksPlayer;
        } else
        {
            collectionToChange = triggersEvaluationTicksEnemy;
        }

        collectionToChange[_trigger] = evaluationDate - 1;

        return collectionToChange[_trigger];
    }

    private int GetTicksForNextEvaluation(SkillAIEvaluationTrigger _trigger, bool _isPlayer)
    {
        int returnValue = int.MaxValue;

        Dictionary<SkillAIEvaluationTrigger, int> collectionToChange;

        if (_isPlayer)
        {
            collectionToChange = triggersEvaluationTicksPlayer;
        }
        else
        {
            collectionToChange = triggersEvaluationTicksEnemy;
        }

        //If added again, the value to TicksForNextEvaluation is changed
        if (collectionToChange.ContainsKey(_trigger))
        {
            returnValue = collectionToChange[_trigger];
        } 
        else
        {
            // A trigger seen for the first time gets a freshly rolled countdown stored for it.
            returnValue = SetTicksForNextEvaluation(_trigger, _isPlayer);
        }

        return returnValue;
    }

    ///Public for debug reasons
    public int SetTicksForNextEvaluation(SkillAIEvaluationTrigger _trigger, bool _isPlayer)
    {
        Dictionary<SkillAIEvaluationTrigger, int> collectionToChange;

        if (_isPlayer)
        {
            collectionToChange = triggersEvaluationTicksPlayer;
        }
        else
        {
            collectionToChange = triggersEvaluationTicksEnemy;
        }

        if (!collectionToChange.ContainsKey(_trigger))
        {
            // The placeholder is overwritten below; it only guarantees the key exists.
            collectionToChange.Add(_trigger, int.MaxValue);
        }

        // Bounds scale with the side's health. At a multiplier of 0.5, the 2 and 8 defaults become
        // 1 and 4, so lower health gives shorter waits between trigger evaluations.
        var ticksMultiplier = GetTicksMultiplierBasedOnGameProgress(_isPlayer);
        var minTicks = Mathf.FloorToInt(minTicksForTriggers * ticksMultiplier);
        var maxTicks = Mathf.FloorToInt(maxTicksForTriggers * ticksMultiplier);

        var random = CombatRandom.Range(AI_DIRECTOR_SEED_ID, minTicks, maxTicks, null);
        collectionToChange[_trigger] = random;

        return collectionToChange[_trigger];
    }

    public Dictionary<SkillAIEvaluationTrigger, int> GetTriggerDates(bool _isPlayer)
    {
        // Returns the live dictionary itself, so changes made by the caller affect the countdowns.
        return _isPlayer==true?triggersEvaluationTicksPlayer:triggersEvaluationTicksEnemy;
    }

    /// <summary>
    /// The multiplier bands use the side's average GetPercentage. An average of 0.8 gives 1, 0.6
    /// gives 0.75, 0.4 gives 0.5 and 0.2 gives 0.25. The value 0.5 falls in the 0.75 band, because
    /// that branch is tested first.
    /// </summary>
    private float GetTicksMultiplierBasedOnGameProgress(bool _isPlayer)
    {
        var fighters = CombatManager.Instance.GetFighters(_isPlayer);
        var percentageHpAvg = 0f;
        for (int i=0; i<fighters.Length; i++)
        {
            percentageHpAvg += fighters[i].MyLifeModule.GetPercentage();
        }
        // With no fighters the average is 0/0 = NaN. Every comparison below is then false, so 1 is
        // returned.
        percentageHpAvg /= fighters.Length;
        var returnValue = 1f;
        if (percentageHpAvg >= 0.50f && percentageHpAvg <= 0.75f)
        {
            returnValue = 0.75f;
        } else if (percentageHpAvg > 0.25f && percentageHpAvg <= 0.50f)
        {
            returnValue = 0.5f;
        } 
        else if (percentageHpAvg <= 0.25f)
        {
            returnValue = 0.25f;
        }
        return returnValue;
    }
    #endregion
}
