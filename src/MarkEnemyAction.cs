/*
 * Places a marker on the opposing fighter standing in the target cell, or on the cell itself when
 * no enemy is there, and makes the executer select it. While the action is active, the enemy
 * marker's animation is turned on during the executer's turn steps and off when they end. The
 * markers are destroyed and the action ended when the executer or the marked enemy dies or results
 * are shown. The same happens when the executer selects this skill again, or when a
 * MarkPositionOrEnemyActionController from the same side is applied. OnDisable removes the
 * subscriptions made in StartExecutingAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Settworks.Hexagons;

public class MarkEnemyAction : ActionController
{
	public TargetSkillMarker enemySelectedMarker;
	public TargetSkillMarker positionSelectedMarker;
	private TargetSkillMarker enemySelectedMarkerInstance;
	private TargetSkillMarker positionSelectedMarkerInstance;
	private AbstractFighter selectedEnemy;

	public override void InitializeAction(ActionController.SerializableAction _serializable, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
	{
		base.InitializeAction(_serializable, _executer, _target, _targetPosition);
	}

	private void OnDisable()
	{
		TurnsManager.OnTurnStepEnds -= HandleOnTurnStepEnds;
		TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;
		SkillCombatInfo.OnSkillStatusChanged -= SkillCombatInfo_OnSkillStatusChanged;
		// The null checks keep unsubscription from touching a missing CombatManager instance or
		// executer.
		if (CombatManager.Instance != null)
			CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
		if (CombatManager.Instance != null)
			CombatManager.Instance.OnShowingResults -= CombatManager_Instance_OnShowingResults;
		if (Executer != null)
			Executer.MyLifeModule.OnKill -= HandleOnKill;

		if (selectedEnemy != null)
			selectedEnemy.MyLifeModule.OnKill -= HandleSelectedEnemyOnKill;
	}

	private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
	{
		// The type match is exact, so subclasses don't count; only a different action whose
		// executer is on the same side clears this mark.
		if (_action.GetType() == typeof(MarkPositionOrEnemyActionController) && _action != this && _action.Executer.IsPlayer == Executer.IsPlayer)
		{
			ClearAll();
		}
	}

	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);
		HexCoord targetPosition = HexCoord.AtPosition(TargetPosition);

		bool isInsideGrid = CombatManager.Instance.Grid.IsInsideGrid(targetPosition);

		if (isInsideGrid)
		{
			FENLAREXGridCell cell = CombatManager.Instance.Grid.GetCell(targetPosition);
			// Looks for a fighter on the side opposite the executer.
			AbstractFighter enemy = cell.GetFighterIfAny(!Executer.IsPlayer);
			if (enemy != null)
			{
				selectedEnemy = enemy;
				// MarkEnemy parents this instance to the enemy, so the marker moves with it.
				enemySelectedMarkerInstance = Instantiate(enemySelectedMarker) as TargetSkillMarker;
				MarkEnemy(enemy, 0);
			}
			else
			{
				positionSelectedMarkerInstance = Instantiate(positionSelectedMarker) as TargetSkillMarker;
				MarkPosition(targetPosition, 0);
			}
			if (enemy != null)
				Executer.SelectEnemy(enemy, 2);
			else Executer.SelectPosition(targetPosition, 2);
			// Deferred to the end of the frame, and it only affects the enemy marker's animation.
			StartCoroutine(DisableAnimationWithDelay());
		}

		// These subscriptions are made even when the target lies outside the grid and nothing was
		// marked.
		TurnsManager.OnTurnStepEnds += HandleOnTurnStepEnds;
		TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
		CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
		CombatManager.Instance.OnShowingResults += CombatManager_Instance_OnShowingResults;
		Executer.MyLifeModule.OnKill += HandleOnKill;
		SkillCombatInfo.OnSkillStatusChanged += SkillCombatInfo_OnSkillStatusChanged; 
		if (selectedEnemy != null)
			selectedEnemy.MyLifeModule.OnKill += HandleSelectedEnemyOnKill;
	}

	private void SkillCombatInfo_OnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
	{
		ActiveSkillSO skill = GetContextEntry<ActiveSkillSO>("Skill");
		// Only a new selection of this same skill by this executer clears, so a fresh use replaces
		// the old marker.
		if (_activeSkill == skill && _skillInfo.Fighter == Executer)
		{
			if (_selected)
			{
				ClearAll();
			}
		}
	}


	private IEnumerator DisableAnimationWithDelay()
	{
		yield return new WaitForEndOfFrame();

		if (enemySelectedMarkerInstance == null) yield break;

		TurnsManager turnManager = CombatManager.Instance.TurnsManager;

		// The animation stays on only while the executer is the current step target and the turn
		// isn't interrupted.
		if (turnManager.StepTarget == Executer && !turnManager.Interrupted)
		{
			enemySelectedMarkerInstance.ToggleAnimation(true);
		}
		else
		{
			enemySelectedMarkerInstance.ToggleAnimation(false);
		}
	}

	private void HandleOnKill(GameObject _who)
	{
		ClearAll();
	}

	private void HandleSelectedEnemyOnKill(GameObject _who)
	{
		ClearAll();
	}

	private void HandleOnTurnStepStarts(ITurnTarget _target)
	{
		if (enemySelectedMarkerInstance != null && (AbstractFighter)_target == Executer)
		{
			enemySelectedMarkerInstance.ToggleAnimation(true);
		}
	}

	private void HandleOnTurnStepEnds(ITurnTarget _target)
	{
		if (enemySelectedMarkerInstance != null && (AbstractFighter)_target == Executer)
		{
			enemySelectedMarkerInstance.ToggleAnimation(false);
		}
	}

	private void CombatManager_Instance_OnShowingResults(MatchResult _matchResult, float _animationTime)
	{
		ClearAll();
	}

	public void MarkEnemy(AbstractFighter _enemy, int _stepsCounter)
	{
		enemySelectedMarkerInstance.transform.SetParent(_enemy.MyTransform, false);
		enemySelectedMarkerInstance.transform.localPosition = Vector3.zero;
		enemySelectedMarkerInstance.gameObject.SetActive(true);
		enemySelectedMarkerInstance.UpdateText(-1);
	}

	public void MarkPosition(HexCoord _position, int _stepsCounter)
	{
		positionSelectedMarkerInstance.transform.position = _position.Position3D();
		positionSelectedMarkerInstance.gameObject.SetActive(true);
		positionSelectedMarkerInstance.UpdateText(-1);
	}

	private void ClearAll()
	{
		// Either marker is destroyed if present, then the action ends.
		if (enemySelectedMarkerInstance != null)
		{
			Destroy(enemySelectedMarkerInstance.gameObject);
		}
		if (positionSelectedMarkerInstance != null)
		{
			Destroy(positionSelectedMarkerInstance.gameObject);
		}

		EndAction();
	}

	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
	{
		// Every call returns the lowest possible weight.
		return int.MinValue;
	}
}
