using System;
using System.Diagnostics;
using System.Linq;
using DG.Tweening;
using Settworks.Hexagons;
using Debug = UnityEngine.Debug;
using UnityEngine;

/// <summary>
/// This Action controller just works as a MOVEMENT, never used for skills such as movement increase or movement decrease. So, we MUST discard
/// charged movement states or movement stats
/// </summary>
public class MovementActionController : ActionController
{
	private static readonly float DEFAULT_TARGET_UMBRAL = 0.1f;
	private static readonly float ATTACK_WITH_JUMP_UMBRAL = 1.45f;
	public string animatorMoveBoolName = "move";
	public string dodgeTriggerName = "dodge";
	public int cellDistanceToStrafe = 10;
	public float movementSpeed = 1.2f;
	//Number of times the executer can dodge per turn
	public int maxDodges = 1;
	//Speed tweaker for the desired position when dodging.
	//The default dodging movement speed is 80% of the base movement speed.
	public float dodgeSpeedModifier = 0.8f;
	private HexCoord currentPathPoint;
	private FENLAREXGrid grid;
	//If the animator is still waiting for the movement state
	private bool waitingMoving = true;
	private int movementTagHash = Animator.StringToHash("MovementTag");
	private int movementTransitionHash = Animator.StringToHash("ToMovement");

	private HexPathNode[] path;
	private int pathIndex;

	private int dodgeCounter;
	private bool dodging;

	private MovementActionController.SerializableMovementAction castedAction;
	private HexCoord nextPoint;

	private HexCoord previousPoint;

	private int nearEnemyMovementCost;

	/// <summary>
	/// This Action Controller always got a target (a HexCoord)
	/// </summary>
	/// <value>The target hext point.</value>
	public HexCoord TargetHextPoint { get; set; }

	public bool EnoughtMovementPoints { get; private set; }

	public bool ThereIsPath { get; private set; }

	public override void InitializeAction(ActionController.SerializableAction _serializable, AbstractFighter _executer, AbstractFighter _target
		, Vector3 _targetPosition = new Vector3())
	{
		base.InitializeAction(_serializable, _executer, _target, _targetPosition);
		castedAction = _serializable as MovementActionController.SerializableMovementAction;
		grid = CombatManager.Instance.Grid;
		TargetHextPoint = HexCoord.AtPosition(_targetPosition);
	}

	public override void StartExecutingAction(Action _callback)
	{
		base.StartExecutingAction(_callback);
		currentPathPoint = Executer.GetPoint();
		previousPoint = Executer.GetPoint();
		nextPoint = currentPathPoint;
		// Without enemy range the cost near enemies is 1; a flee context also forces 1, whatever
		// the stat says.
		nearEnemyMovementCost = castedAction.affectedByEnemyRange ? (int)Executer.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST) : 1;
		if (context.ContainsKey("Flee") && (bool)context["Flee"])
		{
			nearEnemyMovementCost = 1;
		}

		path = grid.GetAStarPath(Executer, TargetHextPoint, Color.blue, nearEnemyMovementCost);

		// With no path the target becomes the current cell and all movement points are cleared, so
		// the fighter cannot try moving again this turn.
		if (path == null || path.Length == 0)
		{
			TargetHextPoint = Executer.GetPoint();
			Executer.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
			EndAction();
		}
		else
		{
			// The target is moved to the last reachable node, which can differ from the requested
			// cell.
			TargetHextPoint = path[path.Length - 1].Location;

			pathIndex = 0;
			nextPoint = path[pathIndex].Location;

			ToggleMove(true);
			CheckDodgeMovement(path[pathIndex].Location);
		}

		// Cells are reserved in both branches so other fighters plan around the current and next
		// cell.
		ReserveCells();
	}

	protected override void Update()
	{
		base.Update();

		if (HasFinished())
		{
			return;
		}

		//This control for movement, dodging, and so on. Only EnoughtMovementPoints the move rounds must change
		//A movement will only end if the path is finished, and it will consume a movement point
		AnimatorStateInfo state = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);

		//Check if the current state is the final state that must be looking for (otherwise, it will be moving before the animation)
		if (state.tagHash == movementTagHash)
		{
			MovementStateReached();
		}
		else
		{
			if (Executer.MyAnimator.GetAnimatorTransitionInfo(0).userNameHash == movementTransitionHash)
			{
				MovementStateReached();
			}
		}

		if (hasFinished || waitingMoving)
		{
			return;
		}

		FENLAREXGrid grid = this.grid;

		// Past the path end the fighter stays on its current cell.
		nextPoint = PathEndsReached(pathIndex) ? currentPathPoint : path[pathIndex].Location;

		Vector3 nextPathPosition = grid.GetPosition(nextPoint);
		Vector3 myPosition = Executer.MyTransform.position;

		//Do the dodging movement (side & back). It will change the nextPoint with the point where the executer must dodge
		if (!dodging)
		{
			CheckDodgeMovement(nextPoint);
		}

		//Calculate the real movement speed because the velocity.sqrMagnitud may a slow movement in dodging (but fast in real movement)
		float realSpeed = Executer.MyAnimator.velocity.magnitude;
		// The animator speed is scaled, so movement follows the root motion rate: slower while
		// dodging, faster when walking.
		realSpeed *= dodging ? dodgeSpeedModifier : movementSpeed;

		Vector3 desiredRelativeDird = nextPathPosition - myPosition;
		float relativeSqDist = desiredRelativeDird.sqrMagnitude;

		Executer.MyAnimator.SetFloat("movementForward", 1f, 0.3f, Time.deltaTime);
		//Adjust lookAt rotation when dodging
		Vector3 dir = Vector3.zero;
		// While dodging the fighter keeps facing the selected enemy instead of the path.
		if (Executer.SelectedEnemy != null && dodging)
		{
			dir = Executer.SelectedEnemy.MyTransform.position;
		}
		else
		{
			dir = nextPathPosition;
		}

		//Move the transform to the desired position
		Executer.MyTransform.position = Vector3.MoveTowards(Executer.MyTransform.position, nextPathPosition, realSpeed * Time.deltaTime);
		//Process the next rotations from the current (Prevents an weird rotation from AI)
		Quaternion desiredLookAt = Quaternion.LookRotation(dir - myPosition);
		Executer.MyTransform.rotation = Quaternion.RotateTowards(Executer.MyTransform.rotation, desiredLookAt, Time.deltaTime * 400f);

		float targetUmbral = DEFAULT_TARGET_UMBRAL;
		// On the last step of a path longer than two nodes, without a dodge, the arrival radius
		// widens so the jump attack starts early.
		if (castedAction.jumpAttack && PathEndsReached(pathIndex + 1) && pathIndex > 1 && dodgeCounter == 0)
		{
			//Set flag
			HitActionController.SetRunAttackFlag();
			targetUmbral = ATTACK_WITH_JUMP_UMBRAL;
		}

		//Distance control
		if (relativeSqDist < targetUmbral)
		{	
			//Reached the point

			//Remove an unit from the movement points and if movement set to false
			//This can't be to do at start because the ENEMIES RESERVE CELLS USING THE MOVEMENT CHARGED AND NOT THE CHARGED ONE
			EnoughtMovementPoints = ConsumePoints();

			// The reservation is released before the indices advance so the old cells are freed,
			// then the new pair is reserved.
			CancelReserve();

			currentPathPoint = nextPoint;
			pathIndex++;

			nextPoint = PathEndsReached(pathIndex) ? currentPathPoint : path[pathIndex].Location;

			ReserveCells();

			//To change the point in the replay
			string breakpointValue = null;
			CombatManager.Instance.ReplayManager.IncrementTickCount(breakpointValue);

			ThereIsPath = !PathEndsReached(pathIndex);
			if (!EnoughtMovementPoints || !ThereIsPath)
			{
				EndAction();
			}

			dodging = false;
		}

		HexCoord currentPoint = Executer.GetPoint();
		if (currentPoint != previousPoint)
		{
			//To change the point in the replay
			string breakpointValue = null;
			CombatManager.Instance.ReplayManager.IncrementTickCount(breakpointValue);
			previousPoint = currentPoint;
		}
	}

	protected override void Interrupt()
	{
		base.Interrupt();

		// If the next cell is already the fighter's cell, the step is charged before snapping.
		if (nextPoint == Executer.GetPoint())
		{
			ConsumePoints();
		}

		Vector3 position = FENLAREXExtensionMethods.Position3D(Executer.GetPoint());
		Executer.ToggleSnapToDesiredPosition(true, position);
		ToggleMove(false);
		CancelReserve();
	}

	protected override void EndAction()
	{
		if (!HasFinished())
		{
			ToggleMove(false);
			CancelReserve();
		}

		base.EndAction();
	}

	private void ToggleMove(bool _toggle)
	{
		Executer.MyAnimator.SetBool(animatorMoveBoolName, _toggle);

		//The idle position always returns to the normal position, so /dodge only has sense when triggering a movement (jump + attack)
		if (_toggle)
		{
			Executer.MyAnimator.SetInteger(animationSelectorParameter, 0);
		}

		if (!_toggle)
		{
			Executer.MyAnimator.ResetTrigger(dodgeTriggerName);
			Executer.MyAnimator.SetFloat("movementForward", 0f, 0.3f, Time.deltaTime);
			Executer.MyAnimator.SetFloat("movementSide", 0f, 0.3f, Time.deltaTime);
		}
	}

	private void CheckDodgeMovement(HexCoord _nextPoint)
	{
		if (Executer.SelectedEnemy != null)
		{
			int distance = HexCoord.Distance(Executer.SelectedEnemy.GetPoint(), Executer.GetPoint());
			if (distance == 1 && dodgeCounter < maxDodges)
			{
				Quaternion oldRot = Executer.transform.rotation;

				HexCoord currentPoint = Executer.GetPoint();
				HexCoord backRight = FENLAREXGrid.GetHexForwardPoint(Executer.MyTransform, currentPoint, 60);
				HexCoord left = FENLAREXGrid.GetHexForwardPoint(Executer.MyTransform, currentPoint, 120);
				HexCoord backLeft = FENLAREXGrid.GetHexForwardPoint(Executer.MyTransform, currentPoint, -60);
				HexCoord right = FENLAREXGrid.GetHexForwardPoint(Executer.MyTransform, currentPoint, -120);
				HexCoord back = FENLAREXGrid.GetHexForwardPoint(Executer.MyTransform, currentPoint, -180);

				int random = -1;
				// Dodge selectors: 3 for back-right or left, 2 for back-left or right, 4 for
				// straight back; any other direction is not a dodge.
				if (_nextPoint == backRight || _nextPoint == left)
				{
					random = 3;
				}
				else if (_nextPoint == backLeft || _nextPoint == right)
				{
					random = 2;
				}
				else if (_nextPoint == back)
				{
					random = 4;
				}

				if (random != -1)
				{
					dodging = true;

					Executer.MyAnimator.SetInteger(animationSelectorParameter, random);
					Executer.MyAnimator.SetTrigger(dodgeTriggerName);
					dodgeCounter++;
				}
				else
				{
					Executer.transform.rotation = oldRot;
				}
			}
		}
	}

	private bool PathEndsReached(int _index)
	{
		// An empty path counts as already finished at any index.
		return _index >= path.Length || path.Length == 0;
	}

	public void MovementStateReached()
	{
		waitingMoving = false;
	}

	private bool ConsumePoints()
	{
		bool result = false;

		int movementPoints = Executer.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);

		if (!PathEndsReached(pathIndex))
		{
			//Consume the points based on the cost of the next path point (The cost represents the movement cost)
			int pointsCost = (int)grid.GetCellCost(false, Executer.IsPlayer, nearEnemyMovementCost, path[pathIndex], nextPoint, Executer);

			if (castedAction.consumeMovementPoints)
			{
				//If there are no movement points left, set movement to false
				movementPoints = Executer.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, -pointsCost);
				// Reaching exactly zero points ends the movement after this cell.
				result = movementPoints > 0;
			}
			else
			{
				result = true;
			}
		}

		return result;
	}

	private void ReserveCells()
	{
		FENLAREXGridCell cell = grid.GetCell(currentPathPoint);
		cell.Reserve(Executer);
		if (nextPoint != currentPathPoint)
		{
			FENLAREXGridCell nextCell = grid.GetCell(nextPoint);
			nextCell.Reserve(Executer);
		}
	}

	private void CancelReserve()
	{
		FENLAREXGridCell cell = grid.GetCell(currentPathPoint);
		cell.CancelReserve(Executer);

		// Both cells are released even when they are the same cell.
		FENLAREXGridCell nextCell = grid.GetCell(nextPoint);
		nextCell.CancelReserve(Executer);
	}

	public override bool CanBeInterrupted()
	{
		return true;
	}

	[Serializable]
	public class SerializableMovementAction : ActionController.SerializableAction
	{
		public bool affectedByEnemyRange;
		public bool consumeMovementPoints;
		public bool jumpAttack = true;
	}
}
