/*
 * Raises the executer's defence against one fighter type for the action's lifetime and shows the
 * skill icon on its blocks and counters against that type. Start registers the multiplier, then
 * waits for combat start to hook every opposing fighter's pre-attack event. EndAction reverses
 * both, but only while the action is unfinished. Opposing fighters are looked up again at the end,
 * so the unhook reaches only those present at that point.
 */
using UnityEngine;
using Settworks.Hexagons;

public class CounterClassSpecializationPassiveAction : PassiveActionController
{
    /// <summary>
    /// Defaults to DUAL_WEAPON unless set elsewhere.
    /// </summary>
    public FighterTypes increaseDefenseAgainst = FighterTypes.DUAL_WEAPON;
    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        // Multipliers are multiplied together: EndAction registers the inverse of this value, which cancels it.
        Executer.RegisterDefenseMultiplierForType(increaseDefenseAgainst, Action.value);

        CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
    }

    void CombatManager_OnCombatStarted(CombatManager _combatManager)
    {
        foreach (var item in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
        {
            item.OnPreAttack += Enemy_OnEnemyPreAttack;
        }
    }

    void OnDestroy()
    {
        CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            // With an Action.value of 1.25 this registers 0.8.
            Executer.RegisterDefenseMultiplierForType(increaseDefenseAgainst, 1f / Action.value);

            foreach (var item in CombatManager.Instance.GetFighters(!Executer.IsPlayer))
            {
                item.OnPreAttack -= Enemy_OnEnemyPreAttack;
            }
        }

        base.EndAction();
    }


    AbstractFighter.AttackResult Enemy_OnEnemyPreAttack(AbstractFighter.AttackResult _attackResult)
    {
        // Only BLOCK and COUNTER results whose attacker is the executer and whose target has the
        // chosen type show the icon.
        if (_attackResult.attackType == AttackTypes.BLOCK )
        {
            if (_attackResult.attacker == Executer && _attackResult.target.type == increaseDefenseAgainst)
                FENLAREXLabelManager.Instance.SetNextImageForLabel(Executer.transform, this.PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);
        }

        if (_attackResult.attackType == AttackTypes.COUNTER)
        {
            if (_attackResult.attacker == Executer && _attackResult.target.type == increaseDefenseAgainst)
                FENLAREXLabelManager.Instance.SetNextImageForLabel(Executer.transform, this.PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);
        }

        return _attackResult;
    }
}
