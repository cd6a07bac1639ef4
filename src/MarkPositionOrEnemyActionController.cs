/*
 * Marks the target cell, or the opposing fighter on it, with a marker that shows a countdown of
 * turn steps. Every fighter on the executer's side selects the mark and gets its own count in
 * targetsSteps. Each end of a tracked fighter's step lowers that fighter's count; at zero the
 * fighter unselects and is dropped. Once no counts remain, the markers are destroyed and the
 * action ends. The marked enemy's death, results being shown, or another action of this type from
 * the same side also clears the mark, while the executer's death only drops the executer's count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Settworks.Hexagons;

public class MarkPositionOrEnemyActionController : ActionController
{
	public GameObject enemySelectedMarker;
	public GameObject positionSelectedMarker;
	/// <summary>
	/// Number of turn steps the mark lasts, truncated from Action.value; 2.9 gives 2.
	/// </summary>
	private int stepsCounter = 0;
	private GameObject enemySelectedMarkerInstance;
	private GameObject positionSelectedMarkerInstance;
	private AbstractFighter selectedEnemy;

	/// <summary>
	/// Remaining turn steps per fighter on the executer's side; an entry is removed at zero, and an
	/// empty dictionary clears the mark.
	/// </summary>
	Dictionary<AbstractFighter, int> targetsSteps = new Dictionary<AbstractFighter, int>();

	public override void InitializeAction(ActionController.SerializableAction _serializable, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
	{
		base.InitializeAction(_serializable, _executer, _target, _targetPosition);
	}

	private void OnDisable()
	{
		TurnsManager.OnTurnStepEnds -= HandleOnTurnStepEnds;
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
		if (_action.GetType() == GetType() && _action != this && _action.Executer.IsPlayer == Executer.IsPlayer)
		{
			ClearAll();
		}
	}

	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);
		TryPlayAnimHelper(this, false);
		HexCoord targetPosition = HexCoord.AtPosition(TargetPosition);
		
		bool isInsideGrid = CombatManager.Instance.Grid.IsInsideGrid(targetPosition);

		if (isInsideGrid)
		{
			stepsCounter = (int)Action.value;
			FENLAREXGridCell cell = CombatManager.Instance.Grid.GetCell(targetPosition);
			AbstractFighter enemy = cell.GetFighterIfAny(!Executer.IsPlayer);
			if (enemy != null)
			{
				selectedEnemy = enemy;
				enemySelectedMarkerInstance = Instantiate(enemySelectedMarker) as GameObject;
				MarkEnemy(enemy, stepsCounter);
			}
			else
			{
				positionSelectedMarkerInstance = Instantiate(positionSelectedMarker) as GameObject;
				MarkPosition(targetPosition, stepsCounter);
			}
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters(Executer.IsPlayer);
			foreach (AbstractFighter f in fighters)
			{
				if (enemy != null)
					f.SelectEnemy(enemy, 2);
				else f.SelectPosition(targetPosition, 2);

				// When the mark is cast during the executer's own step, every entry starts one
				// higher. For example, value 2 gives 3 while the marker shows 2, and the end of
				// the executer's step brings its entry back to 2.
				if (CombatManager.Instance.TurnsManager.StepTarget == Executer)
				{
					targetsSteps.Add(f, stepsCounter + 1);
				}
				else targetsSteps.Add(f, stepsCounter);
			}
		}

		TurnsManager.OnTurnStepEnds += HandleOnTurnStepEnds;
		CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
		CombatManager.Instance.OnShowingResults += CombatManager_Instance_OnShowingResults;
		Executer.MyLifeModule.OnKill += HandleOnKill;
		if (selectedEnemy != null)
			selectedEnemy.MyLifeModule.OnKill += HandleSelectedEnemyOnKill;
	}

	private void HandleOnKill(GameObject _who)
	{
		// Drops only the executer's own entry, without unselecting; if that was the last one, the
		// next step end clears the mark.
		if (targetsSteps.ContainsKey(Executer))
		{
			targetsSteps.Remove(Executer);
		}
	}

	private void HandleSelectedEnemyOnKill(GameObject _who)
	{
		ClearAll();
	}

	private void HandleOnTurnStepEnds(ITurnTarget _target)
	{
		// The as-cast gives null for non-fighter targets, which then only reach the emptiness
		// check.
		AbstractFighter fighter = _target as AbstractFighter;
		if (fighter != null && targetsSteps.ContainsKey(fighter))
		{
			targetsSteps[fighter]--;

			if (targetsSteps[fighter] == 0)
			{
				fighter.UnselectEnemy();
				fighter.UnselectPosition();
				targetsSteps.Remove(fighter);
			}
			else
			{
				if (enemySelectedMarkerInstance != null)
				{
					// The shared marker shows the count of whichever fighter's step just ended.
					enemySelectedMarkerInstance.GetComponent<TargetSkillMarker>().UpdateText(targetsSteps[fighter]);
				}
				if (positionSelectedMarkerInstance != null)
				{
					positionSelectedMarkerInstance.GetComponent<TargetSkillMarker>().UpdateText(targetsSteps[fighter]);
				}
			}
		}
		// This runs for untracked targets too, so a mark cast outside the grid, which has no
		// entries, is cleared at the first step end.
		if (targetsSteps.Count == 0)
		{
			ClearAll();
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
		enemySelectedMarkerInstance.SetActive(true);
		enemySelectedMarkerInstance.GetComponent<TargetSkillMarker>().UpdateText(_stepsCounter);
	}

	public void MarkPosition(HexCoord _position, int _stepsCounter)
	{
		positionSelectedMarkerInstance.transform.position = _position.Position3D();
		positionSelectedMarkerInstance.SetActive(true);
		positionSelectedMarkerInstance.GetComponent<TargetSkillMarker>().UpdateText(_stepsCounter);
	}

	private void ClearAll()
	{
		if (enemySelectedMarkerInstance != null)
		{
			Destroy(enemySelectedMarkerInstance);
		}
		if (positionSelectedMarkerInstance != null)
		{
			Destroy(positionSelectedMarkerInstance);
		}

		EndAction();
	}

	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
	{
		int weight = 0;
		AbstractFighter[] enemyFighters = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
		AbstractFighter[] fighters = CombatManager.Instance.GetFighters(_executer.IsPlayer);
		// Blocked when either side has a single fighter, or when the AI already has a priority
		// enemy set.
		if (enemyFighters.Length == 1 || fighters.Length == 1) return int.MinValue;
		//SI hay un target marcado por la AI, bloqueamos la activacion de prioritaryEnemy.
		AbstractFighter targetToCheckPriority = _executer.MyAI.GetPriorityEnemyIfSet();
		if (targetToCheckPriority != null) return int.MinValue;

		//En el caso de tener más de un target, preferimos las dianas con más enemigos cerca.
		int canAttackFighters = 0; //<- Preferimos las dianas que cuenten con más enemigos atacables en su alrededor.
		foreach (AbstractFighter item in fighters)
		{
			if (item.CanAttackTo(_target))
			{
				canAttackFighters++;
			}
		}
		// Counts the executer's side fighters able to attack _target: none gives int.MinValue, one
		// gives 0, two give 1, and three or more give 2.
		if (canAttackFighters == 0) weight = int.MinValue;
		else if (canAttackFighters == 1) weight = 0;
		else if (canAttackFighters == 2) weight = 1;
		else if (canAttackFighters >= 3) weight = 2;

		return weight;
	}
}
