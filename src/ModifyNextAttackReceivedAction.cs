using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This action modifies the next received attack. It can only modify the type of attack (HIT, DODGE, BLOCK, COUNTER) and the damage 
/// received.
/// THE VALUE IS ALWAYS THE MULTIPLIER FOR THE REDUCED / INCREASED PERCENT !!!! If value is 2, 100% reduced or increased.
/// </summary>
public class ModifyNextAttackReceivedAction : ActionController
{
	/// <summary>
	/// The attack types which will trigger the modification
	/// </summary>
	public AttackTypes[] triggerAttackTypes;
	/// <summary>
	/// The attack type the next attack will become
	/// </summary>
	public AttackTypes newAttackType;
	/// <summary>
	/// Should the damage modifier of the next attack be reset?
	/// </summary>
	public bool resetDamageModifier = false;
	/// <summary>
	/// Should the skill icon be showed in the next attack?
	/// </summary>
	public bool showSkillLabelInNextReceivedAttack = false;
	/// <summary>
	/// Should consume the action only when a valid attack is done (from triggerAttackTypes)?
	/// </summary>
	public bool consumeOnlyWhenValidAttack = false;
	/// <summary>
	/// Reset the pushed cells
	/// </summary>
	public bool resetPushedCells=true;
	/// <summary>
	/// Reset the flee poinst
	/// </summary>
	public bool resetFleePoints = true;
	/// <summary>
	/// The damage multiplier for the next attack received
	/// </summary>
	public float damageMultiplier = 1f;
	/// <summary>
	/// Should the attack be modified if stunned?
	/// </summary>
	public bool modifyIfStuned = true;
	/// <summary>
	/// Skill to check error before apply the skill
	/// </summary>
	public ActiveSkillSO skillToCheckError;
	/// <summary>
	/// The attacks counter
	/// </summary>
	private int attacksCounter;

	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);
		
		// Counters received and the executer's own counters or blocks are watched as well as enemy
		// attacks, since each can be the next received hit.
		Executer.OnCounterReceived += HandleExecuterCounterReceived;
		Executer.OnAttack += HandleExecuterAttack;
		
		//Subscribe only to the first NextRoundConfigured event because the action removes itself when the fight ends
		CombatManager.Instance.OnNextRoundConfigured += CombatManager_Instance_OnNextRoundConfigured;
		// Enemy subscriptions are renewed every round; unsubscribing first in
		// SubscribeToEnemiesAttacks keeps a handler from being added twice.
		SubscribeToEnemiesAttacks(true);

		// The action value is the number of attacks this action can modify, truncated to an
		// integer.
		attacksCounter = (int)Action.value;
		
		//If we can play animation, play it
		ActionController.TryPlayAnimHelper(this);
	}


	private void SubscribeToEnemiesAttacks(bool _subscribe)
	{
		AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
		foreach (AbstractFighter enemy in enemies)
		{
			enemy.OnAttack -= HandleEnemyAttack;
			if (_subscribe)
			{
				enemy.OnAttack += HandleEnemyAttack;
			}
		}
	}
	
	/// <summary>
	/// Do error checks
	/// </summary>
	/// <returns>The erros to check before the tile highlight in combat.</returns>
	public override string DoErrorsCheckBeforeApply()
	{
		string result = null;

		if(skillToCheckError != null )
		{
			ActionController existingActiveSkill = CombatManager.Instance.SkillsManager.GetActiveSkillIfExist(Executer, Target, skillToCheckError);
			if(existingActiveSkill != null)
			{
				string name = RebornLocalization.Get(skillToCheckError.nameKey);
				result = RebornLocalization.Get("CANT_USE_SKILL_BECAUSE_OF_OTHER", new string[] { name } );
			}
		}

		return result;
	}

	protected override void RemoveAction(bool _manual = false, bool _destroyAuto = true)
	{
		base.RemoveAction(_manual, _destroyAuto);

		//The combat manager can be destroyed when combat is ends and the manager is destroyed
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.OnNextRoundConfigured -= CombatManager_Instance_OnNextRoundConfigured;
			SubscribeToEnemiesAttacks(false);
		}
	}

	protected override void EndAction()
	{
		if (!HasFinished())
		{
			Executer.OnCounterReceived -= HandleExecuterCounterReceived;
			Executer.OnAttack -= HandleExecuterAttack;
		}

		base.EndAction();
	}

	private AbstractFighter.AttackResult HandleExecuterAttack(AbstractFighter.AttackResult _attackResult)
	{
		// Only counters and blocks made by the executer pass here, because an enemy's counter or
		// block is handled as an attack received.
		if (_attackResult.attackType == AttackTypes.COUNTER || _attackResult.attackType == AttackTypes.BLOCK)
		{
			if (_attackResult.attacker == Executer)
			{
				bool modified = ModifyNextReceivedAttack(_attackResult);
				// When the modification turns the attack into a dodge, attacker and target are
				// swapped.
				if (modified && _attackResult.attackType == AttackTypes.DODGE)
				{
					ReverseAttackResult(_attackResult);
				}
			}
		}

		return _attackResult;
	}

	private AbstractFighter.AttackResult HandleEnemyAttack(AbstractFighter.AttackResult _attackResult)
	{
		// Enemy counters and blocks are left to the counter-received handler to avoid modifying
		// the same attack twice.
		if (_attackResult.attackType != AttackTypes.COUNTER && _attackResult.attackType != AttackTypes.BLOCK)
		{
			if (_attackResult.target == Executer)
			{
				bool modified = ModifyNextReceivedAttack(_attackResult);
				// When a received attack becomes a block, attacker and target are swapped so the
				// block is resolved from the executer's side.
				if (modified && _attackResult.attackType == AttackTypes.BLOCK)
				{
					ReverseAttackResult(_attackResult);
				}
			}
		}

		return _attackResult;
	}

	private AbstractFighter.AttackResult HandleExecuterCounterReceived(AbstractFighter.AttackResult _attackResult)
	{
		if (_attackResult.target == Executer)
		{
			bool modified = ModifyNextReceivedAttack(_attackResult);
			if (modified && _attackResult.attackType == AttackTypes.BLOCK)
			{
				ReverseAttackResult(_attackResult);
			}
		}

		return _attackResult;
	}

	private void CombatManager_Instance_OnNextRoundConfigured(bool _gameOver)
	{
		SubscribeToEnemiesAttacks(true);
	}

	private void ReverseAttackResult(AbstractFighter.AttackResult _attackResult)
	{
		AbstractFighter newTarget = _attackResult.attacker;
		_attackResult.attacker = _attackResult.target;
		_attackResult.target = newTarget;
	}

	/// <summary>
	/// Modifies the next received attack.
	/// Is virtual because we modify to add modifiers
	/// </summary>
	/// <param name="_attackResult">Attack result.</param>
	public virtual bool ModifyNextReceivedAttack(AbstractFighter.AttackResult _attackResult)
	{
		// Once the counter is spent further attacks pass unchanged.
		if (attacksCounter <= 0)
		{
			return false;
		}

		bool isValidAttackType = IsValidAttackType(_attackResult.attackType);
		// Without the valid-attack requirement every incoming attack uses a charge, even one that
		// is not modified or arrives while stunned.
		if (!consumeOnlyWhenValidAttack)
		{
			attacksCounter--;
			Refresh();
		}

		if (!modifyIfStuned && Executer.IsConditionActive(DamageTypes.STUN))
		{
			isValidAttackType = false;
		}
		
		if (isValidAttackType)
		{
			if (consumeOnlyWhenValidAttack)
			{
				attacksCounter--;
				Refresh();
			}
			
			// HIT acts as "keep the attack type", so an attack can never be turned into a HIT.
			if (newAttackType != AttackTypes.HIT)
			{
				_attackResult.attackType = newAttackType;
			}

			if (resetPushedCells)
			{
				_attackResult.pushedCells = 0;
			}

			if (resetFleePoints)
			{
				_attackResult.fleePoints = 0;
			}

			if (resetDamageModifier)
			{
				_attackResult.damageModifier = 0;
			}

			_attackResult.damage *= damageMultiplier;

			if (showSkillLabelInNextReceivedAttack)
			{
				SkillScriptableObject skill = context["Skill"] as SkillScriptableObject;
				FENLAREXLabelManager.Instance.SetNextImageForLabel(Executer.transform, skill.spriteIcon, FENLAREXLabelManager.NextLabelImageType.DAMAGE);
			}
		}

		// Ending waits until the attacker leaves its fighting state, so the modified result is
		// still applied before the action is destroyed.
		if (attacksCounter <= 0)
		{
			//If the action is destroyed on the next attack, we can't modify it
			_attackResult.attacker.Fsm.OnStateChange += delegate(FSM.FSMState _oldState, FSM.FSMState _newState)
			{
				if (_oldState == _attackResult.attacker.fightingState)
				{
					EndAction();
				}
			};
		}

		return isValidAttackType;
	}

	/// <summary>
	/// Determines whether the attack is a valid type of attack to apply the modification
	/// </summary>
	/// <returns><c>true</c> if this attack is valid; otherwise, <c>false</c>.</returns>
	/// <param name="_attackType">Attack type.</param>
	private bool IsValidAttackType(AttackTypes _attackType)
	{
		// An empty trigger list makes every attack type valid.
		bool valid = triggerAttackTypes.Length == 0;
		foreach (AttackTypes attackType in triggerAttackTypes)
		{
			if (attackType == _attackType)
			{
				valid = true;
				break;
			}
		}

		return valid;
	}

	public override string GetReadableEffect(bool _positive)
	{
		return attacksCounter.ToString();
	}

	public override void MergeWith(ActionController _action)
	{
		base.MergeWith(_action);

		// Merging restores the full charge count instead of adding to it.
		attacksCounter = (int)Action.value;
		
		//If we can play animation, play it
		ActionController.TryPlayAnimHelper(this);
		
		//Must be to create the 'x' damage percentage
		Refresh(true);
	}

	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
	{
		int value = 0;
		List<ActionController> list = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);
		if(list != null && list.Count > 0)
		{
			foreach(ActionController item in list)
			{
				ModifyNextAttackReceivedAction newItem = item as ModifyNextAttackReceivedAction;
				if(newItem.attacksCounter > 0)
				{
					value = int.MinValue;
					break;
				}
			}
		}
		return value;
	}
}
