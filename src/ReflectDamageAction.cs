/*
 * Gives the executer a chance to send part of each hit it receives back to the attacker. The
 * handler is attached at start and detached in RemoveAction.
 */
using UnityEngine;
using Settworks.Hexagons;

public class ReflectDamageAction : PassiveActionController
{
    public float percentOfDamageReflected;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Executer.OnAttackReceived += HandleOnAttackReceived;
    }

    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);

        Executer.OnAttackReceived -= HandleOnAttackReceived;
    }

    void HandleOnAttackReceived(AbstractFighter _attacker, AttackTypes _attackType, float _totalDamage)
    {
        // Hits with no attacker, and damage from conditions, are never reflected.
        if (_attacker == null)
            return;

        if (_attackType == AttackTypes.DAMAGE_CONDITION)
            return;

        // Skill hits are reflected only when the attacker is at a distance of 1 or less.
        if (_attackType == AttackTypes.SKILL)
        {
            var distance = Settworks.Hexagons.HexCoord.Distance(_attacker.GetPoint(), Executer.GetPoint());
            if (distance > 1)
                return;
        }

        // The chance comes from Action.value through the dependent random helper, keyed by the
        // executer's instance id.
        var isProcked = DRAVOLIN.Singleton<DRAVOLIN.DependentRandom>.instance.IsProcked(Executer.gameObject.GetInstanceID().ToString(), Action.value, false);

        if (isProcked)
        {
            FENLAREXLabelManager.Instance.SetNextImageForLabel(_attacker.transform, this.PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);

            // Reflected damage is a SKILL hit from the executer. For example, 40 received at 0.25
            // sends 10 back.
            _attacker.ApplyDamage(Executer, AttackTypes.SKILL, _totalDamage * percentOfDamageReflected, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
            Refresh(true);
        }


    }

    public override string GetReadableEffect(bool _positive)
    {
        var toReturn = string.Empty;

        // Negative queries return SKIP_LABEL and positive ones return an empty string.
        if (!_positive)
            toReturn = "SKIP_LABEL";

        return toReturn;
    }
}
