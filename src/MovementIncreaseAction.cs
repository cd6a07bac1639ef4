using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This skill will add movement points to the caster, but it also will calculate the IA weighting
/// </summary>
public class MovementIncreaseAction : ModifyConsumablePointsAction
{
	
	public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill,
		SkillAIEvaluationTrigger _trigger)
	{
		//Evaluate if the executer can reach a determined enemy
		FENLAREXGrid grid = CombatManager.Instance.Grid;
		int nearEnemyMovementCost = (int)_executer.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST);

		int value = base.EvaluateWeightForAI(_executer, _target, _position, _activeSkill, _trigger);
		// A negative base score means an active instance already exists, so no path checking is
		// done.
		if (value >= 0)
		{
			AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!_executer.IsPlayer);
			foreach (AbstractFighter enemy in enemies)
			{
				HexPathNode[] path = grid.GetAStarPath(_executer, enemy.GetPoint(), Color.clear, nearEnemyMovementCost);
				if (path != null && path.Length > 0)
				{
					//There is a possible path
					int movementPoints = _executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
					// Path length is compared with movement points directly, treating each node as
					// one point.
					if (path.Length > movementPoints)
					{
						//Not reachabe now but in next turn
						value = Mathf.Max(value, 2);
					}
					else if (path.Length == movementPoints)
					{
						//Just can reach this turn, so not so important
						value = Mathf.Max(value, 1);
					}
					else if (path.Length <= movementPoints)
					{
						//Already movedx
						value = Mathf.Max(value, 0);
					}
				}

				// 2 is the highest score here, so the enemy scan stops as soon as it is reached.
				if (value == 2)
				{
					//Max value so we break here
					break;
				}
			}
		}

		return value;
	}
}
