/*
 * Moves the executer in a straight line through its target to a hex point, turning it 180 degrees
 * on the way, and can knock the target down through animation callbacks. InitializeAction fixes
 * the destination and both rotations. StartExecutingAction records the start hex, starts the move
 * animation and spends 3 movement points. Update then drives the position along traslationCurve
 * once the animator has entered movement. An attack on the executer calls Interrupt, which snaps
 * it to its current hex if that hex is accessible, or back to the start hex.
 */
using System;
using Settworks.Hexagons;
using UnityEngine;

public class MoveThroughActionController : ActionController
{
    public string animatorMoveBoolName = "move";
    /// <summary>
    /// Maps elapsed time, as a fraction of totalTime, to lerp progress between the start and target
    /// hex. The same progress drives the rotation.
    /// </summary>
    public AnimationCurve traslationCurve;
    public AbstractFighter.MOVE_ANIMATIONS moveThroughSelectorValue = AbstractFighter.MOVE_ANIMATIONS.MoveThrough;

    /// <summary>
    /// Duration in seconds; Update adds deltaTime divided by this, so the counter reaches 1 after
    /// totalTime seconds.
    /// </summary>
    public float totalTime = 1;

    HexCoord originalPoint;
    HexCoord currentPoint;
    HexCoord previousPoint;

    float timeCounter;
    Quaternion originalRotation;
    Quaternion targetRotation;

    HexCoord originalExecuterPoint;

    /// <summary>
    /// Set by the target's hit-ground callback. After that, CanBeInterrupted is true even away from
    /// the starting hex.
    /// </summary>
    bool enemyHitGround;

    public bool withHit = true;

    public HexCoord TargetHextPoint { get; set; }
    public bool EnoughtMovementPoints { get; private set; }
    public bool ThereIsPath { get; private set; }

    //Waiting for the transition and state tag change
    bool waitingMoving = true;
    int movementTagHash = Animator.StringToHash("MovementTag");
    int movementTransitionHash = Animator.StringToHash("ToMovement");

    public override void InitializeAction(SerializableAction _serializable, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition)
    {
        base.InitializeAction(_serializable, _executer, _target, _targetPosition);
        TargetHextPoint = HexCoord.AtPosition(_targetPosition);
        Executer.FighterMovementRotation.LookAtPoint(_target.MyTransform.position);
        originalRotation = Executer.MyTransform.rotation;
        // The facing toward the target, turned 180 degrees about the executer's own up axis.
        targetRotation = Executer.MyTransform.rotation * Quaternion.AngleAxis(180, Vector3.up);
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        Executer.OnAttackReceived += Executer_OnAttackReceived;
        currentPoint = Executer.GetPoint();
        originalPoint = currentPoint;
        previousPoint = currentPoint;
        originalExecuterPoint = currentPoint;
        ToggleMove(true);
        if (withHit)
        {
            Executer.GetComponent<AnimationNotifier>().RegistreHitCallback(() =>
            {
                // Unity's destroyed-object check, so a callback that fires after this component is
                // gone does nothing.
                if (this == null) return;
                Executer.Fx.OnHitBlocked(true);
                Target.ChangeStatusToGround();
            });
            Target.GetComponent<AnimationNotifier>().RegistreHitGroundCallback(() =>
            {
                if (this == null) return;
                enemyHitGround = true;
                Target.Fx.OnFallOrJump(false);
            });
        }

        Executer.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, -3);
    }

    protected override void Update()
    {
        base.Update();
        if (HasFinished()) return;
        // Either a state tagged MovementTag or a transition named ToMovement releases the wait, so
        // translation starts together with the animation.
        if (Executer.MyAnimator.GetCurrentAnimatorStateInfo(0).tagHash == movementTagHash || Executer.MyAnimator.GetAnimatorTransitionInfo(0).userNameHash == movementTransitionHash)
            waitingMoving = false;

        if (waitingMoving)
            return;

        timeCounter += Time.deltaTime / totalTime;

        float progress = traslationCurve.Evaluate(timeCounter);

        Executer.MyTransform.position = Vector3.Lerp(originalPoint.Position3D(), TargetHextPoint.Position3D(), progress);
        Executer.MyTransform.rotation = Quaternion.Lerp(originalRotation, targetRotation, progress);
        currentPoint = Executer.GetPoint();
        // Ticks the replay counter once per hex cell entered, not once per frame.
        if (currentPoint != previousPoint)
        {
            CombatManager.Instance.ReplayManager.IncrementTickCount();
            previousPoint = currentPoint;
        }
        // Ends 0.2 seconds early. With totalTime 1, the action ends when timeCounter reaches 0.8,
        // and ToggleMove(false) then snaps the executer onto the target hex.
        if (timeCounter * totalTime >= (totalTime - 0.2f))
        {
            EndAction();
        }
    }

    protected override void Interrupt()
    {
        Executer.AnimationNotifier.RemoveHitCallbacks();
        Target.AnimationNotifier.RemoveHitGroundCallbacks();
        HexCoord coord = Executer.GetPoint();
        FENLAREXGridCell gridCell = CombatManager.Instance.Grid.GetCell(coord);
        // If the executer can stay on the hex where it was hit, that hex becomes the end point.
        // Otherwise it dodges back to the start hex, because ToggleMove(false) places it at
        // TargetHextPoint.
        if (gridCell.IsAccessible(Executer))
        {
            TargetHextPoint = coord;
        }
        else
        {
            Executer.MyAnimator.Play("DodgeBack");
            TargetHextPoint = originalPoint;
        }
        ToggleMove(false);
        base.Interrupt();
    }

    protected override void EndAction()
    {
        // The guard makes the unsubscribe and the snap to TargetHextPoint happen only on the first
        // call.
        if (!HasFinished())
        {
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
            ToggleMove(false);
        }
        base.EndAction();
    }

    void ToggleMove(bool _toggle)
    {
        Executer.MyAnimator.SetBool(animatorMoveBoolName, _toggle);
        if (_toggle)
        {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, (int)moveThroughSelectorValue);
        }
        else
        {
            Executer.MyAnimator.applyRootMotion = false;
            Executer.MyTransform.position = TargetHextPoint.Position3D();
            Executer.FighterMovementRotation.LookAtPoint(Target.MyTransform.position);
        }
    }

    public void MovementStateReached()
    {
        waitingMoving = false;
    }

    public override bool CanBeInterrupted()
    {
        // Interruption is allowed only before leaving the starting hex, or after the target has
        // hit the ground.
        return originalExecuterPoint == Executer.GetPoint() || enemyHitGround;
    }

    void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        Interrupt();
    }
}
