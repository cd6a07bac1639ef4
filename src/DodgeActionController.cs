/*
 * Moves a fighter along an A* path on the hex grid toward a target cell, one node at a time, once
 * the animator has entered its movement state. StartExecutingAction computes the path and sets
 * TargetHextPoint to where the path really ends. Update steps through the nodes, turning toward
 * the selected enemy, and adds a replay tick for each node reached. ToggleMove switches snapping
 * and the animator trigger on start and stop.
 */
using System;
using UnityEngine;
using Settworks.Hexagons;


/// <summary>
/// accion para realizar un dodge en el combat
/// </summary>
public class DodgeActionController : ActionController
{  
    //para los calculos del movimiento:
    private HexCoord currentPoint;
    /// <summary>
    /// Cached in InitializeAction, so that method must run before StartExecutingAction.
    /// </summary>
    private FENLAREXGrid grid;
    private HexPathNode[] path;
    /// <summary>
    /// Index of the node being approached; reaching path.Length ends the dodge.
    /// </summary>
    private int pathIndex;
    public float movementSpeed = 1.2f;

    //para las animaciones:
    private bool waitingMoving = true;
    private int movementTagHash = Animator.StringToHash("MovementTag");
    private int movementTransitionHash = Animator.StringToHash("ToMovement");

    private static readonly float DEFAULT_TARGET_UMBRAL = 0.1f;

    /// <summary>
    /// Holds the requested cell after InitializeAction, and after StartExecutingAction either the
    /// last node of the path or, when no path exists, the executer's own cell.
    /// </summary>
    public HexCoord TargetHextPoint { get; set; }
    public bool DodgeValid { get; set; }

    public override void InitializeAction(SerializableAction _serializable, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        base.InitializeAction(_serializable, _executer, _target, _targetPosition);
        grid = CombatManager.Instance.Grid;
        TargetHextPoint = HexCoord.AtPosition(_targetPosition);
    }

    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);

        currentPoint = Executer.GetPoint();
        path = grid.GetAStarPath(Executer, TargetHextPoint, Color.blue);

        if (path == null || path.Length == 0)
        {
            TargetHextPoint = Executer.GetPoint();
            EndAction();
            return;
        }
        else
        {
            TargetHextPoint = path[path.Length - 1].Location;
        }

        pathIndex = 0;
        DodgeValid = true;
        ToggleMove(true);
    }

    protected override void Update()
    {
        base.Update();

        if (HasFinished()) { return; }

        var animationStateInfo = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);
        // Movement waits until layer 0 is in a state tagged MovementTag or in the ToMovement
        // transition; MovementStateReached can also release the wait.
        if (animationStateInfo.tagHash == movementTagHash || Executer.MyAnimator.GetAnimatorTransitionInfo(0).userNameHash == movementTransitionHash)
        {
            waitingMoving = false;
        }

        if (hasFinished || waitingMoving)
        {
            return;
        }

        // Past the last node the target falls back to currentPoint.
        HexCoord target = PathEndsReached(pathIndex) ? currentPoint : path[pathIndex].Location;
        Vector3 targetPosition = grid.GetPosition(target);

        Vector3 fighterPosition = Executer.MyTransform.position;
        Vector3 direction = targetPosition - fighterPosition;

        // Squared distance taken before this frame's step, so the 0.1 threshold means about 0.32
        // units.
        float distance = direction.sqrMagnitude;

        Executer.MyTransform.position = Vector3.MoveTowards(Executer.MyTransform.position, targetPosition, movementSpeed * Time.deltaTime);

        Vector3 lookAtTarget = Vector3.zero;
        if(Executer.SelectedEnemy != null)
        {
            lookAtTarget = Executer.SelectedEnemy.MyTransform.position;
        }
        else
        {
            lookAtTarget = currentPoint.Position3D();
        }

        Quaternion toRotation = Quaternion.LookRotation(lookAtTarget - fighterPosition);
        // Turns at up to 400 degrees per second toward the selected enemy, or toward the center of
        // the last reached cell when there is no enemy.
        Executer.MyTransform.rotation = Quaternion.RotateTowards(Executer.MyTransform.rotation, toRotation, Time.deltaTime * 400);

        float umbral = DEFAULT_TARGET_UMBRAL;
        if (distance < umbral)
        {
            currentPoint = target;
            pathIndex++;
            // True while nodes remain; the dodge ends when it is false, after the tick for the
            // final node.
            bool movementEnds = !PathEndsReached(pathIndex);
            string skIndex = null;
            CombatManager.Instance.ReplayManager.IncrementTickCount(skIndex);

            if (!movementEnds)
            {
                EndAction();
            }
        }
    }

    protected override void Interrupt()
    {
        base.Interrupt();
        ToggleMove(false);
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            ToggleMove(false);
        }

        base.EndAction();
    }

    private void ToggleMove(bool _toggle)
    {
        if (_toggle)
        {
            Executer.ToggleSnapToDesiredPosition(false);
        }

        // Starting and stopping both set triggerName; stopping then resets it and turns snapping
        // back on at the current cell.
        Executer.MyAnimator.SetTrigger(triggerName);

        if (!_toggle)
        {
            Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());
            Executer.MyAnimator.ResetTrigger(triggerName);
        }
    }

    private bool PathEndsReached(int _index)
    {
        return _index >= path.Length || path.Length == 0;
    }

    public void MovementStateReached()
    {
        waitingMoving = false;
    }
    public override bool CanBeInterrupted()
    {
        return true;
    }
}
