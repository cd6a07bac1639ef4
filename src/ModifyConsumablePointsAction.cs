using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This action alters a particular consumable stat of the executer with the amount configured.
/// </summary>
public class ModifyConsumablePointsAction : ActionController
{
	[SerializeField]
	public FighterStatModifierSO.SerializableFighterStatModifier statModifier;
	private bool statRegistered;
	private AbstractFighter turnOwnerBecauseInterruption;

	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);
		
		// The configured modifier always takes its amount from the action value, overwriting
		// whatever was serialized.
		statModifier.baseValue = Action.value;
		
		bool isMyTurn = Executer.IsMyTurn();
		bool isInterrupted = CombatManager.Instance.TurnsManager.Interrupted;

		// Three cases: the executer's own uninterrupted turn applies points now; being next after
		// an interruption waits for the interrupting fighter to go idle; otherwise the modifier is
		// registered when the executer's turn starts.
		if (isMyTurn && !isInterrupted)
		{
			//If it's my turn, with no interruption, I must use the stat
			Executer.ModifyConsumableStatPoints(statModifier.GetStatType(), (int)statModifier.baseValue);
			Executer.InterruptStep(Executer);
			Executer.ChangeStateSelectingTarget();
		}
		else if (!isMyTurn && isInterrupted && CombatManager.Instance.TurnsManager.IAmTheNext(Executer))
		{
			//If it's not my turn, but there has been an interruption and now it's my turn, the one who interrupts must
			//wait until the trigger actions are done. Afterwards, do do the normal stat modification
			turnOwnerBecauseInterruption = CombatManager.Instance.TurnsManager.StepTarget as AbstractFighter;
			// The handler removes itself once the interrupting fighter reaches its idle state, so
			// the points are applied only once.
			turnOwnerBecauseInterruption.Fsm.OnStateChange += TurnOwnerBecauseInterruption_Fsm_OnStateChange;
		}
		else
		{
			//If it's not my turn, I must register the stat so I can use it when the turns comes
			TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;
		}

		//If we can play animation, play it
		ActionController.TryPlayAnimHelper(this);

		// The action ends only when the executer's own turn step ends, whichever branch ran above.
		TurnsManager.OnTurnStepEnds += HandleOnTurnStepEnds;
	}

	private void TurnOwnerBecauseInterruption_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
	{	
		// Other state changes are ignored so the points wait until the trigger actions have
		// finished.
		if (_newState == turnOwnerBecauseInterruption.idleState)
		{
			turnOwnerBecauseInterruption.Fsm.OnStateChange -= TurnOwnerBecauseInterruption_Fsm_OnStateChange;
			Executer.ModifyConsumableStatPoints(statModifier.GetStatType(), (int)statModifier.baseValue);
		}
	}

	/// <summary>
	/// When the targets turn starts, it checks if it's the executers turn to register the stat
	/// </summary>
	/// <param name="_target">Target.</param>
	private void TurnsManager_OnTurnStepStarts(ITurnTarget _target)
	{		
		if(_target == Executer)
		{
			TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
			Register();
		}
	}

	/// <summary>
	/// When the current turn ends, it removes the action if it's the executers turn
	/// </summary>
	/// <param name="_target">Target.</param>
	private void HandleOnTurnStepEnds(ITurnTarget _target)
	{
		if ((AbstractFighter)_target == Executer)
		{
			if (statRegistered == true)
			{
				// Only a modifier that was actually registered is removed; the first two branches
				// change points directly and never register one.
				Executer.MyStats.UnregisterStatModifier(statModifier, 0);
			}
			TurnsManager.OnTurnStepEnds -= HandleOnTurnStepEnds;
			EndAction();
		}
	}

	/// <summary>
	/// Registers the stat modifier in the executers stats
	/// </summary>
	void Register()
	{
		statRegistered = true;
		Executer.MyStats.RegisterStatModifier(statModifier);
	}

	protected override void EndAction()
	{
		if (!HasFinished())
		{
			Refresh();
		}

		base.EndAction();
	}

	public override string GetReadableEffect(bool _positive)
	{
		return _positive ? "1" : "0";
	}

	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
	{
		int value = 0;
		List<ActionController> chupaSangread = CombatManager.Instance.SkillsManager.GetAllActiveSkills(_target, _activeSkill);
		if(chupaSangread != null && chupaSangread.Count > 0)
		{
			// Any active instance of this skill on the target makes the AI score the lowest
			// possible, so it is never stacked.
			value = int.MinValue;
		}
		return value;
	}
}
