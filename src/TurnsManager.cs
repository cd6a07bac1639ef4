using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the fight step by step: the fighters take their steps in order of initiative (highest
/// first, ties in the order given), one round after another. A fighter ends its step with EndStep;
/// a skill can interrupt the current step, the interrupter then owns the turn until it ends its
/// step and the interrupted fighter resumes with the points it had left. A fighter that must skip
/// its turn (stunned) has its step started and ended at once. The fight goes on while both sides
/// have fighters alive.
/// </summary>
public class TurnsManager : MonoBehaviour
{
    public delegate void TurnStepHandler(ITurnTarget _target);

    public static event TurnStepHandler OnTurnStepStarts;
    public static event TurnStepHandler OnTurnStepEnds;

    private static readonly float MAX_TIME_IDLE_IN_STEP = 5f;

    /// <summary>
    /// When false, the end of a step does not start the next one (scripted sequences step by hand).
    /// </summary>
    public bool autoStepsIncrease = true;

    /// <summary>
    /// When true, a step whose fighter stays idle too long without playing is ended and the next
    /// one starts.
    /// </summary>
    public bool automaticRecoverFromError = true;

    public ITurnTarget StepTarget { get; private set; }

    public bool Interrupted
    {
        get { return this.interruptedTargets.Count > 0; }
    }

    private List<ITurnTarget> turnTargets = new List<ITurnTarget>();
    private List<ITurnTarget> interruptedTargets = new List<ITurnTarget>();
    private int currentIndex = -1;
    private float timeIdleInStep;

    public void Initialize(AbstractFighter[] _fighters)
    {
        this.Reset();
        this.turnTargets = _fighters.Where(f => f != null && !f.IsDead()).Cast<ITurnTarget>().ToList();
        this.SortByInitiative();
        this.enabled = true;
    }

    public void Reset()
    {
        this.turnTargets.Clear();
        this.interruptedTargets.Clear();
        this.StepTarget = null;
        this.currentIndex = -1;
        this.timeIdleInStep = 0f;
    }

    public List<ITurnTarget> GetListOfTurnTargets()
    {
        return this.turnTargets;
    }

    /// <summary>
    /// Starts the step of the next fighter in the order; a new round re-sorts by initiative.
    /// </summary>
    public void StartNextStep()
    {
        if (!this.enabled || !this.BothSidesAlive())
        {
            this.StepTarget = null;
            return;
        }

        int next = this.currentIndex + 1;
        if (next >= this.turnTargets.Count)
        {
            this.SortByInitiative();
            next = 0;
        }
        this.StartStep(next);
    }

    /// <summary>
    /// Starts the step of a given fighter; the order goes on from it.
    /// </summary>
    public void StartNextStep(AbstractFighter _fighter)
    {
        int index = this.turnTargets.IndexOf(_fighter);
        if (index < 0 || !this.enabled)
        {
            return;
        }
        this.interruptedTargets.Clear();
        this.StartStep(index);
    }

    /// <summary>
    /// True when the fighter is the one that gets the turn once the current step ends: the
    /// interrupted fighter after an interruption, otherwise the next living fighter in the order.
    /// </summary>
    public bool IAmTheNext(AbstractFighter _fighter)
    {
        if (this.Interrupted)
        {
            return this.interruptedTargets[this.interruptedTargets.Count - 1] == (ITurnTarget)_fighter;
        }
        if (this.turnTargets.Count == 0)
        {
            return false;
        }
        for (int i = 1; i <= this.turnTargets.Count; i++)
        {
            ITurnTarget candidate = this.turnTargets[(this.currentIndex + i) % this.turnTargets.Count];
            if (!candidate.IsDead())
            {
                return candidate == (ITurnTarget)_fighter;
            }
        }
        return false;
    }

    /// <summary>
    /// Interrupts the current step. When another fighter interrupts, it takes the turn until it
    /// ends its step; then the interrupted fighter resumes.
    /// </summary>
    public void InterruptCurrentStep(ITurnTarget _who)
    {
        ITurnTarget current = this.StepTarget;
        if (current != null)
        {
            current.InterruptStep(_who);
        }

        if (current != _who && _who != null)
        {
            if (current != null)
            {
                this.interruptedTargets.Add(current);
            }
            this.StepTarget = _who;
            this.timeIdleInStep = 0f;
        }
    }

    public void EndStep(AbstractFighter _fighter)
    {
        if (this.StepTarget != (ITurnTarget)_fighter)
        {
            return;
        }
        this.timeIdleInStep = 0f;

        // The end of an interruption hands the turn back to the interrupted fighter.
        if (this.Interrupted)
        {
            this.ResumeInterruptedStep();
            return;
        }

        this.StepTarget = null;
        if (OnTurnStepEnds != null)
        {
            OnTurnStepEnds(_fighter);
        }

        if (this.autoStepsIncrease && this.StepTarget == null)
        {
            this.StartNextStep();
        }
    }

    /// <summary>
    /// Takes a dead fighter out of the order, ending its step when it had the turn.
    /// </summary>
    public void RemoveTurnTargetAndEndStep(AbstractFighter _fighter)
    {
        int index = this.turnTargets.IndexOf(_fighter);
        bool hadTurn = this.StepTarget == (ITurnTarget)_fighter;
        this.interruptedTargets.Remove(_fighter);

        if (index >= 0)
        {
            this.turnTargets.RemoveAt(index);
            if (index <= this.currentIndex)
            {
                this.currentIndex--;
            }
        }

        if (hadTurn)
        {
            this.timeIdleInStep = 0f;
            if (this.Interrupted)
            {
                this.ResumeInterruptedStep();
                return;
            }

            this.StepTarget = null;
            if (OnTurnStepEnds != null)
            {
                OnTurnStepEnds(_fighter);
            }
            if (this.autoStepsIncrease && this.StepTarget == null)
            {
                this.StartNextStep();
            }
        }
    }

    private void Update()
    {
        if (!this.automaticRecoverFromError || this.StepTarget == null || CombatManager.Instance == null)
        {
            return;
        }
        if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.combatState)
        {
            this.timeIdleInStep = 0f;
            return;
        }

        // A fighter holding the turn that stays idle and ready is a lost step: it is ended.
        AbstractFighter fighter = this.StepTarget as AbstractFighter;
        if (fighter != null && fighter.ReadyToStartStep() && fighter.IsIdle())
        {
            this.timeIdleInStep += Time.deltaTime;
            if (this.timeIdleInStep > MAX_TIME_IDLE_IN_STEP)
            {
                Debug.LogWarning("[TurnsManager] " + fighter.name + " lost its step, recovering");
                this.EndStep(fighter);
            }
        }
        else
        {
            this.timeIdleInStep = 0f;
        }
    }

    private void StartStep(int _index)
    {
        this.currentIndex = _index;
        ITurnTarget target = this.turnTargets[_index];

        if (target.IsDead())
        {
            this.turnTargets.RemoveAt(_index);
            this.currentIndex--;
            this.StartNextStep();
            return;
        }

        this.StepTarget = target;
        this.timeIdleInStep = 0f;

        if (OnTurnStepStarts != null)
        {
            OnTurnStepStarts(target);
        }

        // A listener may have changed the turn (a skill interrupting at the start of the step).
        if (this.StepTarget != target)
        {
            return;
        }

        // A fighter that must skip its turn (stunned) ends its step at once.
        if (target.SkipMyTurn())
        {
            this.EndStep(target as AbstractFighter);
            return;
        }
        target.DoStartStepActions(false);
    }

    private void ResumeInterruptedStep()
    {
        int last = this.interruptedTargets.Count - 1;
        ITurnTarget resumed = this.interruptedTargets[last];
        this.interruptedTargets.RemoveAt(last);
        this.StepTarget = resumed;

        if (resumed.IsDead())
        {
            AbstractFighter dead = resumed as AbstractFighter;
            this.RemoveTurnTargetAndEndStep(dead);
            return;
        }
        resumed.DoStartStepActions(true);
    }

    private void SortByInitiative()
    {
        this.turnTargets = this.turnTargets.Where(t => !t.IsDead()).OrderByDescending(t => t.GetInitiative()).ToList();
        this.currentIndex = -1;
    }

    private bool BothSidesAlive()
    {
        bool players = this.turnTargets.Any(t => t.IsPlayer && !t.IsDead());
        bool enemies = this.turnTargets.Any(t => !t.IsPlayer && !t.IsDead());
        return players && enemies;
    }
}
