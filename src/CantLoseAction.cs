/*
 * Softens attacks on player fighters so that a single hit cannot finish them off. The same handler
 * runs on the executer's own pre-attack event and on counters from opposing-side fighters added
 * after the action starts.
 */
using UnityEngine;
using Settworks.Hexagons;

public class CantLoseAction : PassiveActionController
{
    public AnimationCurve damageReductionbyLifePercentage;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Executer.OnPreAttack += HandleOnPreAttack;

        CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
    }

    void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_isPlayer != Executer.IsPlayer)
        {
            _fighter.OnCounterReceived += HandleOnPreAttack;
        }
    }

    /// <summary>
    /// Only hits on players change. Below 30% life the push is cancelled. Damage is then scaled by
    /// the curve at the current life fraction, clamped to 0..1, and any hit that would reach the
    /// remaining life deals nothing. For example, a curve value of 0.5 turns 40 damage into 20,
    /// which becomes 0 if life is 15.
    /// </summary>
    AbstractFighter.AttackResult HandleOnPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        if (_attackResult.target.IsPlayer)
        {
            var percent = _attackResult.target.MyLifeModule.GetPercentage();
            if (percent < .30f)
            {
                _attackResult.pushedCells = 0;
            }

            var percentage = _attackResult.target.MyLifeModule.GetPercentage();
            var keyValue = damageReductionbyLifePercentage.Evaluate(percentage);
            var result = Mathf.Clamp01(keyValue);

            _attackResult.damage *= result;

            if (_attackResult.target.MyLifeModule.GetCurrentLife() <= _attackResult.damage)
            {
                _attackResult.damage = 0;
            }
        }

        return _attackResult;
    }

}
