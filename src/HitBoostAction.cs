/*
 * Grows an executer stat factor with each counted hit, ignoring wall and trap damage. By default
 * it counts hits the executer lands on opponents, and with boostOnDamageReceived it counts hits
 * the executer takes. Hooks are placed when combat starts, each removed first so a repeated start
 * never doubles them. RemoveAction detaches them from the opposing fighters present at that time,
 * or from the executer. Each hit cancels the previous factor with its reciprocal and applies the
 * new one, which is capped at clampMaxValue.
 */
using UnityEngine;

public class HitBoostAction : PassiveActionController
{
    public FighterStatSO stat;
    public bool boostOnDamageReceived;

    /// <summary>
    /// Counts the hits since the action started; both modes read it the same way.
    /// </summary>
    int attacksCounter;

    /// <summary>
    /// Upper bound for the stat factor, so hits past the cap leave the stat where it is.
    /// </summary>
    public float clampMaxValue = 3f;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
    }

    void OnDestroy()
    {
        CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
    }

    void CombatManager_OnCombatStarted(CombatManager _combatManager)
    {
        if (!boostOnDamageReceived)
        {
            foreach (var item in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
            {
                item.OnAttackReceived -= HandleOnAttackReceivedInEnemies;
                item.OnAttackReceived += HandleOnAttackReceivedInEnemies;
            }
        }
        else
        { 
            Executer.OnAttackReceived -= HandleOnAttackReceived;
            Executer.OnAttackReceived += HandleOnAttackReceived;
        }
        

    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);

        CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
        if (!boostOnDamageReceived)
        {
            foreach (var item in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
            {
                item.OnAttackReceived -= HandleOnAttackReceivedInEnemies;
            }
        }
        else 
        { 
            Executer.OnAttackReceived -= HandleOnAttackReceived;
        }
    }

    void HandleOnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        if (_attackType != AttackTypes.WALL && _attackType != AttackTypes.TRAP)
        {
            IncreaseAttacks();
            Refresh(true); // Siempre se refresca
        }
    }

    void HandleOnAttackReceivedInEnemies(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        // The enemy hooks see every hit those enemies take, so only hits dealt by the executer
        // count.
        if (_attackType != AttackTypes.WALL && _attackType != AttackTypes.TRAP && _other == Executer)
        {
            IncreaseAttacks();
            Refresh(true); // Siempre se refresca
        }
    }

    void IncreaseAttacks()
    {
        attacksCounter++;
        // The first hit has no earlier factor to cancel.
        if(attacksCounter > 1)
        {
            var previous = GetNewValue(-1);
            Executer.MyStats.ModifyStat(stat.statType, 1/previous, false);
        }
            
        var value = GetNewValue(0);

        // A factor of 1 or less is not applied.
        if (value > 1)
        {
            Executer.MyStats.ModifyStat(stat.statType, value, false);
        }
    }

    public override string GetReadableEffect(bool _positive)
    {
        return (GetNewValue(0) - 1).ToString();
    }

    float GetNewValue(int _offset)
    {
        var toUse = 0;

        if(! boostOnDamageReceived)
        {
            toUse = attacksCounter;
        }
        else
        {
            toUse = attacksCounter;
        }

        // With no hits yet, the previous step is read at zero rather than at -1.
        if (toUse == 0 && _offset == -1)
            _offset = 0;

        // Example: a value of 0.1 and 4 hits give 1.4 now and 1.3 for the previous step. A value
        // of 0.5 and 5 hits would reach 3.5, which is clamped to 3.
        var value = 1 + (toUse + _offset) * Action.value;
        value = Mathf.Clamp(value, 0, clampMaxValue);
        return value;
    }
}
