using System;
using UnityEngine;

/// <summary>
/// The fighter of the combat prefabs. It turns the roll of an exchange into its outcome: a won
/// roll (1 to 5 successes) may push the target back and let the attacker step away; a lost roll
/// (-1 to -6) becomes a block, a dodge or a counter-attack of the defender. The base tables then
/// scale pushes and flees by the fighters' stats.
/// </summary>
public class GladiatorFighter : AbstractFighter
{
    [Serializable]
    public class RollOutcome
    {
        public AttackTypes attackType = AttackTypes.NONE;
        public int pushedCells;
        public int fleePoints;

        public RollOutcome()
        {
        }

        public RollOutcome(AttackTypes _attackType, int _pushedCells, int _fleePoints)
        {
            this.attackType = _attackType;
            this.pushedCells = _pushedCells;
            this.fleePoints = _fleePoints;
        }
    }

    /// <summary>
    /// Outcome of a won roll, by successes (index 0 is 1 success); NONE keeps the attack type.
    /// </summary>
    public RollOutcome[] attackOutcomes = new RollOutcome[]
    {
        new RollOutcome(AttackTypes.NONE, 0, 0),
        new RollOutcome(AttackTypes.NONE, 0, 0),
        new RollOutcome(AttackTypes.NONE, 1, 0),
        new RollOutcome(AttackTypes.NONE, 1, 0),
        new RollOutcome(AttackTypes.NONE, 2, 0)
    };

    /// <summary>
    /// Outcome of a lost roll, by failures (index 0 is -1): the defender's answer.
    /// </summary>
    public RollOutcome[] defenseOutcomes = new RollOutcome[]
    {
        new RollOutcome(AttackTypes.BLOCK, 0, 0),
        new RollOutcome(AttackTypes.BLOCK, 0, 0),
        new RollOutcome(AttackTypes.DODGE, 0, 0),
        new RollOutcome(AttackTypes.DODGE, 0, 0),
        new RollOutcome(AttackTypes.COUNTER, 0, 0),
        new RollOutcome(AttackTypes.COUNTER, 1, 0)
    };

    public override void CheckAttackResultTable(ref AttackResult _attackResult)
    {
        RollOutcome outcome = GetOutcome(this.attackOutcomes, _attackResult.successes);
        if (outcome != null && _attackResult.attackType != AttackTypes.SKILL)
        {
            if (outcome.attackType != AttackTypes.NONE)
            {
                _attackResult.attackType = outcome.attackType;
            }
            _attackResult.pushedCells = outcome.pushedCells;
            _attackResult.fleePoints = outcome.fleePoints;
        }
        base.CheckAttackResultTable(ref _attackResult);
    }

    public override void CheckDefenseResultTable(ref AttackResult _attackResult)
    {
        RollOutcome outcome = GetOutcome(this.defenseOutcomes, -_attackResult.successes);
        if (outcome != null)
        {
            _attackResult.attackType = outcome.attackType;
            _attackResult.pushedCells = outcome.pushedCells;
            _attackResult.fleePoints = outcome.fleePoints;
        }
        base.CheckDefenseResultTable(ref _attackResult);
    }

    private static RollOutcome GetOutcome(RollOutcome[] _table, int _successes)
    {
        if (_table == null || _table.Length == 0 || _successes <= 0)
        {
            return null;
        }
        return _table[Mathf.Min(_successes, _table.Length) - 1];
    }
}
