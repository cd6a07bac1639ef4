using System;
using UnityEngine;


/// <summary>
/// This Action provides the POTIONS effect. 
/// The ActionScriptableObject must have the negative field set to true if the action is a damage.
/// The action value is the amount of life restored, based always on the percentage of the max life 
/// of the target as in "X multiplier to Y MaxLife"
/// </summary>
public class ModifyLifeAction : ActionController
{
	/// <summary>
	/// force animation. ONLY FOR EVOLUTIONS. Dont put to true for other skills
	/// </summary>
	public bool forceAnimation = false;
	/// <summary>
	/// The special particle system. ONLY PARTICLES IF EXEC = TARGET
	/// </summary>
	public GameObject specialParticleSystem;
	/// <summary>
	/// The life the AI has to have below to discard the use
	/// </summary>
	public float discardLifeForAI = 0.9f;
	
	public override string DoErrorsCheckBeforeApply()
	{
		string result = null;
		
		if (Target.MyLifeModule.LifeIsMax())
		{
			result = RebornLocalization.Get("MAX_HEALTH_ERROR");
		}
		
		return result;
	}
	
	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);
		// The value is a fraction of max life, so 0.25 on a 200 max life gives 50; a negative
		// value gives a negative amount and goes to the damage branch.
		float amount = Target.MyLifeModule.maxLife * Action.value;
		SkillScriptableObject skill = context["Skill"] as SkillScriptableObject;
		// A zero amount also takes the damage branch.
		if (amount > 0)
		{
			if (specialParticleSystem != null)
			{
				ParticleSystemManager.Instance.Emit(specialParticleSystem, Executer.transform.position);

				if (Executer != Target)
				{
					ParticleSystemManager.Instance.Emit(specialParticleSystem, Target.transform.position);
				}
			}
			// The heal icon is queued only when the target is below full life, so a full target
			// shows no heal label.
			if (Target.MyLifeModule.GetPercentage() < 1)
			{
				FENLAREXLabelManager.Instance.SetNextImageForLabel(Target.transform, skill.spriteIcon, FENLAREXLabelManager.NextLabelImageType.LIFE);
			}
			Target.MyLifeModule.AddLife(amount);
		}
		else
		{
			FENLAREXLabelManager.Instance.SetNextImageForLabel(Target.transform, skill.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);
			Target.MyLifeModule.DoDamage(amount);
		}
		
		//If we can play animation, play it
		ActionController.TryPlayAnimHelper(this);
		
		// The action stays alive until the skills manager reports this exact action as applied,
		// then ends itself.
		CombatManager.Instance.SkillsManager.OnSkillApplied += CombatManager_Instance_SkillsManager_OnSkillApplied;
	}
	
	void CombatManager_Instance_SkillsManager_OnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, 
		bool _interrupted, bool _inmediate)
	{
		if (_action == this)
		{
			CombatManager.Instance.SkillsManager.OnSkillApplied -= CombatManager_Instance_SkillsManager_OnSkillApplied;
			EndAction();
		}
	}
	
	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
	{
		// With the default 0.9, a target at 90% life or more is never healed by the AI.
		if (_target.MyLifeModule.GetPercentage() >= discardLifeForAI)
		{
			return -int.MaxValue;
		}
		
		return 0;
	}
}
