/*
 * Moves a fighter along the hex line toward a target and into a cell next to a fighter, with the
 * animator's curve driving position and a replay tick counted as the fighter crosses cells.
 * GetValidAttackPosition picks the destination cell and the fighter to face. StartExecutingAction
 * reserves that cell, hooks events and starts the animation, whose movement-start callback
 * switches the outbound leg on. Update moves the fighter out, and once a subclass calls
 * ReturnToPosition it moves the fighter from the hit point back onto the chosen cell. EndAction
 * undoes the subscriptions, the reservation and the snapping in one guarded pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameSparks.Core;
using Settworks.Hexagons;

/// <summary>
/// the difference in the movements in this action is done by the Action Doer
/// </summary>
public class DashAction : ActionController
{
    /// <summary>
    /// Key passed to CombatRandom.Range when choosing among equally valid destination cells.
    /// </summary>
    public const string SEED_ID = "DashAction";

    private const float RETURN_POSITION_TIME = 0.8f;
    /// <summary>
    /// Multiplies Time.deltaTime in the Quaternion.Lerp of the return leg; at 60 fps the factor is
    /// about 0.67 per frame, so the fighter turns toward its enemy within a few frames.
    /// </summary>
    private static readonly float IN_AIR_ROTATION_SPEED = 40.0f;
    private const float STOP_DISTANCE = 3.3f;
    private const string NO_POSITION_FOUND_ERROR = "INVALID_DASH_POSITION_ERROR"; 

    /// <summary>
    /// Destination cell from GetValidAttackPosition, written by both DoErrorsCheckBeforeApply and
    /// StartExecutingAction and read by subclasses to test whether the target is still in reach.
    /// </summary>
    protected HexCoord validTargetPoint = HexCoord.zero;
    /// <summary>
    /// Cell reserved for the executer in StartExecutingAction; EndAction cancels the reservation
    /// only when this is set.
    /// </summary>
    private FENLAREXGridCell validTargetCell;

    private bool goToCord = false; //the fighter is going to the cord selected

    private bool returnToPosition; //the fighter return to the desired position (the center of the cell)
    /// <summary>
    /// Compared with the hex distance when movement starts; at the default 1, a fighter already on
    /// its destination cell does not travel.
    /// </summary>
    public int minDistanceForDisplacement = 1;// la dstancia minima para q sea valida la cordenada
    private float timeCounter = 0;

    /// <summary>
    /// Start of the outbound interpolation, taken as the center of the executer's cell rather than
    /// its transform position.
    /// </summary>
    private Vector3 originalPosition;
    /// <summary>
    /// Start of the return interpolation, recorded by ReturnToPosition at the moment of the hit.
    /// </summary>
    private Vector3 originalHitPosition;
    /// <summary>
    /// Last hex sampled in Update; a change of hex adds a replay tick.
    /// </summary>
    private HexCoord previousPoint;
    /// <summary>
    /// Fighter the executer turns toward on the return leg, set from Target after Target has been
    /// replaced by the chosen fighter.
    /// </summary>
    AbstractFighter enemyToLookAt;
    protected bool returnToPositionCompleted;
    /// <summary>
    /// When false, reaching the cell on the return leg only sets returnToPositionCompleted and
    /// leaves ending the action to the subclass.
    /// </summary>
    protected bool endActionWhenReturnToPosition = true;
    /// <summary>
    /// Seconds between MovementStartEvent and MovementEndEvent in the current animator state,
    /// measured when movement starts.
    /// </summary>
    private float movementTime;

    protected bool isAreaAttack;
    /// <summary>
    /// Horizontal offset perpendicular to the dash direction, passed to GetPoint when the hex under
    /// the moving fighter is sampled. For a dash along +z, crossing (0,0,1) with up gives (-1,0,0),
    /// so the offset is (-1.1,0,0).
    /// </summary>
    private Vector3 offsetToAvoidIndeterministicBehaviour; 

    /// <summary>
    /// Recomputes the destination instead of reusing the one from DoErrorsCheckBeforeApply, so the
    /// result reflects the board when the action actually starts.
    /// </summary>
    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);

        bool validPositionExist = false;
        AbstractFighter validTarget = null;
        validTargetPoint = GetValidAttackPosition(Executer, Target, TargetPosition, out validPositionExist, out validTarget);
        originalPosition = Executer.GetPoint().Position3D();

        if (!validPositionExist)
        {
            // With no cell next to any reachable fighter the action ends at once, before any
            // reservation or subscription; the removals in EndAction do nothing here, because
            // removing a handler that was never added has no effect in C#.
            EndAction();
            return;
        }

        if (validTarget == null)
            return;

        // Target is replaced by the fighter GetValidAttackPosition chose, which is the fighter
        // blocking the line when no path to the original target was found.
        Target = validTarget;

        FENLAREXGrid grid = CombatManager.Instance.Grid;

        validTargetCell = grid.GetCell(validTargetPoint);
        // The reservation lasts for the whole dash and is released in EndAction.
        validTargetCell.Reserve(Executer);

        // If TargetPosition lies straight above or below the executer, the normalized direction is
        // parallel to up and the offset becomes zero.
        offsetToAvoidIndeterministicBehaviour = Vector3.Cross((TargetPosition - Executer.transform.position).normalized, Vector3.up) * 1.1f;

        int distance = HexCoord.Distance(Executer.GetPoint(), validTargetPoint);
        // Snapping is turned off only when the fighter must leave its cell, so a dash of zero
        // distance stays snapped.
        if (distance > 0)
        {
            Executer.ToggleSnapToDesiredPosition(false);
        }

        // Both handlers can end the action; EndAction removes them.
        Executer.OnAttackReceived += Executer_OnAttackReceived;
        Executer.MyLifeModule.OnKill += Executer_MyLifeModule_OnKill;

        previousPoint = Executer.GetPoint();
        enemyToLookAt = Target;

        AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
        // Every skill tick reported by the animation also adds a replay tick.
        notifier.OnSkillTickIncrease += AnimationNotifier_OnSkillTickIncrease;

        StartDashAttack();
    }

    //THIS IS THE MAIN VOID FOR END DASH WHEN THERES A KILL
    protected override void EndAction()
    {
        // The HasFinished guard limits unsubscribing and unreserving to a single pass, while
        // base.EndAction still runs on every call.
        if (!HasFinished())
        {
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
            Executer.MyLifeModule.OnKill -= Executer_MyLifeModule_OnKill;

            if (validTargetCell != null)
            {
                validTargetCell.CancelReserve(Executer);
            }

            // After a return leg the fighter snaps to the destination cell center; otherwise it
            // snaps to whatever cell it is in, such as when the action ends mid-dash.
            if (returnToPosition)
            {
                Executer.ToggleSnapToDesiredPosition(true, validTargetPoint.Position3D());
            }
            else
            {
                Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());
            }

            AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
            notifier.OnSkillTickIncrease -= AnimationNotifier_OnSkillTickIncrease;

            // Turns off the pushed effect that the movement-start callback turned on.
            Executer.Fx.TogglePushed(false);
        }

        base.EndAction();
    }

    /// <summary>
    /// Runs the full search only to report failure: returns a localized message when no destination
    /// exists and null otherwise. It also overwrites validTargetPoint, and when candidates exist it
    /// draws one value from CombatRandom under SEED_ID.
    /// </summary>
    public override string DoErrorsCheckBeforeApply()
    {
        string error = null;

        bool foundValidTarget = false;
        AbstractFighter auxFighter = null;
        validTargetPoint = GetValidAttackPosition(Executer, Target, TargetPosition, out foundValidTarget, out auxFighter);
        if (!foundValidTarget)
        {
            error = RebornLocalization.Get(NO_POSITION_FOUND_ERROR);
        }
        return error;
    }

    /// <summary>
    /// Interruption is refused while the fighter travels in either direction, so an attack received
    /// mid-dash does not end it.
    /// </summary>
    public override bool CanBeInterrupted()
    {
        return !goToCord && !returnToPosition;
    }

    protected override void Update()
    {
        base.Update();

        // A dead executer ends the action before any movement is applied this frame.
        if (Executer.IsDead())
        {
            EndAction();
            return;
        }

        // realiza el movimiento
        if (goToCord && !HasFinished())
        {
           

            // si no ha llegado al punto, realiza la interpolación
            Vector3 target = validTargetPoint.Position3D();
            Vector3 lookAtTarget = Vector3.zero;
             

            // The animator float movementCurveControlled is the interpolation ratio, so the
            // animation's curve, not the clock, decides where on the line the fighter stands.
            float movementCurveControlledRatio = Executer.MyAnimator.GetFloat("movementCurveControlled");
            Executer.MyTransform.position = Vector3.Lerp(originalPosition, target, movementCurveControlledRatio);

            if (timeCounter < 1)
                timeCounter += Time.deltaTime / movementTime * movementCurveControlledRatio;
            float distance;

            distance = (Executer.MyTransform.position - target).magnitude;

            // ha llegado al umbral suficiente para pararse.
            if (distance < 0.25f)
            {
                // Within 0.25 units of the cell center the outbound leg stops and
                // FighterRotationMovement turns the fighter toward Target; the position stays
                // where the lerp left it.
                goToCord = false;
                Vector3 direction = lookAtTarget;
                if (enemyToLookAt != null)
                {
                    direction = Target.transform.position - Executer.transform.position;

                    var mov = Executer.GetComponent<FighterRotationMovement>();
                    mov.FixRotation(direction);
                }
                else
                {
                    var mov = Executer.GetComponent<FighterRotationMovement>();
                    mov.FixRotation(direction);
                }

            }
        }
        else if (returnToPosition && !HasFinished())
        {
            // calculamos el progreso de la curva de animación.
            float movementCurveControlledRatio = Executer.MyAnimator.GetFloat("movementCurveControlled");
            // Offset of the fighter from the destination cell center; its length decides whether
            // the return leg is done.
            Vector3 finalPosition = Executer.transform.position - validTargetPoint.Position3D();
            float remainingDistance = finalPosition.magnitude;

            //when ends Animation
            if (remainingDistance <= 0.15f || movementCurveControlledRatio <= 0)
            {//Animation ends before reach destination
                // Placing the fighter exactly on the cell center leaves no residual offset after
                // the return.
                Executer.MyTransform.position = validTargetPoint.Position3D();
                returnToPositionCompleted = true;
                if (endActionWhenReturnToPosition)
                    EndAction();

            }
            else
            {
                // While the curve ratio carries the fighter from the hit point to the cell, it
                // eases toward facing enemyToLookAt.
                Vector3 _lookatDirection = enemyToLookAt.transform.position - Executer.transform.position;

                Executer.transform.rotation = Quaternion.Lerp(Executer.transform.rotation, Quaternion.LookRotation(_lookatDirection), Time.deltaTime * IN_AIR_ROTATION_SPEED);
                // realiza el movimiento
                Executer.MyTransform.position = Vector3.Lerp(originalHitPosition, validTargetPoint.Position3D(), movementCurveControlledRatio);
            }
        }

        if ((goToCord || returnToPosition) && !HasFinished())
        {
            // Each frame while either leg runs, the hex under the offset position is sampled;
            // every change adds one tick, so a dash that crosses three cell borders adds three
            // ticks.
            HexCoord currentPoint = Executer.GetPoint(offsetToAvoidIndeterministicBehaviour);
            if (currentPoint != previousPoint)
            {
                string skIndex = null;
                CombatManager.Instance.ReplayManager.IncrementTickCount(skIndex);
                previousPoint = currentPoint;
            }
        }
    }

    #region AUXILIARY METHODS
    /// <summary>
    /// Plays the action animation and defers travel to the animation's movement-start callback.
    /// That callback measures movementTime, decides whether the fighter moves at all, emits the
    /// dodge particles behind the fighter and turns on the pushed effect.
    /// </summary>
    private void StartDashAttack()
    {
        PlayActionAnim();

        AnimationNotifier animationNotifier = Executer.GetComponent<AnimationNotifier>();

        animationNotifier.RegisterMovementStartCallback(() =>
        {

            float measureTimeBetweenTwoEventsInCurrentState = animationNotifier.MeasureTimeBetweenTwoEventsInCurrentState("MovementStartEvent", "MovementEndEvent");
            movementTime = measureTimeBetweenTwoEventsInCurrentState;

            int distance = HexCoord.Distance(Executer.GetPoint(), validTargetPoint);
            // With minDistanceForDisplacement at 1, a hex distance of 0 leaves goToCord false, and
            // the animation plays in place.
            goToCord = distance >= minDistanceForDisplacement;


            ParticleSystemManager.Instance.Emit(
            Executer.Fx.fxContainer.particlesDodge,
            Executer.transform.position + Vector3.up,
            -Executer.transform.forward,
            true);

            Executer.Fx.TogglePushed(true);
        });
    }

    /// <summary>
    /// Finds a cell one hex from a fighter that the executer can reach along the straight line to
    /// _targetPosition. An A* search, whose cost function gives weight 1 only to free cells on that
    /// line, decides whether the requested target is reachable. If it is not, the line is cut at
    /// the first blocked cell, and the fighter found there, if any, becomes the target. Returns the
    /// executer's own cell with _validPositionExist false when no candidate qualifies.
    /// </summary>
    protected HexCoord GetValidAttackPosition(AbstractFighter _executer, AbstractFighter _targetEnemy, Vector3 _targetPosition, out bool _validPositionExist, out AbstractFighter _validTarget)
    {
        FENLAREXGrid grid = CombatManager.Instance.Grid;
        HexCoord executerPos = _executer.GetPoint();
        HexCoord targetHexCoord = HexCoord.AtPosition(_targetPosition);
        HexCoord validPosition = targetHexCoord;

        // A target outside the grid fails at once and returns the target coordinate itself, not
        // the executer's cell.
        if (!grid.IsInsideGrid(targetHexCoord))
        {
            _validPositionExist = false;
            _validTarget = null;
            return validPosition;
        }

        IEnumerable<HexCoord> contiguous = HexKit.Line(executerPos, targetHexCoord, true);
        List<HexCoord> hexCordsInLine = new List<HexCoord>(contiguous);
        // The target coordinate is appended so that it is the last element, which the index
        // arithmetic below relies on.
        hexCordsInLine.Add(targetHexCoord);

        //Look for fighters in the target cells
        FENLAREXGridCell targetCell = grid.GetCell(targetHexCoord);
        AbstractFighter fighterInTargetCell = targetCell.GetFighterIfAny(!_executer.IsPlayer);

        HexPathNode[] aStarPath;

        //usamos el _targetFighter para darle peso double positivo a esa celda.
        bool success = HexKit.Path(out aStarPath, executerPos, targetHexCoord, (HexPathNode _pathNode, HexCoord _coord) =>
        {
            // Blocked cells and cells off the line both return 0; only free cells on the line
            // return 1.
            uint weight = 1;
            FENLAREXGridCell cell = grid.GetCell(_coord);

            if (!grid.IsInsideGrid(_coord))
                return 0;

            bool thereIsATrap = cell.IsATrap();
            bool thisCellIsAvailable = cell.CanStay;
            bool thereIsTargetFighter = cell.GetFighterIfAny(!_executer.IsPlayer, fighterInTargetCell) != null;
            bool otherFighterInCell = cell.GetFighterIfAny(_executer.IsPlayer, _executer) != null;

            if (thereIsATrap
                || !thisCellIsAvailable
                || thereIsTargetFighter
                || otherFighterInCell)
            {
                return 0;
            }

            bool isInLine = hexCordsInLine.Contains(_coord);
            if (isInLine)
                weight = 1;
            else
                weight = 0;

            return weight;
        });

        AbstractFighter auxPathBlockerFighter = null;
        // When A* fails, the line is walked from its start to the first obstacle (a trap, a cell
        // that cannot be stayed in, or a fighter), and everything after that cell is dropped, so
        // the blocking cell becomes the last element. auxPathBlockerFighter keeps what
        // GetFighterIfAny(!IsPlayer) returned for that cell, or null if the obstacle was something
        // else.
        if (!success && hexCordsInLine.Count > 0)
        {
            bool thereIsBlockedPath = false;
            int blockedIndex = 0;
            while (!thereIsBlockedPath)
            {
                HexCoord aux = hexCordsInLine[blockedIndex];
                FENLAREXGridCell auxGridCell = grid.GetCell(aux);
                auxPathBlockerFighter = auxGridCell.GetFighterIfAny(!_executer.IsPlayer);
                var auxIllusio = auxGridCell.GetFighterIfAny(_executer.IsPlayer, _executer);
                bool thereIsATrap = auxGridCell.IsATrap();
                bool thereIsObstacle = thereIsATrap || !auxGridCell.CanStay || auxPathBlockerFighter != null || auxIllusio != null;

                if (thereIsObstacle)
                {
                    thereIsBlockedPath = true;
                }
                else
                {
                    blockedIndex++;
                }
            }

            hexCordsInLine.RemoveRange(blockedIndex + 1, hexCordsInLine.Count - blockedIndex - 1);
        }

        //--------------move--------------------
        List<HexCoord> validPositions = new List<HexCoord>();
        // Counts of 0 or 1 keep the executer in its own cell. With 2 the only candidate is the
        // first element. With 3 or more the candidates are the second-to-last and third-to-last
        // elements, the cells just before the end of the line; a list of five coordinates offers
        // indexes 3 and 2.
        if (hexCordsInLine.Count == 0) //El fighter target esta en contacto
        {
            validPositions.Add(executerPos);
        }
        if (hexCordsInLine.Count == 1)
        {
            // el enemigo esta a 2 cordenasa de distancia
            validPositions.Add(executerPos);
        }
        else if (hexCordsInLine.Count == 2)
        {
            //el enemigo esta a 3 cordenadas y no se mueve, el ultimo punto es valido
            validPositions.Add(hexCordsInLine[hexCordsInLine.Count - 2]);
        }
        else if (hexCordsInLine.Count >= 3) // el enemigo esta aa menos de 3 cordenasa y puede moverse
        {
            //buscamos ambos puntos en los q se puede situar el fighter
            HexCoord validTarget = hexCordsInLine[hexCordsInLine.Count - 2];
            HexCoord validTargetInFrontOfItself = hexCordsInLine[hexCordsInLine.Count - 3];

            // When A* succeeded, a candidate must also lie on the path it found; after a failure,
            // candidates are kept without that check.
            bool notBlocked = !success || ContainedInPath(validTarget, aStarPath);
            if (notBlocked)
            {
                validPositions.Add(validTarget);
            }

            bool notBlockedFig = !success || ContainedInPath(validTargetInFrontOfItself, aStarPath);
            if (notBlockedFig)
            {
                validPositions.Add(validTargetInFrontOfItself);
            }
        }

        // The fighter to approach is the requested target when A* succeeded, otherwise the blocker
        // found on the line, otherwise none.
        _validTarget = null;
        if (success)
        {
            _validTarget = _targetEnemy;
        }
        else if (auxPathBlockerFighter != null)
        {
            _validTarget = auxPathBlockerFighter;
        }


        List<HexCoord> saveList = new List<HexCoord>(2);

        // Only candidates exactly one hex from that fighter's current cell survive; with no
        // fighter, none do.
        if (_validTarget != null)
        {
            HexCoord possiblePositionCheck = _validTarget.GetPoint();

            for (int index = 0; index < validPositions.Count; index++)
            {
                int distance = HexCoord.Distance(validPositions[index], possiblePositionCheck);
                if (distance == 1)
                    saveList.Add(validPositions[index]);
            }
        }

        HexCoord validExit = executerPos;
        _validPositionExist = false;
        // When two cells survive, CombatRandom picks one under SEED_ID.
        if (saveList.Count > 0)
        {
            _validPositionExist = true;

            //Si tenemos varios puntos, le asignamos de forma aleatoria
            int saveListIndex = CombatRandom.Range(SEED_ID, 0, saveList.Count, "[DashAction] Point");
            validExit = saveList[saveListIndex];
        }

        return validExit;
    }

    /// <summary>
    /// Linear scan of the A* nodes for the coordinate; a null or empty path gives false.
    /// </summary>
    private bool ContainedInPath(HexCoord _hexCoord, HexPathNode[] _aStarPath)
    {
        bool contained = false;

        if (_aStarPath == null || _aStarPath.Length == 0)
            return contained;

        for (int i = 0; i < _aStarPath.Length; i++)
        {
            if (_aStarPath[i].Location == _hexCoord)
            {
                contained = true;
                break;
            }
        }

        return contained;
    }

    /// <summary>
    /// Starts the return leg from wherever the executer stands at the hit, and is called by
    /// subclasses from their hit callbacks. If the outbound leg is still running, Update finishes
    /// it first, because the return branch is an else-if. Clearing returnToPositionCompleted lets a
    /// subclass wait on it.
    /// </summary>
    protected void ReturnToPosition()
    {
        returnToPosition = true;
        returnToPositionCompleted = false;

        originalHitPosition = Executer.transform.position;
    }

    /// <summary>
    /// Adds one replay tick per skill tick event, with a null index.
    /// </summary>
    private void AnimationNotifier_OnSkillTickIncrease()
    {
        string skIndex = null;
        CombatManager.Instance.ReplayManager.IncrementTickCount(skIndex);
    }

    /// <summary>
    /// Hits received while the fighter stands still end the dash; during travel they are ignored,
    /// because CanBeInterrupted is false then.
    /// </summary>
    private void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        if (CanBeInterrupted())
        {
            EndAction();
        }

    }

    /// <summary>
    /// Ends the action unconditionally on the OnKill event of the executer's life module.
    /// </summary>
    private void Executer_MyLifeModule_OnKill(GameObject _who)
    {
        EndAction();
    }
    #endregion
}
