/*
 * Whenever the executer attacks and the attack type and the target's fighter type pass the
 * filters, the next damage label on the target shows the skill icon. The attack result is always
 * returned unchanged, and the subscription is dropped in OnDisable.
 */
using UnityEngine;
using Settworks.Hexagons;

public class AttackPassiveAction : PassiveActionController 
{
    public AttackTypes attackTypeFilter; // si esta en none solo aplica la imagen
	public FighterTypes attackerTypeFilter = FighterTypes.ALL;
	
    public override void StartExecutingAction (System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        // Me suscribo al ataque que hago
        Executer.OnAttack += Executer_OnAttackDone;
    }

    void OnDisable()
    {
        Executer.OnAttack -= Executer_OnAttackDone;
    }

    AbstractFighter.AttackResult Executer_OnAttackDone(AbstractFighter.AttackResult _attackResult)
    {
        if (attackTypeFilter != AttackTypes.NONE && attackTypeFilter != _attackResult.attackType)
            return _attackResult;

		// The fighter type compared here belongs to the attack's target. ALL lets every target
		// through.
		if (attackerTypeFilter != FighterTypes.ALL &&  _attackResult.target.type != attackerTypeFilter)
			return _attackResult;

        FENLAREXLabelManager.Instance.SetNextImageForLabel(_attackResult.target.transform, this.PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);

        return _attackResult;
    }
}
