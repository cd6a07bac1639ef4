/*
 * Plays a skill animation and waits for the animator to report the hit through a callback
 * registered on AnimationNotifier. That callback counts the attack, computes skill damage from
 * Action.value, applies it to Target and ends the action. Being attacked before the hit also ends
 * it. EndAction drops both event subscriptions, while Interrupt removes the pending hit callbacks.
 */
using System;
using UnityEngine;

public class HitSkillsActionController : ActionController
{
	public override void StartExecutingAction(Action _endCallback)
	{
		PlayActionAnim(false);
		Executer.Fx.OnFighterAttack();
		Executer.AnimationNotifier.OnDummyHit += HandleOnDummyHit;
		Executer.OnAttackReceived += Executer_OnAttackReceived;

		// Responde a nuestro animator que está preguntando datos a través de este callback :D
		Executer.GetComponent<AnimationNotifier>().RegistreSkillHitCallback(() =>
		{
			// Unity's overloaded equality makes this true once the component has been destroyed,
			// so a hit reported after that does nothing.
			if (this == null) return;
			Executer.MyCombatStatistics.attacksDone++;

			float damage = Target.CalculateDamage(Executer, AttackTypes.SKILL, false, Action.value);
			AbstractFighter.HIT_ANIMATIONS hitAnimation = Target.GetHitAnimation(Target, AttackTypes.SKILL);

			Target.ApplyDamage(Executer, AttackTypes.SKILL, damage, false, true, hitAnimation);

			EndAction();
		});

		base.StartExecutingAction(_endCallback);
	}

	private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
	{
		EndAction();
	}

	protected override void Update()
	{
		base.Update();

		if (HasFinished()) return;
	}

	private void HandleOnDummyHit()
	{
		if (this == null) return;

		Executer.Fx.OnDummyHit();
	}

	protected override void EndAction()
	{
		if (!HasFinished())
		{
			Executer.OnAttackReceived -= Executer_OnAttackReceived;
			Executer.AnimationNotifier.OnDummyHit -= HandleOnDummyHit;
		}

		base.EndAction();
	}

	protected override void Interrupt()
	{
		Executer.GetComponent<AnimationNotifier>().RemoveSkillHitCallbacks();
		base.Interrupt();
	}

	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
	{
		int weight = 0;

		// Standing behind a target whose turn it is scores 2. Otherwise the score stays 0 unless
		// the skill's first damage modifier condition is already active on a target above 0.1 life
		// percentage, which gives int.MinValue. For example, an active condition at 0.5 gives
		// int.MinValue, while at 0.05 it gives 0.
		if (_executer.IsBack(_target) && _target.IsMyTurn()) weight = 2;
		else
		{
			// Without fighter data the modifier lookup uses skill level 0.
			int skillLevel = (_executer.HasData()) ? _executer.Data.GetSkillLevel(_activeSkill.ID()) : 0;
			DamageCondition.DamageConditionSerializable[] conditionsForDamageModifier = _activeSkill.GetDamageModifiers(skillLevel);
			if (conditionsForDamageModifier != null && conditionsForDamageModifier.Length > 0)
			{
				DamageTypes conditionType = conditionsForDamageModifier[0].damageCondition.damageType;
				bool conditionActive = _target.IsConditionActive(conditionType);

				if (_target.MyLifeModule.GetPercentage() > 0.1f)
				{
					if (conditionActive) weight = int.MinValue;
				}
			}
		}

		return weight;
	}
}
