/*
 * Multiplies one executer stat by a factor that grows with the number of fighters GetFighters
 * returns for the executer's side. Start subscribes to the fighter added, removed and killed
 * events and applies the first factor. Each event about another fighter recomputes the factor.
 * CalculateBoostBasedOnAllues and RemoveAction undo the applied factor by applying its reciprocal,
 * so finalValue must hold the factor currently on the stat. Subclasses change the count by
 * overriding GetFinalValue.
 */
using UnityEngine;

public class CompanayBoostAction : PassiveActionController
{
    public FighterStatSO stat;
    public bool alliesIncreaseEffect;

    /// <summary>
    /// Holds the factor currently applied. 0 means none, which is why the reciprocal step is
    /// skipped for it.
    /// </summary>
    protected float finalValue = new float();

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
        CombatManager.Instance.OnFighterRemoved += HandleOnFighterRemoved;
        AbstractFighter.OnKilled += HandleOnKilled;

        CalculateBoostBasedOnAllues();
    }

    void OnDestroy()
    {
        AbstractFighter.OnKilled -= HandleOnKilled;
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);

        CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
        CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
        AbstractFighter.OnKilled -= HandleOnKilled;

        // Undoes the factor with its reciprocal, then resets it so a later call does not undo it
        // twice.
        if (finalValue != 0)
            Executer.MyStats.ModifyStat(stat.statType, 1/finalValue, false);
        finalValue = 0;
    }

    void OnDisable()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
            CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
        }

        AbstractFighter.OnKilled -= HandleOnKilled;
    }

    void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_fighter != Executer)
        {
            // The flag passed to Refresh is true for an opposing fighter when alliesIncreaseEffect
            // is set, and for a same-side fighter otherwise.
            bool refresh = false;
            if (alliesIncreaseEffect)
            {
                refresh = _fighter.IsPlayer != Executer.IsPlayer;
            }
            else
            {
                refresh = _fighter.IsPlayer == Executer.IsPlayer;
            }

            CalculateBoostBasedOnAllues();
            Refresh(refresh);
        }
    }

    void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_fighter != Executer)
        {
            CalculateBoostBasedOnAllues();
            // On additions the flag is simply alliesIncreaseEffect, whichever side the new fighter
            // is on.
            Refresh(alliesIncreaseEffect);
        }   
    }

    void HandleOnKilled(AbstractFighter _fighter)
    {
        if (_fighter != Executer)
        {
            bool refresh = false;
            if (alliesIncreaseEffect)
            {
                refresh = _fighter.IsPlayer != Executer.IsPlayer;
            }
            else
            {
                refresh = _fighter.IsPlayer == Executer.IsPlayer;
            }

            CalculateBoostBasedOnAllues();
            Refresh(refresh);
        }
    }

    protected virtual void CalculateBoostBasedOnAllues()
    {
        // Example: a current factor of 1.2 is cancelled with 1/1.2 before the new factor is
        // applied.
        if (finalValue != 0)
            Executer.MyStats.ModifyStat(stat.statType, 1/finalValue, false);

        finalValue = GetFinalValue();

        Executer.MyStats.ModifyStat(stat.statType, finalValue, false);
    }

    public override string GetReadableEffect(bool _positive)
    {
        return (GetFinalValue() - 1).ToString();
    }

    protected virtual float GetFinalValue()
    {
        var ally = CombatManager.Instance.GetFighters(Executer.IsPlayer, Executer, false);
        float result = 0f;

        if (ally.Length > 0)
        {
            // Three fighters with a value of 0.1 give 1.3, and none gives 1. GetReadableEffect
            // then reports 0.3 or 0.
            result = 1 + (Action.value * ally.Length);
        }
        else
            result = 1f;

        return result;
    }
}
