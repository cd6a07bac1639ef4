/*
 * Handles hits the executer receives. When the attack type and the attacker's fighter type pass
 * the filters, the executer's next damage label shows the skill icon. Nothing else about the hit
 * changes, and OnDisable unsubscribes.
 */
using UnityEngine;
using Settworks.Hexagons;

public class AttackReceivedPassiveAction : PassiveActionController 
{
    public AttackTypes attackTypeFilter; // si esta en none solo aplica la imagen
	public FighterTypes attackerTypeFilter = FighterTypes.ALL;
	
    public override void StartExecutingAction (System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        Executer.OnAttackReceived += Executer_OnAttackReceived;
    }

    void OnDisable()
    {
        Executer.OnAttackReceived -= Executer_OnAttackReceived;
    }

	void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage) 
    {
        if (attackTypeFilter != AttackTypes.NONE && attackTypeFilter != _attackType)
            return;

		// ALL accepts any attacker; otherwise the attacker's type must match exactly.
		if (attackerTypeFilter != FighterTypes.ALL &&  attackerTypeFilter != _other.type)
			return;	

        FENLAREXLabelManager.Instance.SetNextImageForLabel(Executer.transform, this.PassiveSkillSO.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);

        return;
    }
}
