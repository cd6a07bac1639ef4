/*
 * Moves the executer by a jump to a hex cell at or next to the target, reserving that cell and
 * interpolating the transform over the animation's movement window. GetValidAttackPosition picks
 * the destination: the target cell if it can be stood on, otherwise the neighbour nearest the
 * executer, or for area attacks the neighbour touching most enemies. The flight starts only when
 * the animation's movement-start event fires, and Update then drives position, facing and replay
 * ticks. The action ends on landing, or on the skill-hit callback when endsWithAttack is set.
 * EndAction releases the reservation, restores snapping and drops the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Settworks.Hexagons;

public class JumpBaseAction : ActionController
{
	/// <summary>
	/// Hex distance from the executer below which the fighter jumps in place; with 1, only a target
	/// on the executer's own cell keeps it still.
	/// </summary>
	public int minDistanceForDisplacement = 1;
	public bool endsWithAttack;
	protected HexCoord validTargetPoint;
	private FENLAREXGridCell validTargetCell;
	/// <summary>
	/// True only while flying toward the destination; CanBeInterrupted returns its negation, so
	/// attacks received mid-air don't end the action.
	/// </summary>
	private bool goToCord;
	/// <summary>
	/// Interpolation parameter running from 0 at originalPosition to 1 at the destination.
	/// </summary>
	private float timeCounter;
	/// <summary>
	/// Captured by GetValidAttackPosition as the lerp's start, so that search must run before the
	/// flight begins.
	/// </summary>
	private Vector3 originalPosition;
	private HexCoord previousPoint;
	private AbstractFighter enemyToLookAt;
	private float movementTime;
	protected bool isAreaAttack = false;
	//Para evitar borde en cambio de celda.
	private Vector3 offsetToAvoidIndeterministicBehaviour;
	/// <summary>
	/// Used per frame as a Lerp factor scaled by deltaTime: about 0.67 at 60 fps, and from a
	/// deltaTime of 0.025 upward it reaches 1 and the rotation snaps.
	/// </summary>
	private static readonly float IN_AIR_ROTATION_SPEED = 40f;

	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);

		bool validPositionExist = false;
		validTargetPoint = GetValidAttackPosition(Executer, Target, TargetPosition, out validPositionExist);

		// Leaving here comes before any subscription or reservation; EndAction's unsubscriptions
		// are then no-ops for handlers never added, and the null cell is skipped.
		if (!validPositionExist)
		{
			EndAction();
			return;
		}

		// Moves the stored target onto the chosen cell's centre.
		TargetPosition = validTargetPoint.Position3D();

		FENLAREXGrid grid = CombatManager.Instance.Grid;
		validTargetCell = grid.GetCell(validTargetPoint);
		// Held until EndAction cancels the reservation.
		validTargetCell.Reserve(Executer);
		offsetToAvoidIndeterministicBehaviour = Vector3.Cross((TargetPosition - Executer.transform.position).normalized, Vector3.up) * 1.1f;

		if (endsWithAttack)	WaitForHit();

		// Snapping is turned off only when there is a cell to travel to, leaving Update free to
		// move the transform; EndAction turns it back on at the current cell.
		if (HexCoord.Distance(Executer.GetPoint(), validTargetPoint) > 0)
			Executer.ToggleSnapToDesiredPosition(false);

		Executer.OnAttackReceived += Executer_OnAttackReceived;
		Executer.MyLifeModule.OnKill += Executer_MyLifeModule_OnKill;
		previousPoint = Executer.GetPoint();
		enemyToLookAt = Target;

		AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();
		animationNotifier.OnSkillTickIncrease += AnimationNotifier_OnSkillTickIncrease;
		StartJumpAttack();
	}

	private void StartJumpAttack()
	{
		PlayActionAnim(false);
		AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();
		animationNotifier.RegisterMovementStartCallback(() =>
		{
			// The flight length in seconds comes from the clip's two movement events; Update
			// divides deltaTime by it.
			float movementTime = animationNotifier.MeasureTimeBetweenTwoEventsInCurrentState("MovementStartEvent", "MovementEndEvent");
			this.movementTime = movementTime;
			timeCounter = 0f;
			goToCord = HexCoord.Distance(Executer.GetPoint(), validTargetPoint) >= minDistanceForDisplacement;
		});
	}

	private void AnimationNotifier_OnSkillTickIncrease()
	{
		string message = null;
		// Each skill tick event from the animation advances the replay tick count by one.
		CombatManager.Instance.ReplayManager.IncrementTickCount(message);
	}

	private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
	{
		if (CanBeInterrupted())
			EndAction();
	}
	private void Executer_MyLifeModule_OnKill(GameObject _who)
	{
		EndAction();
	}

	private void WaitForHit()
	{
		Executer.GetComponent<AnimationNotifier>().RegistreSkillHitCallback(() =>
		{
			if (this == null) return;

			HitAction();
		});
	}
	protected virtual void HitAction()
	{
		Executer.MyCombatStatistics.attacksDone++;
		EndAction();
	}

	protected override void EndAction()
	{
		if (!HasFinished())
		{
			Executer.OnAttackReceived -= Executer_OnAttackReceived;
			Executer.MyLifeModule.OnKill -= Executer_MyLifeModule_OnKill;
			if (validTargetCell != null)
				validTargetCell.CancelReserve(Executer);
			Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());
			AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();
			animationNotifier.OnSkillTickIncrease -= AnimationNotifier_OnSkillTickIncrease;
		}
		base.EndAction();
	}

	protected override void Update()
	{
		base.Update();

		//Move inside the grid.
		if (goToCord && !HasFinished())
		{
			Vector3 targetPosition = validTargetPoint.Position3D();
			Vector3 toTarget = Vector3.zero;

			//Si el target tiene una posición explícita, giramos hacía ella, sino, a su centro.
			if (enemyToLookAt == null)  toTarget = targetPosition - Executer.transform.position;
			else toTarget = enemyToLookAt.transform.position - Executer.transform.position;

			// Flattening keeps the turn about the vertical axis, and the zero check keeps
			// LookRotation away from a zero vector.
			toTarget.y = 0;

			if (toTarget != Vector3.zero) Executer.transform.rotation = Quaternion.Lerp(Executer.transform.rotation, Quaternion.LookRotation(toTarget), Time.deltaTime * IN_AIR_ROTATION_SPEED);

			float movementCurveControllerValue = Executer.MyAnimator.GetFloat("movementCurveControlled");
			// Vector3.Lerp clamps its parameter to 0..1, so a timeCounter overshoot still lands on
			// the destination.
			Executer.MyTransform.position = Vector3.Lerp(originalPosition, targetPosition, timeCounter); //Movimiento

			//Increase one tick when a variation has been made (crossed a cell).
			HexCoord actualPoint = Executer.GetPoint(offsetToAvoidIndeterministicBehaviour);
			// Sampling with the sideways offset and comparing with previousPoint advances the
			// replay tick once per crossed cell.
			if (actualPoint != previousPoint)
			{
				string message = null;
				CombatManager.Instance.ReplayManager.IncrementTickCount(message);
				previousPoint = actualPoint;
			}

			// Per-frame progress is deltaTime over movementTime, scaled by the animator curve. For
			// example, 0.02 s over 0.5 s with curve 1 adds 0.04, reaching 1 after 25 frames.
			if (timeCounter < 1) timeCounter += (Time.deltaTime / movementTime) * movementCurveControllerValue;

			//Detect when has found the target.
			float distance = (Executer.MyTransform.position - targetPosition).magnitude;
			// Within 0.25 units the flight stops and the facing is fixed. Without endsWithAttack
			// the fighter is placed on the cell and ended here; otherwise the hit callback ends
			// it.
			if (distance < 0.25f)
			{
				goToCord = false;
				if (enemyToLookAt != null) Executer.GetComponent<FighterRotationMovement>().FixRotation(Target.transform.position - Executer.transform.position);
				else Executer.GetComponent<FighterRotationMovement>().FixRotation(toTarget);

				if (!endsWithAttack)
				{
					Executer.MyTransform.position = targetPosition;
					EndAction();
				}
			}
		}
	}

	public override string DoErrorsCheckBeforeApply()
	{
		string errorMessage = null;
		bool validPositionExist = false;
		// Runs the same search as StartExecutingAction, so it also overwrites validTargetPoint and
		// originalPosition; a null result lets the jump go ahead.
		validTargetPoint = GetValidAttackPosition(Executer, Target, TargetPosition, out validPositionExist);

		if (!validPositionExist)
		{
			errorMessage = RebornLocalization.Get("NO_SPACE_TO_JUMP_ERROR");
		}

		return errorMessage;
	}

	protected HexCoord GetValidAttackPosition(AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition, out bool _validPositionExist)
	{
		FENLAREXGrid fenlarexGrid = CombatManager.Instance.Grid;
		HexCoord targetPoint = HexCoord.AtPosition(_targetPosition);
		HexCoord returnCoords = targetPoint;
		HexCoord executerPoint = _executer.GetPoint();

		//Check point
		float distance = HexCoord.Distance(executerPoint, targetPoint);
		originalPosition = _executer.MyTransform.position;

		// Distance 0, or below minDistanceForDisplacement, keeps the executer on its own cell and
		// always reports success.
		if (distance > 0 && distance >= minDistanceForDisplacement)
		{
			// The target cell is checked with IsAccessible(null), while the neighbours below are
			// checked against the executer.
			bool targetPointIsValid = (fenlarexGrid.IsInsideGrid(targetPoint) && fenlarexGrid.GetCell(targetPoint).IsAccessible(null)
			                        && fenlarexGrid.GetCell(targetPoint).CanStay) && !fenlarexGrid.GetCell(targetPoint).IsATrap();
			IEnumerable<HexCoord> neighbours = targetPoint.Neighbors();

			//SearchPosition but the nearest one or the one with more enemies near with multiple targets
			if (!targetPointIsValid)
			{
				HexCoord validTargetPoint = returnCoords;
				// For example, with min 1, an executer 3 cells away and a trap on the target cell,
				// the target's neighbours are searched; if none qualifies, returnCoords stays the
				// target cell and the flag is false.
				if (!isAreaAttack)
					SearchNearestValidPosition(out validTargetPoint, out _validPositionExist, _executer, neighbours);
				else
					SearchValidPositionWithMoreEnemies(out validTargetPoint, out _validPositionExist, _executer, neighbours);

				if (_validPositionExist)
					returnCoords = validTargetPoint;
			}
			else
			{
				returnCoords = targetPoint;
				_validPositionExist = true;
			}
		}
		else
		{
			returnCoords = executerPoint;
			_validPositionExist = true;
		}

		return returnCoords;
	}

	public void SearchNearestValidPosition(out HexCoord _validPosition, out bool _validPositionExist, AbstractFighter _executer, IEnumerable<HexCoord> _neighbours)
	{
		FENLAREXGrid fenlarexGrid = CombatManager.Instance.Grid;
		int distanceMinToTargetPos = int.MaxValue;
		_validPosition = new HexCoord();
		_validPositionExist = false;

		foreach (HexCoord neighbour in _neighbours)
		{
			//It is a free position
			if (fenlarexGrid.IsInsideGrid(neighbour) && fenlarexGrid.GetCell(neighbour).IsAccessible(_executer)
			    && fenlarexGrid.GetCell(neighbour).CanStay && !fenlarexGrid.GetCell(neighbour).IsATrap())
			{
				//Check if it is the most valid position
				int distanceNeighbourToExecuter = HexCoord.Distance(_executer.GetPoint(), neighbour);
				// The strict comparison keeps the first neighbour in enumeration order on ties.
				if (distanceNeighbourToExecuter < distanceMinToTargetPos)
				{
					distanceMinToTargetPos = distanceNeighbourToExecuter;
					_validPosition = neighbour;
				}
			}
		}

		// Still int.MaxValue means no neighbour qualified, and _validPosition stays a default
		// HexCoord.
		if (distanceMinToTargetPos == int.MaxValue)
			_validPositionExist = false;
		else _validPositionExist = true;
	}

	public void SearchValidPositionWithMoreEnemies(out HexCoord _validPosition, out bool _validPositionExist, AbstractFighter _executer, IEnumerable<HexCoord> _neighbours)
	{
		//Obtenemos los marcos con los enemigos.
		AbstractFighter[] enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
		// With exactly one enemy the choice reduces to the nearest valid neighbour.
		if (enemies.Length == 1)
		{
			//Si solo hay un target lo buscamos el más cercano.
			SearchNearestValidPosition(out _validPosition, out _validPositionExist, _executer, _neighbours);
			return;
		}

		FENLAREXGrid fenlarexGrid = CombatManager.Instance.Grid;
		// Starting at int.MinValue lets the first valid neighbour win even with no enemies around
		// it.
		int maxEnemies = int.MinValue;
		int distanceMinToTargetPos = int.MaxValue;
		_validPosition = new HexCoord();
		_validPositionExist = false;
		List<HexCoord> equalMaxEnemiesPositions = new List<HexCoord>();

		//Intentamos colocarlo cerca de todos los enemigos (de haberlos).
		foreach (HexCoord neighbour in _neighbours)
		{
			//It is a free position
			if (fenlarexGrid.IsInsideGrid(neighbour) && fenlarexGrid.GetCell(neighbour).IsAccessible(_executer)
			    && fenlarexGrid.GetCell(neighbour).CanStay && !fenlarexGrid.GetCell(neighbour).IsATrap())
			{
				//Comprobamos cuantos enemigos se encuentran alrededor.
				int enemiesAroundCounter = 0;
				for (int i = 0; i < enemies.Length; i++)
				{
					int distance = HexCoord.Distance(neighbour, enemies[i].GetPoint());
					// Only enemies on directly adjacent cells count.
					if (distance == 1)
						enemiesAroundCounter++;
				}
				//Comprobamos si es el más valido.
				if (enemiesAroundCounter > maxEnemies)
				{
					equalMaxEnemiesPositions.Clear();
					maxEnemies = enemiesAroundCounter;
					equalMaxEnemiesPositions.Add(neighbour);
					_validPositionExist = true;
				}
				//La posición tiene el mismo número de enemigos que hemos visto hasta el momento en el tick, por lo que guardamos todas las que en este tick pueden ser validas
				else if (enemiesAroundCounter == maxEnemies)
				{
					equalMaxEnemiesPositions.Add(neighbour);
				}
			}
		}

		//En caso de guardar varias posiciones válidas por mismo máximo numero de enemigos, comprobamos cuál es la más cercana.
		if (equalMaxEnemiesPositions.Count > 0)
		{
			// Ties on enemy count go to the neighbour nearest the executer. For example, A with 2
			// enemies at distance 3 and B with 2 at distance 2 gives B.
			for (int i = 0; i < equalMaxEnemiesPositions.Count; i++)
			{
				HexCoord neighbour = equalMaxEnemiesPositions[i];

				int distanceNeighbourToExecuter = HexCoord.Distance(Executer.GetPoint(), neighbour);
				if (distanceNeighbourToExecuter < distanceMinToTargetPos)
				{
					distanceMinToTargetPos = distanceNeighbourToExecuter;
					_validPosition = neighbour;
				}
			}
		}
	}

	public override bool CanBeInterrupted()
	{
		return !goToCord;
	}
}
