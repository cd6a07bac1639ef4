using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This action alters the next enemy attack received ONLY ONCE. 
/// The sub-action must be negative, so the sub-action value will be changed negativelly (not used anyway)
/// HOW TO USE IT: Enter the % damage, Positive & Negative on this action. and create THE OTHER SITE a VOID damage action with the amount of PAs
/// </summary>
public class ModifyNextAttackDamageAction : StatsBoostAction
{
	public int stepsLength = 2;

	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);

		turnsCounter = stepsLength;
		// The turn count is turned into steps by multiplying by the number of fighters; for
		// example 2 turns with 4 fighters gives 8 steps.
		stepsCounter = turnsCounter * CombatManager.Instance.GetFighters().Length;

		Target.OnAttackReceived += Target_OnAttackReceived;


		// The multiplier is applied once here and undone in EndAction, so both must use the same
		// action value.
		Target.ModifyDamageMultiplier(Action.value);
	}

	public override void MergeWith(ActionController _action)
	{
		Executer = _action.Executer;
		Target = _action.Target;

		// Merging resets the duration instead of stacking a second multiplier.
		ActionController.TryPlayAnimHelper(_action);	

		turnsCounter = stepsLength;
		stepsCounter = turnsCounter * CombatManager.Instance.GetFighters().Length;
		
		Refresh(true);
	}

	void Target_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
	{
		SkillScriptableObject skill = context["Skill"] as SkillScriptableObject;
		FENLAREXLabelManager.Instance.SetNextImageForLabel(Target.transform, skill.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);
	}

	protected override void EndAction()
	{
		if (!HasFinished())
		{
			Target.OnAttackReceived -= Target_OnAttackReceived;
			//The ModifyDamageMultiplier function is always sending 1 as a modifier but it's a sum now
			float multiVal = 1 + (1 - Action.value);
			Target.ModifyDamageMultiplier(multiVal);
		}
		base.EndAction();
	}

	
	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
	{
		int value = 0;
		List<ActionController> list = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);
		if(list != null && list.Count > 0)
		{
			foreach(ActionController item in list)
			{
				// The list is assumed to hold only this action type; a different type would make
				// the cast null.
				ModifyNextAttackDamageAction newItem = item as ModifyNextAttackDamageAction;
				if(newItem.stepsCounter > 0)
				{
					value = int.MinValue;
					break;
				}
			}
		}
		return value;
	}
}
