/*
 * Ties a power-up stat boost to the target's life and to the combat's last-death state, and either
 * event ends the action. The readable effect comes from the skill's level-0 stats modifier.
 */
using UnityEngine;

public class StatBoostForPowerUpsPassiveAction : PassiveActionController
{
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Target.MyLifeModule.OnKill += Target_MyLifeModule_OnKill1;
        CombatManager.Instance.OnLastDeathState += OnLastDeath;
    }

    void OnDestroy()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnLastDeathState -= OnLastDeath;
        }
    }

    protected override void EndAction()
    {
        base.EndAction();

        // The kill subscription is dropped after the base end logic has run.
        Target.MyLifeModule.OnKill -= Target_MyLifeModule_OnKill1;
    }

    void Target_MyLifeModule_OnKill1(GameObject _who)
    {
        EndAction();
    }

    void OnLastDeath(bool _gameOver, bool _surrender, bool _moreRounds)
    {
        EndAction();
    }

    public override string GetReadableEffect(bool _positive)
    {
        return GetValue(_positive).ToString();
    }

    float GetValue(bool _positive)
    {
        var total = 0f;
        // Negative queries report 0. Additive modifiers report their base value as it is, and
        // multiplicative ones report the part above 1, so 1.25 gives 0.25.
        if (_positive)
        {
            var level = 0;
            var value = PassiveSkillSO.GetStatsModifiers(level)[0];
            if (value.isAdditive)
            {
                total = value.baseValue;
            }
            else
            {
                total = value.baseValue - 1;
            }
        }

        return total;
    }
}
